/*
 * Keeps this object and its children active while locked and deactivates them once unlocked.
 */
using UnityEngine;

public class PuzzleUnlockCallbackDisableObject : PuzzleUnlockCallback
{
    public override void call(bool is_unlocked)
    {
        gameObject.SetActiveRecursively(!is_unlocked);
    }
}
