/*
 * Copies the unlock result it is called with into the linked PrerequisiteUnlockFlag, skipping the
 * copy when none is linked.
 */
using UnityEngine;

public class PuzzleUnlockCallbackPrereqFlag : PuzzleUnlockCallback
{
	[SerializeField]
	private PrerequisiteUnlockFlag m_prerequisite_unlock_flag;
	
	public void Awake()
	{
		validity_check();
	}
	
	private void validity_check()
	{
	}
	
	public override void call(bool is_unlocked)
	{
		if (m_prerequisite_unlock_flag != null)
		{
			m_prerequisite_unlock_flag.set_unlocked(is_unlocked);
		}
	}
}
