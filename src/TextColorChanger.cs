/*
 * Once on Start, tints the material with the configured color, or logs an error if there is no
 * renderer or material.
 */
using UnityEngine;


public class TextColorChanger : MonoBehaviour
{
	[SerializeField]
	private Color m_my_color = Color.white;

	
	void Start()
	{
		Renderer r = renderer;
		if(r && r.material)
		{
			r.material.color = m_my_color;
		}
		else
		{
			Debug.LogError(gameObject.name + ": Can't change text color, NULL reference");
		}
	}
}
