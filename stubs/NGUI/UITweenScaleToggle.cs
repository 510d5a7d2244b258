// Stand-in for NGUI's UITweenScaleToggle (the UI library is not available here): no tweening over
// time; forward sets the scale to 'to' at once, reverse puts back the scale it had before.
using UnityEngine;

public class UITweenScaleToggle : MonoBehaviour
{
	public Vector3 to = Vector3.one;

	Vector3 mFrom;
	bool mHasFrom;

	public void set_direction(bool forward)
	{
		if (!mHasFrom)
		{
			mFrom = transform.localScale;
			mHasFrom = true;
		}
		transform.localScale = forward ? to : mFrom;
	}
}
