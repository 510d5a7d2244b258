/*
 * Base for board prerequisites; subclasses override both methods, and the base versions log an
 * error yet still report satisfied and display "NULL".
 */
using UnityEngine;

public class Prerequisite : MonoBehaviour
{
	public virtual bool are_conditions_satisfied()
	{
		Debug.LogError("GameObject: " + gameObject.name + " This function was ment to be overridden");
		return true;
	}
	
	public virtual string get_prereq_display_value()
	{
		Debug.LogError("This function was ment to be overridden");
		return "NULL";
	}
}
