// Stand-in for NGUI's NGUIMath (the UI library is not available here). Widgets have no size here,
// so the bounds span the positions of every object below the transform, in its local space
// (rotations are not applied).
using UnityEngine;

public static class NGUIMath
{
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		Vector3 min = Vector3.zero;
		Vector3 max = Vector3.zero;
		bool found = false;
		AddChildren(trans, Vector3.zero, Vector3.one, ref min, ref max, ref found);
		return new Bounds((min + max) * 0.5f, max - min);
	}

	static void AddChildren(Transform parent, Vector3 offset, Vector3 scale, ref Vector3 min, ref Vector3 max, ref bool found)
	{
		foreach (Transform child in parent)
		{
			Vector3 lp = child.localPosition;
			Vector3 p = offset + new Vector3(lp.x * scale.x, lp.y * scale.y, lp.z * scale.z);
			if (!found)
			{
				min = p;
				max = p;
				found = true;
			}
			min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
			max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			Vector3 ls = child.localScale;
			AddChildren(child, p, new Vector3(scale.x * ls.x, scale.y * ls.y, scale.z * ls.z), ref min, ref max, ref found);
		}
	}
}
