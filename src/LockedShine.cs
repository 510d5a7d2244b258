/*
 * Applies the shine material on enable. Every m_shine_interval seconds it slides the texture's x
 * offset down by one from m_initial_offset over 1/m_shine_speed seconds, then snaps it back.
 */
using System.Collections;
using UnityEngine;

public class LockedShine : MonoBehaviour
{
	[SerializeField]
	private Material m_shine_material;
	[SerializeField]
	private float m_shine_interval = 5.0f;
	[SerializeField]
	private float m_shine_speed = 1.0f;
	[SerializeField]
	private float m_initial_offset;
	private float m_shine_timer;

	private void OnEnable()
	{
		if (m_shine_material)
		{
			gameObject.renderer.material = m_shine_material;
		}
		else
		{
			Debug.LogError(gameObject + " is missing m_shine_material");
		}
	}

	private void Update()
	{
		if (m_shine_timer <= m_shine_interval)
		{
			m_shine_timer += Time.deltaTime;
		}
		else
		{
			m_shine_timer = 0f;
			StartCoroutine(shine_coroutine());
		}
	}

	private IEnumerator shine_coroutine()
	{
		float timer = 0f;
		while (timer < 1f)
		{
			timer += Time.deltaTime * m_shine_speed;

			if (gameObject.renderer && gameObject.renderer.enabled)
			{
				Vector2 offset = gameObject.renderer.material.mainTextureOffset;
				// Example: an initial offset of 0.5 at speed 1 moves from about 0.5 to -0.5 in one
				// second, and speed 2 halves that time.
				offset.x = m_initial_offset - timer;
				gameObject.renderer.material.mainTextureOffset = offset;
			}

			yield return new WaitForEndOfFrame();
		}
		Vector2 final_offset = gameObject.renderer.material.mainTextureOffset;
		final_offset.x = m_initial_offset;
		gameObject.renderer.material.mainTextureOffset = final_offset;
	}
}
