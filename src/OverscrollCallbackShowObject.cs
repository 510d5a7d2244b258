/*
 * Reveals an object when called by enabling its renderer; nothing happens if the object or its
 * renderer is missing.
 */
using UnityEngine;

public class OverscrollCallbackShowObject : GenericCallback
{
	[SerializeField] private GameObject m_object;
	
	void Awake()
	{
		validity_check();
	}
	
	private void validity_check()
	{
	}
	
	public override void call()
	{
		if (m_object && m_object.renderer)
		{
			m_object.renderer.enabled = true;
		}
	}
}
