/*
 * Loads the scene named in the inspector as soon as this object starts.
 */
using UnityEngine;

public class PreLoading : MonoBehaviour
{
	[SerializeField] private string m_load_level_name;
	
	public void Start()
	{
		Application.LoadLevel(m_load_level_name);
	}
}
