/*
 * Base hook whose virtual call takes an unlocked flag; by default it does nothing.
 */
using UnityEngine;

public class PuzzleUnlockCallback : MonoBehaviour
{
    public virtual void call(bool is_unlocked)
    {
    }
}
