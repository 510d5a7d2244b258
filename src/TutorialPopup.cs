using UnityEngine;

public class TutorialPopup : MonoBehaviour {

	[SerializeField]
	public ArrowPrompt S_PROMPT_TRY_TAPPING;
	
	[SerializeField]
	public ArrowPrompt S_PROMPT_DOUBLE_TRIPLE;
	
	[SerializeField]
	public ArrowPrompt S_PROMPT_COIN_ATTACK;
	
	private int numSingleDrops = 0;
	private int numTripleCoins = 0;
	
	/// <summary>
	/// These start values make only the triple-coin tip eligible until start_tutorial_popup loads
	/// the saved values.
	/// </summary>
	private int m_got_single_drop_tip_once = 1;   // 0 for false, 1 for true
	private int m_got_triple_coin_once = 0;   // 0 for false, 1 for true
	private int m_got_coin_attack_once = 1;   // 0 for false, 1 for true
	
	private float numSecondsDelay = 0.25f;
	/// <summary>
	/// The field is static, so the debounce is shared by every instance.
	/// </summary>
	private static float pauseStart   = 0;	// prevents the error of tapping again while the game is unpausing, which is super confusing to the player
	
	public void Awake()
	{
		State.tutorial_popup_script = this; // Set this script to be globally accesable
		
		InputManager.on_game_object_touched_event += on_touched_event;
	}
	
	private void validity_checks()
	{
	}
	
	public void awake_tutorial_popup()
	{
		validity_checks();
		// Android and Amazon mark the triple-coin tip as seen here. start_tutorial_popup then
		// reloads it from prefs on those platforms.
		if (Platforms.platform == Platform.ios_special_no_perfect_items)
		{
			m_got_triple_coin_once = 0;
		} 
		else if (Platforms.platform == Platform.android)
		{
			m_got_triple_coin_once = 1;
			
		} 
		else if (Platforms.platform == Platform.amazon)
		{
			m_got_triple_coin_once = 1;
			
		} 
		else 
		{ // This should never happen, but just in case, we do it like this so the game still works
			Debug.Log("Could not find platform.");
		}
	}
	
	public void start_tutorial_popup()
	{
		if (Platforms.platform == Platform.ios_special_no_perfect_items)
		{
			m_got_triple_coin_once = PlayerPrefs.GetInt("got_triple-coin_once", 0);
		} 
		else if (Platforms.platform == Platform.android)
		{
			m_got_single_drop_tip_once = PlayerPrefs.GetInt("got_single-drop_tip_once", 0);
			m_got_triple_coin_once = PlayerPrefs.GetInt("got_triple-coin_once", 0);
			// Coin attack is forced to "seen" on these platforms, so its tutorial never shows
			// there.
			m_got_coin_attack_once = 1;
			
		} 
		else if (Platforms.platform == Platform.amazon)
		{
			m_got_single_drop_tip_once = PlayerPrefs.GetInt("got_single-drop_tip_once", 0);
			m_got_triple_coin_once = PlayerPrefs.GetInt("got_triple-coin_once", 0);
			m_got_coin_attack_once = 1;
			
		} 
		else 
		{ // This should never happen, but just in case, we do it like this so the game still works
			Debug.Log("Could not find platform.");
		}
	}
	
	
	/// <summary>
	/// c selects the tip. For c == -1, n adjusts a drop counter: 4 adds one, 3 subtracts one, and 1
	/// marks the tip as seen.
	/// </summary>
	public bool Check_Tutorial(int c, int n = 0)
	{
		#region CHECK_TUTORIAL
		switch (c)
		{
			case -1:
				if (m_got_single_drop_tip_once == 0)
				{
					if (n == 4)
						numSingleDrops++;
					else if (n == 3)
						numSingleDrops--;
					else if (n == 1)
						m_got_single_drop_tip_once = 1;
					
					// The flag is saved as it stands, so a tip not yet shown is still due next session.
					PlayerPrefs.SetInt("got_single-drop_tip_once", m_got_single_drop_tip_once);
					
					// The tip needs a net total of five counted drops.
					if (numSingleDrops >= 5)
						return Display_SingleDrop_Tip();
				}
				break; 
			case 3: // triple coin attack
				if (m_got_triple_coin_once == 0)
				{
					numTripleCoins++;
					if (Platforms.platform == Platform.ios_special_no_perfect_items)
					{
						// On these platforms the tip waits for level 3 or higher. Until then the
						// counter keeps growing.
						if (numTripleCoins >= 3 && State.progression_script.get_current_level() >= 3)
						{
							return Display_TripleCoin_Tip();	// level 3
						}
					} 
					else if (Platforms.platform == Platform.android)
					{
						if (numTripleCoins >= 3)
						{
							return Display_TripleCoin_Tip();
						}
						
					} 
					else if (Platforms.platform == Platform.amazon)
					{
						if (numTripleCoins >= 3 && State.progression_script.get_current_level() >= 3)
						{
							return Display_TripleCoin_Tip();	// level 3
						}

					}
					else
					{
						Debug.Log("Could not find platform.");
					}
				}
				break;
			
			case 4: // coin attack
				if (m_got_coin_attack_once == 0)
				{
					return Display_CoinAttack_Tutorial();
				}
				break;
		}
		return false;
		#endregion
	}
	
