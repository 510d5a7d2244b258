/*
 * Prerequisite held as a plain flag set from outside through set_unlocked; its display value is
 * the flag's "True" or "False" text.
 */
using UnityEngine;

public class PrerequisiteUnlockFlag : Prerequisite
{
	[SerializeField]
	private bool m_is_unlocked;
	
	public void set_unlocked(bool is_unlocked)
	{
		m_is_unlocked = is_unlocked;
	}
	
	public override bool are_conditions_satisfied()
	{
		return m_is_unlocked;
	}
	
	public override string get_prereq_display_value()
	{
		return m_is_unlocked.ToString();
	}
}
