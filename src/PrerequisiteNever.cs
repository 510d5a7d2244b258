/*
 * Always unmet and shown as "Never", so a board's prerequisite check cannot pass.
 */
using UnityEngine;

public class PrerequisiteNever : Prerequisite
{
	public override bool are_conditions_satisfied()
	{
		return false;
	}
	
	public override string get_prereq_display_value()
	{
		return "Never";
	}
}
