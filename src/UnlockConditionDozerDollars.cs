/*
 * Unlock condition met once the PlayerPrefs flag under its key equals 1, set by
 * paid_dozer_dollars; the cost value is only returned for the board to read.
 */
using UnityEngine;

public class UnlockConditionDozerDollars : UnlockCondition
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
	
	public int get_cost_dozer_dollar()
	{
		return m_dozer_dollars;
	}
}
