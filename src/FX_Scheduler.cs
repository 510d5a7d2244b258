/*
 * Spawns copies of an effect prefab under this object on a schedule: one spawn after each listed
 * wait, then one every repeat interval forever. A spawn is skipped, with a log message, while the
 * previous copy still exists, so the prefab has to remove itself.
 */
using UnityEngine;
using System;
using System.Collections;

public class FX_Scheduler : MonoBehaviour
{
	[SerializeField]
	private float[] m_fx_wait_times;

	[SerializeField]
	private float m_fx_repeat_time;

	[SerializeField]
	private GameObject m_fx_gameobject;

	private void Start()
	{
		for (int i = 0; i < m_fx_wait_times.Length; i++)
		{
			// Only the first wait may be zero or less, which spawns at once. A later wait of zero
			// or less aborts, and nothing ever spawns.
			if (i > 0 && m_fx_wait_times[i] <= 0f)
			{
				Debug.LogError("m_fx_wait_times[" + i + "] <= 0");
				return;
			}
		}
		// A repeat time of zero or less also keeps the coroutine from starting.
		if (m_fx_repeat_time <= 0f)
		{
			Debug.LogError("m_fx_wait_times <= 0");
		}
		else
		{
			StartCoroutine(fx_coroutine());
		}
	}

	private IEnumerator fx_coroutine()
	{
		int i = 0;
		GameObject fx_object = null;
		while (i < m_fx_wait_times.Length)
		{
			if (m_fx_wait_times[i] > 0f)
			{
				yield return new WaitForSeconds(m_fx_wait_times[i]);
			}
			if (fx_object)
			{
				Debug.Log("The FX Object still exsists, this script only works with AutoDestruct turned on");
			}
			else
			{
				fx_object = create_fx();
			}
			i++;
		}
		while (true)
		{
			yield return new WaitForSeconds(m_fx_repeat_time);
			if (fx_object)
			{
				Debug.Log("The FX Object still exsists, this script only works with AutoDestruct turned on");
			}
			else
			{
				fx_object = create_fx();
			}
		}
	}

	private GameObject create_fx()
	{
		GameObject fx_object = (GameObject)UnityEngine.Object.Instantiate(m_fx_gameobject);
		if (fx_object)
		{
			fx_object.transform.parent = gameObject.transform;
			fx_object.transform.localPosition = Vector3.zero;
		}
		return fx_object;
	}
}
