using UnityEngine;
using System.Collections;

public class Collection : MonoBehaviour 
{
	public static int MAX_TIER = 9;

	public static int DOZER_DOLLAR_TIER = 6; //tier 7, which is index 6, unlocks dozer dollars
	private int m_tier_limit = DOZER_DOLLAR_TIER;
	
	
	[SerializeField]
	public int m_collection_index;
	private int m_object_on_display_index;
	
	[SerializeField]	
	public int TRINKET_VALUE;
	[SerializeField]
	public TextMesh[] A_COLLECTABLES_TEXT;

	[SerializeField]
	public string COLLECTION_TYPE;
	[SerializeField]
	public string m_bonus_message;
	[SerializeField]
	public string m_bonus_message_other; //this is an extra message for when the fish or yoyo collection is for dozer dollars

	public static string PLAYER_PREF_PRIZE_SOLD_COUNTER = "PrizesSold";

	private string m_sell_message;
	
	
	[SerializeField]
	public GameObject[] A_TRINKET_PREFABS;
	
	[SerializeField]
	public float BEST_VISIBILITY_POS_Y;
	
	[SerializeField]
	public GameObject OBJ_LOCK;

	[SerializeField]
	public GameObject m_dozer_dollars_badge;

	private string m_bonus_pref_string;
	
	private bool m_tier_unlocked = false;
	
	private bool m_loaded_tier_limit = false; //we shouldn't attempt a save before the load is done
	
	[System.NonSerialized]
	public float m_bonus_text_scale_multiplier = 1f;
	[System.NonSerialized]
	public float m_bonus_text_y_pos_modifier = 0f;
	
	void validity_checks()
	{
	}
	
	
	public void awake_collection()
	{
		validity_checks();
		m_dozer_dollars_badge.active = false; //the badge shows when previously locked, but dozer dollars has been unlocked
	}
	
	public void start_collection()
	{
		load_tier_limit();
		Set_Messages();
		Switch_Tier_Icon(Get_Tier());
		check_if_dozer_dollars_unlocked();
	}
	
	public bool get_tier_unlocked()
	{
		return m_tier_unlocked;
	}
	
	//attach lock icon gives the game time to try to fix the lock renderer variable
	//to prevent problems like locks going missing (after playa renamed his device!!)
	public void attach_lock_icon()
	{
		StartCoroutine(attach_lock_icon_coroutine());
	}
	
	IEnumerator attach_lock_icon_coroutine()
	{
		// The short wait lets the lock renderer settle before it is reparented.
		yield return new WaitForSeconds(0.1f);
		OBJ_LOCK.transform.parent = transform;
	}
	
	public void Switch_Tier_Icon(int tier)
	{
		if(m_tier_unlocked)
		{
			// Unlocked sets read the extended texture array up to MAX_TIER; locked sets clamp to
			// DOZER_DOLLAR_TIER so the shorter array is never indexed past its end.
			tier = Mathf.Clamp(tier, 0, MAX_TIER);
			if(!State.collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[tier])
			{
				Debug.LogError(this + ": TEXTURE_LOCK_AND_TIERS_EXTRA out of range");
				return;	
			}
			OBJ_LOCK.renderer.material.mainTexture = State.collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[tier];	
		}
		else
		{
			tier = Mathf.Clamp(tier, 0, DOZER_DOLLAR_TIER); //this prevents exceptions when the game needs to update the UI when a playa is locked
			if(!State.collections_manager_script.TEXTURE_LOCK_AND_TIERS[tier])
			{
				Debug.LogError(this + ": TEXTURE_LOCK_AND_TIERS out of range");
				return;	
			}
			OBJ_LOCK.renderer.material.mainTexture = State.collections_manager_script.TEXTURE_LOCK_AND_TIERS[tier];
		}
	}
	
