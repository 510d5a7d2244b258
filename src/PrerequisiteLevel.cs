/*
 * Met when the progression script's current level is at least the requirement, so requirement 5
 * passes at level 5; without that script it logs and fails.
 */
using UnityEngine;

public class PrerequisiteLevel : Prerequisite
{
	[SerializeField] private int m_level_requirement;
	
	public override bool are_conditions_satisfied()
	{
		if (!State.progression_script)
		{
			Debug.LogError("State.progression_script is null");
			return false;
		}
		if (State.progression_script.get_current_level() >= m_level_requirement)
		{
			return true;
		}
		return false;
	}
	
	public override string get_prereq_display_value()
	{
		return m_level_requirement.ToString();
	}
}
