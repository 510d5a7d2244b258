using System.Collections;
using UnityEngine;

public class Loading : MonoBehaviour
{
	[SerializeField]
	private TextMesh m_loading_text;

	private void Awake()
	{
	}

	private void Start()
	{
		// set color manually because unity has a bug where you can't set the color field in the text meshes inspector
		if (m_loading_text && m_loading_text.renderer && m_loading_text.renderer.material)
		{
			m_loading_text.renderer.material.color = Color.black;
		}

		m_loading_text.text = "Loading";
		StartCoroutine(load_scene_coroutine());
	}

	/// <summary>
	/// Adds three dots 0.1 s apart, then loads "Main" about 0.3 s after Start.
	/// </summary>
	private IEnumerator load_scene_coroutine()
	{
		yield return new WaitForSeconds(0.1f);
		m_loading_text.text = m_loading_text.text + ".";
		yield return new WaitForSeconds(0.1f);
		m_loading_text.text = m_loading_text.text + ".";
		yield return new WaitForSeconds(0.1f);
		m_loading_text.text = m_loading_text.text + ".";

		// Jump back to our main scene.
		Application.LoadLevel("Main");
	}
}