	public bool Update_Tier_Status()
	{
		int current_tier = Get_Tier();
		int unlocked_tier = number_sets_completed();
		bool changed = false;

		// Until tiers are unlocked the limit is DOZER_DOLLAR_TIER (6), so 8 full sets still only
		// give tier 6; after unlock_tiers the cap is MAX_TIER (9).
		if(unlocked_tier > m_tier_limit)
			unlocked_tier = m_tier_limit;
		
		// Selling can lower the set count below the current tier, so the tier drops as well as
		// rises; only the icon and sound are delayed here, the saved value below changes at once.
		if(current_tier > unlocked_tier)
		{	
			drop_tier(unlocked_tier);
			changed = true;
		}
		else if(unlocked_tier > current_tier)
		{
			Raise_Tier(unlocked_tier);
			changed = true;
	    	if (Platforms.platform == Platform.GooglePlay)
			{
				// Achievement progress is only pushed on Google Play and only when reaching tier 1
				// or 6.
				if (unlocked_tier == 1 || unlocked_tier == 6)
				{
					State.game_center_script.updatePrizeAchievements(false);
				}
			}
		}
		
		// The saved tier is written even when unchanged, then the bonus is reapplied so gameplay
		// values follow the new tier.
		PlayerPrefs.SetInt(m_bonus_pref_string, unlocked_tier);
		Apply_Collection_Bonus();
		check_if_dozer_dollars_unlocked();
		
		return changed; //tier was updated
	}
	
	public int number_sets_completed()
	{
		// A full set needs one of every prize, so the count of complete sets is the smallest
		// per-prize count; keys are "collectable" + collection index + prize index, e.g. counts
		// 3,1,2 give 1 set.
		int min_amount_collected = PlayerPrefs.GetInt("collectable" + m_collection_index + "0", 0);
		for (int i=1; i<A_COLLECTABLES_TEXT.Length; i++)
		{
			int amount_collected = PlayerPrefs.GetInt("collectable" + m_collection_index + i, 0);
			if (amount_collected < min_amount_collected)
				min_amount_collected = amount_collected;
		}
		return (min_amount_collected);
	}
	
	public void drop_tier(int new_tier)
	{
		StartCoroutine(drop_tier_coroutine(new_tier));
	}
	
	IEnumerator drop_tier_coroutine(int new_tier)
	{
		// The half-second delay lets the sale feedback play before the relock icon and sound.
		yield return new WaitForSeconds(.5f);
		Switch_Tier_Icon(new_tier);
		State.sound_script.play_menu_sfx("collection_relocked");
	}
	
	// parameter: Index of the prefab in trinket array
	public void Raise_Tier(int tier)
	{
		State.collections_manager_script.unlocking_display(m_collection_index, tier);
	}
	
	public int Get_Tier()
	{
		if(COLLECTION_TYPE == "Bears")
		{
			return State.coin_regen_bonus_index;
		}
		else if(COLLECTION_TYPE == "Dice")
		{
			return State.coin_walls_bonus_index;
		}
		else if(COLLECTION_TYPE == "Gems")
		{
			return State.special_coin_value_bonus_index;
		}
		else if(COLLECTION_TYPE == "Hearts")
		{
			return State.drop_frequency_bonus_index;
		}
		else if(COLLECTION_TYPE == "Whistles")
		{
			return State.save_from_sides_bonus_index;
		}		
		else if(COLLECTION_TYPE == "Yo-Yos")
		{
			return State.regen_limit_bonus_index;
		}		
		else if(COLLECTION_TYPE == "Umbrellas")
		{
			return State.coin_shower_bonus_index;
		}	
		else if(COLLECTION_TYPE == "Sunglasses")
		{
			return (int)State.xp_bonus_index;
		}
		else if(COLLECTION_TYPE == "Fish")
		{
			return State.giant_coin_prize_bonus_index;
		}
		else if(COLLECTION_TYPE == "Puppy")
		{
			return State.silver_coin_collection_bonus_index;
		}
		else if(COLLECTION_TYPE == "Cars")
		{
			return State.cars_collection_bonus_index;
		}

		// Unknown types report tier 0 so callers still get a valid index.
		Debug.Log("Could not find collection type: " + COLLECTION_TYPE.ToString());
		return 0;
	}
	
