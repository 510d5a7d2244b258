/*
 * Base unlock check; if not overridden it logs an error and passes.
 */
using UnityEngine;

public class UnlockCondition : MonoBehaviour
{
	public virtual bool are_conditions_satisfied()
	{
		Debug.LogError("This function was ment to be overridden");
		return true;
	}
}
