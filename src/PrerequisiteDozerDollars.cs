/*
 * Counts as met once the PlayerPrefs flag under the configured key equals 1; paid_dozer_dollars
 * sets it, and the stored amount is only displayed, never charged here.
 */
using UnityEngine;

public class PrerequisiteDozerDollars : Prerequisite
{
	[SerializeField] private int m_dozer_dollars;
	[SerializeField] private string m_playerpref = string.Empty;

	public override bool are_conditions_satisfied()
	{
		if (PlayerPrefs.GetInt(m_playerpref, 0) == 1)
		{
			return true;
		}
		return false;
	}
	
	public void paid_dozer_dollars()
	{
		PlayerPrefs.SetInt(m_playerpref, 1);
	}
	
	public override string get_prereq_display_value()
	{
		return m_dozer_dollars.ToString();
	}
}