	public void Sell_Trinket()
	{
			// The key joins the two indices with no separator, the same form number_sets_completed
			// builds.
			string pref_string = "collectable" + m_collection_index + "" + m_object_on_display_index;
			int num_collectables = PlayerPrefs.GetInt(pref_string, 0);
		
		// Selling with none owned only plays a sound, but the tier is still rechecked afterwards.
		if(num_collectables > 0)
		{
			State.sound_script.play_menu_sfx("sell");
			num_collectables--;
			PlayerPrefs.SetInt(pref_string, num_collectables);
			A_COLLECTABLES_TEXT[m_object_on_display_index].text = "x" + num_collectables;

			if (State.pan_player_script)
				State.pan_player_script.add_coin_to_player(TRINKET_VALUE, true);

			Utility.increment_pref(PLAYER_PREF_PRIZE_SOLD_COUNTER, 1);
		}
		else
		{
			State.sound_script.play_menu_sfx("cant_sell");
		}
		//take away from the bonus?
		Update_Tier_Status();
	}
	
	public void Unclick_Collectable()
	{
		Vector3 temp_pos = State.collections_manager_script.TRANS_SELECTION_BOX.position;
		// Moving it 100 units down hides the box below the level instead of disabling it.
		temp_pos.y -= 100;//hide it under the level for now
		State.collections_manager_script.TRANS_SELECTION_BOX.position = temp_pos;
		//make sure the text on the last trinket isn't black
		A_COLLECTABLES_TEXT[m_object_on_display_index].renderer.material.color = Color.white;
	}
	
	//parameter: clicked object
	//return: an item of the array of trinkets
	public GameObject Clicked_Collectable(GameObject clicked_object)
	{
		//figure out which of the text objects has been clicked on
		for(int i = 0; i < A_COLLECTABLES_TEXT.Length; ++i)
		{
			// If no text matches, the previous display index is kept and that prize stays
			// selected.
			if(clicked_object == A_COLLECTABLES_TEXT[i].gameObject)
			{
				//set the index into our collectable array
				m_object_on_display_index = i;
				break;
			}

		}

		State.collections_manager_script.TRANS_SELECTED_LOCK_BOX.gameObject.active = false;
		
		//make the text black now
		A_COLLECTABLES_TEXT[m_object_on_display_index].renderer.material.color = Color.black;
		// A high render queue draws the black text over the selection box.
		A_COLLECTABLES_TEXT[m_object_on_display_index].renderer.material.renderQueue = 3400;
		
		//move the selection box so that it surrounds the sell button
		State.collections_manager_script.TRANS_SELECTION_BOX.position = A_COLLECTABLES_TEXT[m_object_on_display_index].transform.position;
		State.collections_manager_script.TRANS_SELECTION_BOX.parent = State.collections_manager_script.transform;
		
		State.collections_manager_script.Set_Sell_Display_Text(m_sell_message);
		
		//here we return the prefab so that the collections manager can set next display properly
		return A_TRINKET_PREFABS[m_object_on_display_index];
	}
	
	public bool Selling_Will_Lock_Bonus()
	{
		// Selling locks the bonus only when the shown prize has exactly one copy and every prize
		// has at least one, i.e. exactly one full set hangs on that copy.
		string pref_string = "collectable" + m_collection_index + "" + m_object_on_display_index; //defensive programming!!
		int num_collectables = PlayerPrefs.GetInt(pref_string, 0);

		if(num_collectables != 1)
		{
			return false;
		}
		
		for(int i = 0; i < A_COLLECTABLES_TEXT.Length; i++)
		{
			pref_string = "collectable" + m_collection_index + i; 
			num_collectables = PlayerPrefs.GetInt(pref_string, 0);
			if(num_collectables < 1)
				return false;
		}
		return true;
	}
	
