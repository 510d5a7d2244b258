/*
 * Handles coins, Trinket-tagged and Puzzle-tagged objects that enter this trigger. Coins and
 * trinkets award shake points through the spawner, and a save-from-sides bonus roll or index can
 * pass them to pan_player_script.OnTriggerEnter instead of removing them. Gutter messages stay on
 * screen for three seconds, through coroutines that share m_gutter_count, so a message hides only
 * when the last overlapping one expires. GUTTER_FIELD_CHEAT pushes every coin, trinket and puzzle
 * collider through the same trigger handler.
 */
using UnityEngine;
using System.Collections;

public class Pan_Carnie : MonoBehaviour 
{
	private const float GUTTER_MESSAGE_DURATION = 3f;
	private const int SHAKE_POINTS_FOR_PRIZES = 90;

	[SerializeField] private GameObject OBJ_GUTTER_COIN_MESSAGE;
	[SerializeField] private GameObject OBJ_GUTTER_PRIZE_MESSAGE;
	
	/// <summary>
	/// Counts coin and prize messages still inside their three-second window; both coroutines share
	/// it.
	/// </summary>
	private int m_gutter_count = 0;
	
	public void Awake ()
	{
		State.pan_carnie_script = this;
	}
	
	public void OnTriggerEnter (Collider other_collider) 
	{
		GameObject game_object = other_collider.gameObject;
    	
		Coin coin = game_object.GetComponent<Coin>();
		
		if (coin)
		{
			int shake_points = coin.ShakePoints;
			
			// shake points
			if (coin.is_coin_type(Coin.Type.Gold) == true || coin.is_coin_type(Coin.Type.Silver) == true)
			{
				State.spawner_script.add_shake_points(shake_points, false);
			}
			else
			{
				State.spawner_script.add_shake_points(shake_points, true);
			}

			// Gold coins are never rescued, and other coins need a bonus index above 1. For
			// example, a table entry of 0.25 rescues on a roll of 0.2. A rescue returns early, so
			// there is no gutter message, no removal and no sound.
			if (!coin.is_coin_type(Coin.Type.Gold) && State.save_from_sides_bonus_index > 1)
			{
				float rand_chance = Random.Range(0f, 1f);

				if (rand_chance <= State.BONUS_SAVE_COINS_FROM_SIDE_CHANCE[State.save_from_sides_bonus_index])
				{
					State.pan_player_script.OnTriggerEnter(other_collider);
					return;
				}
			}

			// gutter message
			if (!coin.is_coin_type(Coin.Type.Gold) && !coin.is_coin_type(Coin.Type.Silver))
			{
				gutter_coin();
			}

			// remove coin
			State.spawner_script.remove_coin(game_object);

			// sfx
			State.sound_script.play_collision_sfx("coin_side_drop");
		}
		else if (game_object.tag == "Trinket")
		{			
			// The points are added before the rescue check, so rescued trinkets still award them.
			State.spawner_script.add_shake_points(SHAKE_POINTS_FOR_PRIZES, true);

			// Trinkets are rescued whenever the bonus index is above 0, with no random roll.
			if (State.save_from_sides_bonus_index > 0)
			{
				State.pan_player_script.OnTriggerEnter(other_collider);
				return;
			}
			
			gutter_prize();
			State.collections_manager_script.Remove_Trinket_From_Play(game_object);
		}
		else if (game_object.tag == "Puzzle")
		{
			// Puzzle pieces award no shake points and are never rescued.
			gutter_prize();
			State.puzzle_manager_script.gutter_puzzle(game_object.gameObject);
		}
	}
	
	public void gutter_coin()
	{
		StartCoroutine(gutter_coin_coroutine());
	}
	
	private IEnumerator gutter_coin_coroutine()
	{
		State.sound_script.play_character_sfx("gutter_prize");

		// The sound plays on any screen, but the message and the counter change only on the Main
		// screen.
		if (State.menus_script.get_screen() != ScreenType.Main)
		{
			yield break;
		}

		++m_gutter_count;
	
		if (OBJ_GUTTER_PRIZE_MESSAGE.active)
		{
			OBJ_GUTTER_PRIZE_MESSAGE.active = false;
		}

		OBJ_GUTTER_COIN_MESSAGE.active = true;

		yield return new WaitForSeconds(GUTTER_MESSAGE_DURATION);
		
		// With two coins 1 s apart the count goes 2, then 1 (the message stays), then 0 (the
		// message hides).
		--m_gutter_count;
		
		if (m_gutter_count <= 0)
		{
			if (OBJ_GUTTER_COIN_MESSAGE.active)
			{
				OBJ_GUTTER_COIN_MESSAGE.active = false;
			}
		}
	}
	
	public void gutter_prize()
	{
		StartCoroutine(gutter_prize_coroutine());
	}
	
	private IEnumerator gutter_prize_coroutine()
	{
		State.sound_script.play_character_sfx("gutter_prize");
		
		if (State.menus_script.get_screen() != ScreenType.Main)
		{
			yield break;
		}
		
		++m_gutter_count;
				
		// Showing the prize message hides the coin message, but the shared counter still counts
		// the coin entry.
		if (OBJ_GUTTER_COIN_MESSAGE.active)
		{
			OBJ_GUTTER_COIN_MESSAGE.active = false;
		}
		
		OBJ_GUTTER_PRIZE_MESSAGE.active = true;
		
		yield return new WaitForSeconds(GUTTER_MESSAGE_DURATION);
		
		--m_gutter_count;
		
		if (m_gutter_count <= 0)
		{
			if (OBJ_GUTTER_PRIZE_MESSAGE.active)
			{
				OBJ_GUTTER_PRIZE_MESSAGE.active = false;
			}
		}
	}
	
	public void GUTTER_FIELD_CHEAT()
	{
		// Gathers colliders of all coins, trinkets and puzzles, then feeds each through
		// OnTriggerEnter as if it had fallen in, bonus rescue rolls included.
		System.Collections.Generic.List<Collider> m_colliders_to_collect = new System.Collections.Generic.List<Collider>();//Find all coins
		
		Coin[] m_found_coins = GameObject.FindObjectsOfType(typeof(Coin)) as Coin[];
		
		foreach(Coin coin in m_found_coins)
		{
			if(coin && coin.gameObject && coin.gameObject.collider)
			{
				m_colliders_to_collect.Add(coin.gameObject.collider);
			}
		}
		
		GameObject[] trinkets = GameObject.FindGameObjectsWithTag("Trinket");
		
		foreach(GameObject trinket in trinkets)
		{
			if(trinket.collider)
			{
				m_colliders_to_collect.Add(trinket.collider);	
			}
		}

		GameObject[] puzzles = GameObject.FindGameObjectsWithTag("Puzzle");
		
		foreach(GameObject puzzle in puzzles)
		{
			if(puzzle.collider)
			{
				m_colliders_to_collect.Add(puzzle.collider);	
			}
		}
		
		foreach(Collider collider_to_collect in m_colliders_to_collect)
		{
			OnTriggerEnter(collider_to_collect);
		}	
	}
}
