/*
 * Plays the game's sound effects through one AudioSource, choosing a clip by string key. Awake
 * registers the instance in State, and start_sound sets the source volume from State.game_volume.
 * For example, a game_volume of 5 gives a volume of 0.5. The play methods return early when
 * game_volume is exactly zero, and an unknown key plays nothing without any error. PlayOneShot
 * lets clips overlap on the same source.
 */
using UnityEngine;
using System.Collections;

public class Sound : MonoBehaviour
{
	/// <summary>
	/// The single source for every clip; its volume scales all one-shot playback.
	/// </summary>
	[SerializeField] public AudioSource AUDIO_SOURCE;
	
	// Sound effect clips
	[SerializeField] public AudioClip SFX_COIN_DROP_1;
	[SerializeField] public AudioClip SFX_COIN_DROP_2;
	[SerializeField] public AudioClip SFX_COIN_DROP_3;
	[SerializeField] public AudioClip SFX_SELL;
	[SerializeField] public AudioClip SFX_BARRIERS;
	
	[SerializeField] public AudioClip SFX_CREATE_SPECIAL_COIN;
	[SerializeField] public AudioClip SFX_COIN_SIDE_DROP;
	[SerializeField] public AudioClip SFX_GIANT_COIN_FALLING;
	[SerializeField] public AudioClip SFX_GIANT_COIN_LANDING;
	[SerializeField] public AudioClip SFX_NEW_COIN_LANDING_A;
	[SerializeField] public AudioClip SFX_NEW_COIN_LANDING_B;
	[SerializeField] public AudioClip SFX_NEW_COIN_LANDING_C;
	[SerializeField] public AudioClip SFX_MANY_COINS_CLANGING;
	[SerializeField] public AudioClip SFX_MAX_COINS_PLACED;
	[SerializeField] public AudioClip SFX_NEW_PRIZE_APPEARS;
	[SerializeField] public AudioClip SFX_CANT_SELL;
	[SerializeField] public AudioClip SFX_COIN_REGENERATING;
	[SerializeField] public AudioClip SFX_PRIZE_RECIEVED;
	
	[SerializeField] public AudioClip SFX_COLLECTION_RELOCKED;
	[SerializeField] public AudioClip SFX_GUTTER_PRIZE;
	
	[SerializeField] public AudioClip SFX_COLLECTION_UNLOCKED;
	[SerializeField] public AudioClip SFX_COIN_GIFT;
	[SerializeField] public AudioClip SFX_LEVEL_UP;
	[SerializeField] public AudioClip SFX_TIER_UPGRADE;
	
	private void validity_checks ()
	{	
	}
	
	public void Awake ()
	{
		State.sound_script = this;
	}

	/// <summary>
	/// Runs validity_checks, which has an empty body, so this call currently does nothing.
	/// </summary>
	public void awake_sound ()
	{
		validity_checks();
	}
	
	public void start_sound ()
	{
		AUDIO_SOURCE.volume = State.game_volume * 0.1f;
	}
	
	/// <summary>
	/// The keys listed here are separate from those in play_collision_sfx and play_character_sfx,
	/// so a key sent to the wrong method is silently ignored.
	/// </summary>
	public void play_menu_sfx (string name_string)
	{
		if (State.game_volume == 0.0f)
		{
			return;
		}
		
		if (name_string == "sell")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_SELL );
		}
		else if (name_string == "level_up")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_LEVEL_UP );
		}
		else if (name_string == "max_coins_placed")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_MAX_COINS_PLACED );
		}
		else if (name_string == "cant_sell")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_CANT_SELL );
		}
		else if (name_string == "collection_relocked")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_COLLECTION_RELOCKED );
		}
		else if (name_string == "collection_unlocked")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_COLLECTION_UNLOCKED );
		}
		else if (name_string == "tier_upgrade")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_TIER_UPGRADE );
		}
	}
	
	/// <summary>
	/// Runs through a coroutine on this component, so the sound is lost if the component or its
	/// GameObject is disabled or destroyed before the delay ends.
	/// </summary>
	public void play_collision_sfx_with_delay (string name_string, float delay)
	{
		StartCoroutine( play_collision_sfx_with_delay_coroutine(name_string, delay) );
	}
	
	private IEnumerator play_collision_sfx_with_delay_coroutine (string name_string, float delay)
	{
		// A delay of zero or less logs an error and plays nothing; callers wanting an immediate
		// sound must call play_collision_sfx directly.
		if (delay <= 0.0f)
		{
			Debug.LogError("delay <= 0");
			yield break;
		}
		
		yield return new WaitForSeconds( delay );
		
		// Volume is checked only at this point, after the wait, so a mute applied during the delay
		// still suppresses the sound.
		play_collision_sfx( name_string );
	}
	
	public void play_collision_sfx (string name_string)
	{
		if (State.game_volume == 0.0f)
		{
			return;
		}
		
		if (name_string == "new_coin")
		{
			// The integer overload excludes its upper bound, so this picks 1, 2 or 3 with equal
			// chance, and one of the three drop clips always plays.
			int random_int = Random.Range(1, 4);
			
			
			if (random_int == 1)
			{
				AUDIO_SOURCE.PlayOneShot( SFX_COIN_DROP_1 );
			}
			else if (random_int == 2)
			{
				AUDIO_SOURCE.PlayOneShot( SFX_COIN_DROP_2 );
			}
			else if (random_int == 3)
			{
				AUDIO_SOURCE.PlayOneShot( SFX_COIN_DROP_3 );
			}
		}
		else if (name_string == "coin_side_drop")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_COIN_SIDE_DROP );
		}
		else if (name_string == "giant_coin_landing")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_GIANT_COIN_LANDING );
		}
		else if (name_string == "many_coins_clanging")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_MANY_COINS_CLANGING );
		}
		else if (name_string == "new_coin_landing_a")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_NEW_COIN_LANDING_A );
		}
		else if (name_string == "new_coin_landing_b")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_NEW_COIN_LANDING_B );
		}
		else if (name_string == "new_coin_landing_c")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_NEW_COIN_LANDING_C );
		}
	}

	public void play_character_sfx (string name_string)
	{
		if (State.game_volume == 0.0f)
		{
			return;
		}
		
		if (name_string == "barriers")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_BARRIERS );
		}
		else if (name_string == "create_special_coin")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_CREATE_SPECIAL_COIN );
		}
		else if (name_string == "giant_coin_falling")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_GIANT_COIN_FALLING );
		}
		else if (name_string == "new_prize_appears")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_NEW_PRIZE_APPEARS );
		}
		else if (name_string == "coin_regenerating")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_COIN_REGENERATING );
		}
		else if (name_string == "prize_recieved")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_PRIZE_RECIEVED );
		}
		else if (name_string == "gutter_prize")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_GUTTER_PRIZE );
		}
		else if (name_string == "coin_gift")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_COIN_GIFT );
		}
	}
	
	/// <summary>
	/// Unlike the other play methods, this one has no game_volume check and accepts only two keys.
	/// </summary>
	public void play_sfx_custom_volume (string name_string, float volume_scale)
	{
		// The source volume already scales one-shot clips, so the scale is passed as it is; for
		// example a scale of 0.5 with a source volume of 0.8 plays at 0.4.

		if (name_string == "many_coins_clanging")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_MANY_COINS_CLANGING, volume_scale );
		}
		else if (name_string == "giant_coin_landing")
		{
			AUDIO_SOURCE.PlayOneShot( SFX_GIANT_COIN_LANDING, volume_scale );
		}
	}
}