	//processes the effect of the collection, does it at evert tier change
	public void Apply_Collection_Bonus()
	{
		if(COLLECTION_TYPE == "Bears")
		{
			State.Set_Coin_Regeneration_Index();
		}
		else if(COLLECTION_TYPE == "Dice")
		{
			State.Set_Current_Barrier_Duration_Index();
		}
		else if(COLLECTION_TYPE == "Gems")
		{
			//set the coin value instead
			State.Set_Current_Special_Coin_Value_Index();
		}
		else if(COLLECTION_TYPE == "Hearts")
		{
			State.Set_Current_Drop_Frequency_Index();
		}
		else if(COLLECTION_TYPE == "Whistles")
		{
			State.Set_Current_Chance_To_Save_Index();
		}			
		else if(COLLECTION_TYPE == "Yo-Yos")
		{
			State.Set_Current_Coin_Regeneration_Index();
		}			
		else if(COLLECTION_TYPE == "Umbrellas")
		{
			State.Set_Current_Coin_Shower_Index();
		}			
		else if(COLLECTION_TYPE == "Sunglasses")
		{
			//set the coin value instead
			State.Set_Current_XP_Bonus_Value();
		}
		else if(COLLECTION_TYPE == "Fish")
		{
			State.Set_Giant_Coin_Prize_Bonus_Value();
		}
		else if(COLLECTION_TYPE == "Puppy")
		{
			State.Set_Bonus_Coin_Chance_Bonus_Value();
		}
		else if(COLLECTION_TYPE == "Cars")
		{
			State.Set_Cars_Bonus_Value();
		}
	}
	