	public bool Display_SingleDrop_Tip()
	{
		// Within 0.25 seconds of the last prompt this returns false, and the tip stays unmarked,
		// so it can be retried later.
		if ((Time.realtimeSinceStartup - pauseStart) <= numSecondsDelay) return false;
		
		#region DISPLAY_SINGLE_DROP_TIP
		S_PROMPT_TRY_TAPPING.display(true);
		pauseStart    = Time.realtimeSinceStartup;
		
		m_got_single_drop_tip_once = 1;
		PlayerPrefs.SetInt("got_single-drop_tip_once", 1);
		return true;
		#endregion
	}
	
	public bool Display_TripleCoin_Tip()
	{
		if ((Time.realtimeSinceStartup - pauseStart) <= numSecondsDelay) return false;

		#region DISPLAY_TRIPLE_COIN_TIP
		S_PROMPT_DOUBLE_TRIPLE.display(true);
		pauseStart     = Time.realtimeSinceStartup;
		
		m_got_triple_coin_once = 1;
		PlayerPrefs.SetInt("got_triple-coin_once", 1);
		return true;
		#endregion
	}
	
	public bool Display_CoinAttack_Tutorial()
	{
		if ((Time.realtimeSinceStartup - pauseStart) <= numSecondsDelay) return false;
		
		#region DISPLAY_COIN_ATTACK_TUTORIAL
		S_PROMPT_COIN_ATTACK.display(true);
		pauseStart       = Time.realtimeSinceStartup;
		
		m_got_coin_attack_once = 1;
		// This key is never read back here, so only the in-memory flag suppresses repeats in this
		// session.
		PlayerPrefs.SetInt("got_coin-attack_once", 1);
		return true;
		#endregion
	}
	
	private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
	{
		// A touch resumes only while the game is paused and once the delay has passed since the
		// prompt, so the tap that triggered the prompt cannot dismiss it.
		if (touch_phase == TouchPhase.Ended
			&& Time.timeScale==0
	     	&& (Time.realtimeSinceStartup - pauseStart) >= numSecondsDelay
	     	)
		{ // RESUME ANIMAITON
			// All three prompts are hidden, whichever one was shown.
			Time.timeScale = State.unpaused_game_speed;
			S_PROMPT_TRY_TAPPING      .gameObject.SetActiveRecursively(false);
			S_PROMPT_DOUBLE_TRIPLE    .gameObject.SetActiveRecursively(false);
			S_PROMPT_COIN_ATTACK      .gameObject.SetActiveRecursively(false);
			State.paused = false;
		}

	}
}
