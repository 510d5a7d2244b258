// Stand-in for NGUI's UIDraggablePanel (the UI library is not available here): no dragging, only
// MoveRelative, which shifts the panel's transform.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
	}
}