	public void Set_Messages()
	{
		//get it back to default if it was changed.  these effect the text on the collections meter
		m_bonus_text_scale_multiplier = 1f;
		m_bonus_text_y_pos_modifier = 0f;
		// Reset first so the Yo-Yo and Fish variants do not leave their extra text or scaling on a
		// later call.
		m_bonus_message_other = string.Empty;

		if(COLLECTION_TYPE == "Bears")
		{
			m_bonus_pref_string = "bears_cbonus";
			m_bonus_message = "Coins regenerate faster.\nHigher tiers give even faster\nregeneration.";
			m_sell_message = "Sell 1 Bear for " + TRINKET_VALUE + " Coins.";
								
		}
		else if(COLLECTION_TYPE == "Dice")
		{
			m_bonus_pref_string = "dice_cbonus";
			m_bonus_message = "Coin Walls stay up longer.\nHigher tiers make Coin Walls\nstay up even longer.";
			m_sell_message = "Sell 1 Die for " + TRINKET_VALUE + " Coins.";
		}
		else if(COLLECTION_TYPE == "Gems")
		{
			m_bonus_pref_string = "gems_cbonus";
			m_bonus_message = "Get extra Coins whenever\na Special Coin drops.  Higher tiers\ngive even more Coins.";
			m_sell_message = "Sell 1 Gem for " + TRINKET_VALUE + " Coins.";
		}
		else if(COLLECTION_TYPE == "Hearts")
		{
			m_bonus_pref_string = "hearts_cbonus";
			m_bonus_message = "Special Coins and Prizes appear\nmore often.  Higher tiers make\nthem appear even more often.";
			m_sell_message = "Sell 1 Heart for " + TRINKET_VALUE + " Coins.";
		}
		else if(COLLECTION_TYPE == "Whistles")
		{
			m_bonus_pref_string = "whistles_cbonus";
			m_bonus_message = "You get the Prizes that fall off\nthe sides.  Higher tiers give a\nchance to save Special Coins too!";

			m_sell_message = "Sell 1 Whistle for " + TRINKET_VALUE + " Coins.";
		}		
		else if(COLLECTION_TYPE == "Yo-Yos")
		{
			m_bonus_pref_string = "yoyos_cbonus";
			// With the premium currency unlocked, the longer text is shrunk and shifted to fit the
			// extra tier line.
			if (State.is_dozer_dollars_unlocked())
			{
				m_bonus_text_scale_multiplier = .9f;
				m_bonus_text_y_pos_modifier = .03f;
				m_bonus_message = "Increase Coin regeneration limit.\nHigher tiers increase the limit even more.";
				m_bonus_message_other = "Tier 7+ allows the regen limit to be ignored while playing.";
			}
			else
			{
				m_bonus_message = "Increase Coin regeneration\nlimit.  Higher tiers increase the\nlimit even more.";
			}
			m_sell_message = "Sell 1 Yo-Yo for " + TRINKET_VALUE + " Coins.";
		}		
		else if(COLLECTION_TYPE == "Umbrellas")
		{
			m_bonus_pref_string = "umbrellas_cbonus";
			m_bonus_message = "Increase Coin Shower Coins.\nHigher tiers will increase the\nCoins even more.";
			m_sell_message = "Sell 1 Umbrella for " + TRINKET_VALUE + " Coins.";
		}
		else if(COLLECTION_TYPE == "Sunglasses")
		{
			m_bonus_pref_string = "sunglasses_cbonus";
			m_bonus_message = "Special Coins and Prizes give\nmore XP. Higher tiers will\ngive even more XP.";//increased XP on Special Coins and Prizes
			m_sell_message = "Sell 1 Sunglasses for " + TRINKET_VALUE + " Coins.";
		}
		else if(COLLECTION_TYPE == "Fish")
		{
			m_bonus_pref_string = "fish_cbonus";
			if (State.is_dozer_dollars_unlocked())
			{
				m_bonus_text_scale_multiplier = .8f;
				m_bonus_text_y_pos_modifier = .03f;
				m_bonus_message_other = "Tier 7+, gives a chance of a special coin spawning.\n" + 
									"Tier 8, Up to two special coins\nTier 9, Up to three special coins";
			}
			m_bonus_message = "Sometimes a new prize will appear\nwhenever you collect a Giant Coin.\nHigher tiers increase the chance.";
			m_sell_message = "Sell 1 Fish for " + TRINKET_VALUE + " Coins.";
		}		
		else if(COLLECTION_TYPE == "Puppy")
		{
			m_bonus_pref_string = "puppies_cbonus";
			m_bonus_message = "New Coins will sometimes\nchange to Silver Coins.\nHigher tiers increase the chance.";
			m_sell_message = "Sell 1 Puppy for " + TRINKET_VALUE + " Coins.";
		}
		else if(COLLECTION_TYPE == "Cars")
		{
			m_bonus_pref_string = "cars_cbonus";
			m_bonus_message = "More new Coins will appear\nafter a Giant Coin drops.\nHigher tiers give even more Coins.";
			m_sell_message = "Sell 1 Car for " + TRINKET_VALUE + " Coins.";
		}
		else
		{
			// An unknown type leaves m_bonus_pref_string unset, so Update_Tier_Status would save
			// under a null key.
			Debug.LogError("No Matching COLLECTION_TYPE--->" + COLLECTION_TYPE);	
		}
	}
	
	public int getObject_on_display_index()
	{
		return m_object_on_display_index;
	}
	
	public void check_if_dozer_dollars_unlocked()
	{
		// Only locked sets reaching tier 6 trigger the unlock, and nothing happens once it is
		// already unlocked.
		if(State.is_dozer_dollars_unlocked() || m_tier_unlocked)
			return;
		
		// DOZER_DOLLAR_TIER is index 6, shown to the player as tier 7.
		if(Get_Tier() >= DOZER_DOLLAR_TIER)
		{
			if(State.collections_manager_script)
				State.collections_manager_script.unlocked_dozer_dollars();
		}		
	}
	
