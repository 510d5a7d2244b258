// Stand-in for NGUI's UITable (the UI library is not available here): the layout settings that
// callers read; it lays nothing out.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding;
}
