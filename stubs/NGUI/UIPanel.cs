// Stand-in for NGUI's UIPanel (the UI library is not available here): no drawing, only the
// clipping rectangle that callers read (x, y centre; z, w width and height).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}