	public void show_tier_badges(bool on_off)
	{
		if(on_off)
			show_tier_badges();
		else
			set_tier_badge_active(false);
	}
	
	//if dozer dollars are unlocked and this set is not locked, show the tier unlock badge
	public void show_tier_badges()
	{
		// The badge shows only while this set is still capped and the premium currency is already
		// available.
		if(!m_tier_unlocked && State.is_dozer_dollars_unlocked())
			set_tier_badge_active(true);
		else
			set_tier_badge_active(false);
	}
	
	public void set_tier_badge_active(bool on_off)
	{
		m_dozer_dollars_badge.active = on_off;
	}
	
	public void unlock_tiers()
	{
		m_tier_unlocked = true;
		save_tier_limit();
		
		// The limit must be raised before Update_Tier_Status, otherwise the cap of 6 would still
		// apply.
		m_tier_limit = MAX_TIER; //set the bonuses to allow for all tiers
		show_tier_badges();
		
		Switch_Tier_Icon(Get_Tier());
		
		//check if a tier is unlocked wrt the current set tier eg tier 7 set raises user from tier 1 to tier 4, make sure we catch this
		if(!Update_Tier_Status())
		{
			upgrade_tier_effect(); //this tier upgrade effect is accomplished in Update_Tier_Status, so call it only once
		}
		
		if(State.collections_manager_script && State.collections_manager_script.OBJ_B_UPGRADE)
			State.collections_manager_script.OBJ_B_UPGRADE.active = false;
	}
	
	public void load_tier_limit()
	{
		// Loading twice is refused so a later load cannot overwrite an unlock already made this
		// session.
		if(m_loaded_tier_limit)
		{
			Debug.LogError(gameObject.name + ": trying to load tier limit again?");
			return;
		}
		
		// Stored as 1 for unlocked, 0 or absent for locked.
		m_tier_unlocked = PlayerPrefs.GetInt("Set" + m_collection_index + "::TierUnlock", 0) == 1;
		
		if(m_tier_unlocked)
		{
			m_tier_limit = MAX_TIER;
		}
		else
		{
			m_tier_limit = DOZER_DOLLAR_TIER;
		}
		
		m_loaded_tier_limit = true;
	}
	
	public void save_tier_limit()
	{
		if(!m_loaded_tier_limit) //allow a save if the tier was never unlocked, default states are never saved unless changed
		{
			Debug.LogError(gameObject.name + ": Trying to save m_loaded_tier_limit before load");
			// Before load only an unlock may be saved, so a default locked state never overwrites
			// a stored unlock.
			if(!m_tier_unlocked)
				return;
		}
		
		PlayerPrefs.SetInt("Set" + m_collection_index + "::TierUnlock", m_tier_unlocked?1:0);
	}
	
	public void upgrade_tier_effect()
	{
		StartCoroutine(upgrade_tier_effect_coroutine());
	}
	
	IEnumerator upgrade_tier_effect_coroutine()
	{
		if(State.collections_manager_script && State.collections_manager_script.PREFAB_FX_NEW_TRINKET_SPARKLE)
		{
			GameObject sparkle_object = (GameObject)Instantiate(State.collections_manager_script.PREFAB_FX_NEW_TRINKET_SPARKLE, OBJ_LOCK.transform.position, OBJ_LOCK.transform.rotation);
			
			// Emission stops after 1 second and the object is destroyed 3 seconds later so
			// existing particles can fade out.
			yield return new WaitForSeconds(1f);
			
			ParticleEmitter emitter = sparkle_object.GetComponent<ParticleEmitter>();
			if(emitter)
			{
				emitter.emit = false;
			}
			
			// The object is destroyed only if the prefab existed; otherwise nothing is spawned.
			yield return new WaitForSeconds(3f);
			
			Destroy(sparkle_object);
		}
	}
	
	public int get_tier_limit()
	{
		return m_tier_limit;
	}
}
