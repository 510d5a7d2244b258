// Stand-in for NGUI's UIDraggablePanel (the UI library is not available here): a touch that begins on
// an object under the panel drags the panel up and down by the touch's movement (the UI's units are
// screen pixels), and MoveRelative shifts the panel's transform.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	private bool m_dragging;
	private float m_last_y;

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition = transform.localPosition + relative;
	}

	private void Update()
	{
		if (Input.touchCount == 0)
			return;
		Touch touch = Input.GetTouch(0);
		if (touch.phase == TouchPhase.Began)
		{
			RaycastHit hit;
			m_dragging = false;
			if (Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit))
				for (Transform t = hit.transform; t != null; t = t.parent)
					m_dragging |= t == transform;
		}
		else if (m_dragging)
		{
			MoveRelative(new Vector3(0f, touch.position.y - m_last_y, 0f));
			m_dragging = touch.phase != TouchPhase.Ended;
		}
		m_last_y = touch.position.y;
	}
}
