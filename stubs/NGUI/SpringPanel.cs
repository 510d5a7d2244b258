// Stand-in for NGUI's SpringPanel (the UI library is not available here): callers only switch it
// on and off through enabled, so it holds nothing.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
}
