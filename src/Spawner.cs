using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour 
{
	// Gifts
	private const int NUM_OF_COINS_PER_GIFT_COIN_EFFECT = 4;
	private const int MIN_NUM_SILVER_COINS_PER_GIFT_COIN_EFFECT = 2;
	
	//Prefabs
	[SerializeField] private GameObject PREFAB_GOLD_COIN;
	[SerializeField] private GameObject PREFAB_GOLD_COIN_W_BOX;
	[SerializeField] private GameObject PREFAB_SPARKLING_GOLD_COIN_W_BOX;
	[SerializeField] public GameObject[] PREFAB_SPECIAL_COINS;

	// Transforms
	[SerializeField] private Transform TRANS_GIANT_COIN_SPAWN;
	private Transform TRANS_CAMERA;
	[SerializeField] private Transform TRANS_MACHINE;
	
	// Scale stuff
	[SerializeField] private PlatformFloat SPECIAL_COIN_SCALE_MODIFIER; // "Gold coins" might need a bit of scaling due to how small they are.
	
	private Vector3 STARTING_CAMERA_ANGLES = new Vector3(0.0f, 0.0f, 0.0f);
	[SerializeField] private Transform TRANS_COIN_SPAWN;
	[SerializeField] private Transform TRANS_SHAKE_POINTS_PROGRESS;
	
	// Bottom Indicator Stuff
	[SerializeField] private Renderer RENDERER_SHAKE_BOTTOM;
	[SerializeField] private ParticleEmitter EMITTER_SHAKE_SPARKLE;
	
	
	// non-inspector variables
	private int m_flat_coins = 0;
	private bool m_earthquake_in_progress = false;
	
	//shake points
	[SerializeField] private Texture[] TEXTURE_SHAKE_BAR_LVL;
	[SerializeField] private Texture[] TEXTURE_SHAKE_BOTTOM_LVL;
	private bool m_updating_shake_coins_pref = false;
	private int m_current_shake_points = 0;
	private int m_shake_level = 0;
	private bool shake_is_disabled = false;
	
	// friction
	private int m_friction_level = 0;
	[SerializeField] private BoxCollider COLLIDER_FLOOR;
	
	// all coins
	private List<GameObject> m_gold_coins_in_game = new List<GameObject>(); // maintain which coins are in the game
	private List<GameObject> m_gold_coins_using_box_in_game = new List<GameObject>(); // maintain which coins are in the game
	private List<GameObject> m_special_coins_in_game = new List<GameObject>(); // maintain which coins are in the game
	
	// Gifts
	private Vector2[] m_gift_coin_effect_coin_offsets = new Vector2[4] {     
		new Vector2(-1.0f, 0.55f),
		new Vector2(-0.35f, 0.1f),
		new Vector2(0.35f, 0.1f),
		new Vector2(1.0f, 0.55f),
	};
	
	private bool m_loaded_special_coins = false;
	
	// Bonus from giant coin
	private Vector2[] bonus_coins_from_giant_coin_Offsets = new Vector2[3]
	{
		// hardcoded y
		new Vector2(-0.45f, 0.1f), // left
		new Vector2( 0.45f, 0.1f), // right
		new Vector2( 0.00f, 0.1f), // center
	};
	
	[SerializeField] private int m_max_non_flat = 3;
	[SerializeField] private float m_flat_multiplier = 1.2f;
	
	
	/* iPhone4 Coin Distribution
		00 01 02 03 04 05
		06 07 08 09 10 11
		12 13 14 15 16 17
		18 19 20 21 22 23
		24 25 26 27 28 29
		30 31 32 33 34 35
			36 37 38 39 40
				41 42 43 44
	*/
	
	/* iPad:
		00 01 02 03 04 05 06
		07 08 09 10 11 12 13
		14 15 16 17 18 19 20
		21 22 23 24 25 26 27
		28 29 30 31 32 33 34
		35 36 37 38 39 40 41
			   42 43 44 45 46 47
				  48 49 50 51 52
	*/

	// earthquake
	private Vector3 FOURTH_GEN_EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.2f, -1.08f); // 4th Generation
	private Vector3 EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.18f, -1.04f); //android and iphone
	private Vector3 EARTH_QUAKE_VELOCITY_FLOOR = new Vector3(0.0f, 1.1f, -0.85f); // ipad
	private Vector3 EARTH_QUAKE_VELOCITY_TOP_LAYERS = new Vector3(0.0f, 1.5f, -1.3f); // ipad
	
	private float MIN_Z_FOR_QUAKE = -2.1f; // not affect coins on edge
	private float MAX_Z_FOR_QUAKE = 0.3f; // the area where the coins are shotted from.
	
	
	// shake
	private int m_max_shake_points = 960;
	private int[] m_cost_to_shake = new int[4] { 0,325,645,955};
	
	// shower
	private int COIN_ROWS_PER_SHOWER = 3;
	private int COINS_PER_SHOWER_ROW = 4;
	
	// gold coin friction levels
	int[] m_friction_levels = new int[5] { 60, 75, 80, 85, 1000};
	float[] m_friction_values = new float[5] { 0.35f, 0.3f, 0.2f, 0.15f, 0.05f};
	float[] m_floor_friction_values = new float[5] { 0.25f, 0.2f, 0.15f, 0.1f, 0.05f};
	
	// loading
	private float LOAD_MIN_X = -1.3f;
	private float LOAD_MAX_X = 1.3f;
	
	private float LOAD_MIN_Y = -1.1f;
	private float LOAD_MAX_Y = 1.5f;
	
	private float LOAD_MIN_Z = -4.5f;
	private float LOAD_MAX_Z = 1.6f;
	
	private bool loaded_data = false;
	
	// Special Coin Types
	[SerializeField] private List<Coin.Type> m_spawnable_base_special_coin_types = new List<Coin.Type>();
	[SerializeField] private List<Coin.Type> m_spawnable_special_coin_types_ipad_only = new List<Coin.Type>();
	[SerializeField] private List<Coin.Type> m_spawnable_special_coin_types_non_ipad_only = new List<Coin.Type>();

	// shake bar
	private float m_shake_bar_scale = 4.5f; // scale const


	// Called by Unity automatically.
	public void Awake()
	{
		State.spawner_script = this;
		
		SessionManager.on_application_pause_event += on_application_pause;
		SessionManager.on_application_quit_event += on_application_quit;

		// Merge special coins
		if(Platforms.platform == Platform.ipad)
		{
			// The platform-only types are merged once here; another Awake on this object would add
			// them twice.
			m_spawnable_base_special_coin_types.AddRange(m_spawnable_special_coin_types_ipad_only);
		}
		else
		{
			m_spawnable_base_special_coin_types.AddRange(m_spawnable_special_coin_types_non_ipad_only);
		}
	}
	
	private static float INCREMENTAL_SPECIAL_SCALE = 1.08f;
	
	// Validity checks invoke when everything's instantiated and stuff has a chance to update.
	// Keep this internal for now.
	private void validity_checks()
	{
	}

	public void awake_spawner()
	{
		TRANS_CAMERA = this.transform;
		
		validity_checks();
		
		// Save camera's starting angles.
		STARTING_CAMERA_ANGLES = TRANS_CAMERA.eulerAngles;
	}
	
	public void start_spawner()
	{
		if(Platforms.platform == Platform.android)
		{
			start_android();
		}
		else if(Platforms.platform == Platform.ipad)
		{
			start_ipad();
		}
		else if(Platforms.platform == Platform.iphone)
		{
			start_iphone();
		}
		else
		{
			Debug.Log("Could not find platform.");
		}
		
		// Load remaining coins.
		State.collections_manager_script.Load_Trinkets_In_Game();
		
		// Setup the shake material properly.
		TRANS_SHAKE_POINTS_PROGRESS.renderer.material.renderQueue = 8900;
		RENDERER_SHAKE_BOTTOM.material.renderQueue = 8801;
		
		if (Utility.device_generation <= 2)
		{
			// Generation 2 and below lose the emitter. update_shake_display checks it for null
			// before use.
			Destroy(EMITTER_SHAKE_SPARKLE.gameObject);
		}
		else
		{
			EMITTER_SHAKE_SPARKLE.renderer.material.renderQueue = 9000;
		}
		
		// The shake meter survives sessions through this key; add_shake_points writes it back.
		m_current_shake_points = PlayerPrefs.GetInt("shake_points", 0);
		
		update_shake_display();
	}	

	// Setup Iphone spawner data.
	public void start_iphone()
	{
		StartCoroutine(start_iphone_coroutine());
	}
	
	private IEnumerator start_iphone_coroutine()
	{
		COINS_PER_SHOWER_ROW = 3;
		FOURTH_GEN_EARTH_QUAKE_VELOCITY = new Vector3( 0.0f, 1.20f, -1.08f); // 4th Generation
		EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.18f, -1.04f);
		
		//friction
		m_friction_values = new float[] { 0.32f, 0.27f, 0.2f, 0.15f, 0.05f};
		m_floor_friction_values = new float[] { 0.30f, 0.18f, 0.13f, 0.1f, 0.05f};
		
		// For save device, we need to spawn coins per frame.
		if (Utility.device_generation <= 2)
		{
			// Kill frames
			spawn_coins(); // spawn in the first 30 and let the player have a chance to use the slots .
			// The short wait splits the spawn of gold coins and specials across frames on older
			// devices.
			yield return new WaitForSeconds(.01f); //now spawn the other 15
			load_special_coins_in_game(); // we need those specials first as a sort of first impression that you're not playing a lame game.
		} 
		else
		{
			load_all_coins(); // load the coins before the animation completes (dont need to wait)
			// If the load gives no gold coins at all (for example, no save yet), a fresh grid is
			// spawned.
			if (((m_gold_coins_in_game.Count + m_gold_coins_using_box_in_game.Count) == 0))// gosh i hope load all coins is working, if not spawn new coins.
			{ 
				spawn_coins();
			}
		}
		
		/* iPhone4 Coin Distribution
			00 01 02 03 04 05
			06 07 08 09 10 11
			12 13 14 15 16 17
			18 19 20 21 22 23
			24 25 26 27 28 29
			30 31 32 33 34 35
				36 37 38 39 40
					41 42 43 44
		*/
	}

	public void start_android()
	{
		StartCoroutine(start_android_coroutine());
	}
	
	private IEnumerator start_android_coroutine()
	{
		COINS_PER_SHOWER_ROW = 3;
		EARTH_QUAKE_VELOCITY = new Vector3(0.0f, 1.22f, -1.05f);
		
		//friction
		m_friction_values = new float[] { 0.32f, 0.27f, 0.2f, 0.15f, 0.05f};
		m_floor_friction_values = new float[] { 0.30f, 0.18f, 0.13f, 0.1f, 0.05f};
		
		// For save device, we need to spawn coins per frame.
		if (Utility.device_generation <= 1)
		{
			// Kill frames
			spawn_coins(); // spawn in the first 30 and let the player have a chance to use the slots .
			yield return new WaitForSeconds (.01f); //now spawn the other 15
			load_special_coins_in_game(); // we need those specials first as a sort of first impression that you're not playing a lame game.
		} 
		else 
		{
			load_all_coins(); // load the coins before the animation completes (dont need to wait)
			if (((m_gold_coins_in_game.Count + m_gold_coins_using_box_in_game.Count) == 0))// gosh i hope load all coins is working, if not spawn new coins.
			{ 
				spawn_coins ();
			}
		}
		
			/* Android Dimensions: Same as iPhone4
			#00 01 02 03 04 05  #06 07 08 09 10 11
			#12 13 14 15 16 17  #18 19 20 21 22 23
			#24 25 26 27 28 29  #30 31 32 33 34 35
									36 37 38 39 40
										41 42 43 44
			*/
	}
	
	public void start_ipad()
	{
		COINS_PER_SHOWER_ROW = 4; // 4 is ipad, 3 is iphone/android
		EARTH_QUAKE_VELOCITY_FLOOR = new Vector3(0.0f, 1.1f, -0.85f); // score high ipad and low iphone
		EARTH_QUAKE_VELOCITY_TOP_LAYERS = new Vector3(0.0f, 1.5f, -1.3f); // score high ipad and low iphone
		
		//friction
		m_friction_values = new float[] { 0.35f, 0.3f, 0.2f, 0.15f, 0.05f};
		m_floor_friction_values = new float[] { 0.25f, 0.2f, 0.15f, 0.1f, 0.05f};

		load_all_coins();// load the coins before the animation completes (dont need to wait)
		if (((m_gold_coins_in_game.Count + m_gold_coins_using_box_in_game.Count) == 0))// gosh i hope load all coins is working, if not spawn new coins.
		{
			spawn_coins();
		}
		
		/* iPad:
		00 01 02 03 04 05 06
		07 08 09 10 11 12 13
		14 15 16 17 18 19 20
		21 22 23 24 25 26 27
		28 29 30 31 32 33 34
		35 36 37 38 39 40 41
			   42 43 44 45 46 47
				  48 49 50 51 52
		 */
	}
	
	// Misc Functions
	public int get_total_coins()
	{
		return m_gold_coins_in_game.Count + m_gold_coins_using_box_in_game.Count + m_special_coins_in_game.Count;
	}
	
	public List<GameObject> get_special_coins_in_game()
	{
		return m_special_coins_in_game;
	}
	
	// Gifts
	public void bonus_special_coins_from_giant_coin(List<GameObject> coins)
	{
		if(State.giant_coin_prize_bonus_index < 7)
		{
			return;
		}
		
		State.sound_script.play_character_sfx("coin_gift");
		
		// Random.Range with ints excludes the upper bound, so index 7 gives 0 or 1 coins and index
		// 9 gives 0 to 3.
		int num_of_bonus_coins = UnityEngine.Random.Range(0, State.giant_coin_prize_bonus_index - 5);
		
		for(int i = 0; i < num_of_bonus_coins; i++)
		{
			// Equal chance at all special coins.
			Coin.Type coin_type = get_random_spawnable_special_coin_type(); 

			int special_coin_prefab_index = Coin.type_to_index(coin_type);

			// Spawn the new coin
			Vector3 new_coin_position = this.TRANS_GIANT_COIN_SPAWN.position;
			// A single bonus coin uses the center offset (slot 2); otherwise coins take the left,
			// right and center slots in order.
			new_coin_position.x += this.bonus_coins_from_giant_coin_Offsets[((num_of_bonus_coins == 1) ? 2 : i)].x;
			new_coin_position.z += this.bonus_coins_from_giant_coin_Offsets[((num_of_bonus_coins == 1) ? 2 : i)].y;
			
			GameObject new_coin = (GameObject)Instantiate(this.PREFAB_SPECIAL_COINS[special_coin_prefab_index], new_coin_position, this.TRANS_COIN_SPAWN.rotation);
			new_coin.transform.localScale = new_coin.transform.localScale * SPECIAL_COIN_SCALE_MODIFIER.Value;
			
			this.add_special_coin_to_list(new_coin);	
			
			Coin coin_script = new_coin.GetComponent<Coin>();
			coin_script.CoinType = ((Coin.Type)special_coin_prefab_index);
			coin_script.sparkle();
			coin_script.set_down(false);
			
			// Add to list of return coins.
			coins.Add(new_coin);
		}
	}
	public void apply_gift_coin_effect()
	{
		State.sound_script.play_character_sfx("coin_gift");
		
		// Random pattern of 2 Silver Coins
		List<int> silver_coin_indicies = Utility.get_random_unique_numbers_from_range(MIN_NUM_SILVER_COINS_PER_GIFT_COIN_EFFECT, 0, (NUM_OF_COINS_PER_GIFT_COIN_EFFECT - 1));
		
		// 4 Special coins spawn and bounce in from off the screen.
		for(int i = 0; i < NUM_OF_COINS_PER_GIFT_COIN_EFFECT; i++)
		{
			// Check to see if the coin index exists in the silver coin indicies list
			bool is_silver_coin = false;
			
			foreach(int silver_coin_index in silver_coin_indicies)
			{
				if(silver_coin_index == i)
				{
					is_silver_coin = true;
				}
			}
			
			// Silver coins at the chosen spots, equal chance at all special coins elsewhere.
			Coin.Type coin_type = is_silver_coin ? Coin.Type.Silver : get_random_spawnable_special_coin_type();
			int special_coin_prefab_index = Coin.type_to_index(coin_type);
			
			// Spawn the new coin
			Vector3 new_coin_position = this.TRANS_GIANT_COIN_SPAWN.position;
			new_coin_position.x += this.m_gift_coin_effect_coin_offsets[i].x;
			new_coin_position.z += this.m_gift_coin_effect_coin_offsets[i].y;
			
			GameObject new_coin = (GameObject)Instantiate(this.PREFAB_SPECIAL_COINS[special_coin_prefab_index], new_coin_position, this.TRANS_COIN_SPAWN.rotation);
			new_coin.transform.localScale = new_coin.transform.localScale * SPECIAL_COIN_SCALE_MODIFIER.Value;
			
			this.add_special_coin_to_list(new_coin);
			
			Coin coin_script = new_coin.GetComponent<Coin>();
			coin_script.CoinType = coin_type;
			coin_script.sparkle();
			coin_script.set_down(false);
		}
	}
	public void spawn_giant_coin()
	{
		StartCoroutine(spawn_giant_coin_coroutine());
	}
	
	private IEnumerator spawn_giant_coin_coroutine()
	{
		State.sound_script.play_character_sfx("giant_coin_falling");

		// Each platform has different sfx and coin-delivery timing.
		if (Platforms.platform == Platform.iphone)
		{
			yield return new WaitForSeconds(1.6f);
		} 
		else 
		{
			yield return new WaitForSeconds(1);
		}

		// Spawn the giant coin.
		int giant_prefab_index = Coin.type_to_index(Coin.Type.Giant);
		GameObject giant_coin = (GameObject)Instantiate(this.PREFAB_SPECIAL_COINS[giant_prefab_index], this.TRANS_GIANT_COIN_SPAWN.position, this.TRANS_GIANT_COIN_SPAWN.rotation);
		
		Vector3 new_velocity = giant_coin.rigidbody.velocity;
		new_velocity.z = 1.1f;
		giant_coin.rigidbody.velocity = new_velocity;
		
		add_special_coin_to_list(giant_coin);
		
		// Save the coins.
		save_special_coins_in_game();
		
		// Additional force impulse
		yield return new WaitForSeconds(0.1f);
		
		if(giant_coin)
		{
			new_velocity = giant_coin.rigidbody.velocity;
			new_velocity.z = new_velocity.z + 0.2f;
			giant_coin.rigidbody.velocity = new_velocity;
			
			Vector3 new_ang_velocity = giant_coin.rigidbody.angularVelocity;
			new_ang_velocity.z = (UnityEngine.Random.Range(0, 2) == 0) ? 30f : -30f;
			giant_coin.rigidbody.angularVelocity = new_ang_velocity;
		}
	}

	public void do_earthquake()
	{
		StartCoroutine(do_earthquake_coroutine());
	}

	private IEnumerator do_earthquake_coroutine()
	{
		m_earthquake_in_progress = true;

		// iPhone 4th Generation needs a special velocity change.
		if (Platforms.platform == Platform.iphone && Utility.device_generation >= 4)
		{
			// From here on this overwrites the shared velocity for all later quakes on a
			// 4th-generation iPhone.
			EARTH_QUAKE_VELOCITY = FOURTH_GEN_EARTH_QUAKE_VELOCITY;
		}
		
		//move every single coin in the game up
		foreach(GameObject coin in this.m_gold_coins_in_game)
		{
            apply_earthquake_velocity (coin);
		}
		
		foreach (GameObject coin in m_gold_coins_using_box_in_game)
		{
			apply_earthquake_velocity (coin);	
		}

		foreach(GameObject coin in this.m_special_coins_in_game)
		{
			this.apply_earthquake_velocity(coin);
		}

		foreach(GameObject prize in State.collections_manager_script.a_obj_trinkets_in_play_area)
		{
			this.apply_earthquake_velocity(prize);
		}

		if (State.puzzle_manager_script.is_puzzle_piece_spawned())
		{
			List<GameObject> puzzle_pieces = State.puzzle_manager_script.get_all_spawned_puzzle_pieces();

			foreach (GameObject ppiece in puzzle_pieces)
			{
				// Destroyed pieces and heavy puzzle pieces are skipped by the quake.
				if (ppiece)
				{
					//  Grab script, check if piece is heavy
					PuzzleTrinket ptrinket_script = ppiece.GetComponent<PuzzleTrinket>();
					if (ptrinket_script && !ptrinket_script.m_is_heavy_piece)
					{
						//  If piece is NOT heavy, do earthquake
						this.apply_earthquake_velocity(ppiece);
					}

				}
			}
		}
		
		//zoom out with the camera slightly and shake it
		Handheld.Vibrate();
		TRANS_CAMERA.Rotate(1, 1, 0);
		yield return new WaitForSeconds(0.01f);
		TRANS_CAMERA.Rotate(-2, 0, 0);
		yield return new WaitForSeconds(0.01f);
		TRANS_CAMERA.Rotate(2, -2, 0);
		yield return new WaitForSeconds(0.01f);
		TRANS_CAMERA.Rotate(-2, 0, 0);
		yield return new WaitForSeconds(0.01f);
		// Restoring the saved angles undoes the four rotations exactly.
		TRANS_CAMERA.eulerAngles = STARTING_CAMERA_ANGLES;
		
		yield return new WaitForSeconds(1.0f);
		m_earthquake_in_progress = false;
		
		Vector3 spawn_loc = new Vector3(-1.0f,1.5f,1.4f);
		GameObject new_coin = null;
		Coin coin_script = null;
		int bonus_coins = 0;
		
		if (Platforms.platform == Platform.android)
		{
			//bonus coins
			bonus_coins = State.cars_collection_bonus_index;
			if(bonus_coins > 0)
			{
				// On Android any nonzero bonus gets one extra coin, so an index of 2 drops 3.
				bonus_coins++;
			}

			for (int i = 0; i < bonus_coins; i++)
			{
				yield return new WaitForSeconds(0.25f);
				spawn_loc.x = UnityEngine.Random.Range(-1.0f,1.0f);
				new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
	
				coin_script = new_coin.GetComponent<Coin>();
				coin_script.arrive_from_shower(false);
			}
		}
		else if (Platforms.platform == Platform.ipad)
		{
			for (int i = 0; i < 2; i++)
			{
				new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
				if(new_coin)
				{
					coin_script = new_coin.GetComponent<Coin>();
					if(coin_script)
					{
						coin_script.arrive_from_shower(false);
					}
					else
					{
						Debug.Log("No coin_script object.");
					}
				}
				else
				{
					Debug.Log("No new_coin object.");
				}
				// The second guaranteed coin lands on the right side at x = 1.0.
				spawn_loc.x = 1.0f;
			}
			
			//bonus coins
			bonus_coins = State.cars_collection_bonus_index;
			
			for (int i = 0; i < bonus_coins; i++)
			{
				yield return new WaitForSeconds(0.25f);
				spawn_loc.x = UnityEngine.Random.Range(-1.0f,1.0f);
				new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
				if(new_coin)
				{
					coin_script = new_coin.GetComponent<Coin>();
					if(coin_script)
					{
						coin_script.arrive_from_shower(false);
					}
					else 
					{
						Debug.Log("No coin_script object.");
					}
				}
				else 
				{
					Debug.Log("No new_coin object.");
				}
			}
		}
		else if (Platforms.platform == Platform.iphone)
		{
			new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
	
			coin_script = new_coin.GetComponent<Coin>();
			coin_script.arrive_from_shower(false);
			spawn_loc.x = 1.0f;
			
			new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
	
			coin_script = new_coin.GetComponent<Coin>();
			coin_script.arrive_from_shower(false);
	
			//bonus coins
			for (int i = 0; i < State.cars_collection_bonus_index; i++)
			{
				yield return new WaitForSeconds(0.25f);
				spawn_loc.x = UnityEngine.Random.Range(-1.0f,1.0f);
				new_coin = spawn_coin(spawn_loc, TRANS_COIN_SPAWN.rotation, true);
	
				coin_script = new_coin.GetComponent<Coin>();
				coin_script.arrive_from_shower(false);
			}
		}
		else
		{
			Debug.Log("Could not find platform.");
		}
		
	}
	
	// Add_shake_points - when update_pref_now is false, then you know we havent fully compelted the wiki popp + get some shake.
	public void add_shake_points(int amount, bool update_pref_now)
	{
		StartCoroutine(add_shake_points_coroutine(amount, update_pref_now));
	}
	
	private IEnumerator add_shake_points_coroutine(int amount, bool update_pref_now)
	{
		if (amount != 0)
		{
			// Keep track of the old level so we can alert them somehow :)
			int old_shake_points = m_current_shake_points;
			
			// Points stay within 0..960. For example, 900 + 200 becomes 960, and 100 - 325 becomes
			// 0.
			m_current_shake_points = Mathf.Clamp(m_current_shake_points + amount, 0, m_max_shake_points);
			
			update_shake_display();
			
			if(update_pref_now)
			{
				PlayerPrefs.SetInt("shake_points", m_current_shake_points);
			}
			else
			{
				// Only one delayed write is pending at a time. Later calls inside the 1.5 s window
				// still get saved because the write reads the current total when it fires.
				if(m_updating_shake_coins_pref)
				{
					yield break;
				}
				
				m_updating_shake_coins_pref = true;
				yield return new WaitForSeconds(1.5f);
				m_updating_shake_coins_pref = false;
				PlayerPrefs.SetInt("shake_points", m_current_shake_points);
			}
			
			// PlayHaven advertisement
			if (PlayHavenScript.playhaven_supported)
			{
				// The interstitial shows only when the meter crosses into full, not on every add
				// while it is already full.
				if(old_shake_points < m_max_shake_points && m_current_shake_points == m_max_shake_points)
				{
					State.ad_system_script.show_playhaven_interstitial(AppIDs.PlayHavenFullShakeMeter, false, true);
				}
			}
		}
	}
	
	// Count flat coins
	public int count_flat_coins()
	{
		int total_flat_coins = 0;
		foreach(GameObject coin in this.m_gold_coins_in_game)
		{
			
			if(coin)
			{
				if(coin.transform.position.y < 0.09f)
				{
					total_flat_coins++;
				}
			}
		}
		foreach(GameObject coin in this.m_gold_coins_using_box_in_game)
		{
			
			if(coin)
			{
				if(coin.transform.position.y < 0.09f)
				{
					total_flat_coins++;
				}
			}
		}
		foreach(GameObject coin in this.m_special_coins_in_game)
		{
			if(coin)
			{
				if(coin.transform.position.y < 0.09f)
				{
					total_flat_coins++;
				}
			}
		}
		
		return total_flat_coins;
	}

	public void do_shake()
	{
		StartCoroutine(do_shake_coroutine());
	}

	private IEnumerator do_shake_coroutine()
	{
		// A shake during an earthquake is dropped entirely, and no points are spent.
		if(m_earthquake_in_progress)
		{
			yield break;
		}
		do_shake(m_shake_level);
		// The cost is taken at the current level, so a level-3 shake spends 955 points. The clamp
		// in add_shake_points stops the total from going below zero.
		add_shake_points(-m_cost_to_shake[m_shake_level], true);
		// Make sure everything is shook before letting the player touch again
		yield return new WaitForSeconds(5.0f);
		State.shake_tutorial_script.show_shake_tutorial();
	}
	
	// Do Shake - Shake strength 1, 2, or 3
	public void do_shake(int shake_level)
	{
		StartCoroutine(do_shake_coroutine(shake_level));
	}
	
	private IEnumerator do_shake_coroutine(int shake_level)
	{
		// Check to make sure shake_level is valid
		if(shake_level < 1 || shake_level > 3)
		{
			Debug.LogError("shake_level: " + shake_level + ", Does not exsist.");
			
			shake_level = 1; // Default
		}
		
		// Sound
		if (shake_level == 3)
		{
			State.sound_script.play_sfx_custom_volume("many_coins_clanging", 1.0f);
			State.sound_script.play_sfx_custom_volume("giant_coin_landing", 0.5f);
			Handheld.Vibrate();
		}
		else if (shake_level == 2)
		{
			State.sound_script.play_sfx_custom_volume("many_coins_clanging", 0.9f);
			State.sound_script.play_sfx_custom_volume("giant_coin_landing", 0.2f);
		}
		else
		{
			State.sound_script.play_sfx_custom_volume("many_coins_clanging", 0.5f);
		}
		
		// Count flat coins for shake modification
		foreach(GameObject coin in this.m_gold_coins_in_game) 
		{

			if(coin)
			{
				if(coin.transform.position.y < 0.09)
				{
					m_flat_coins += 1;
				}
			}
		}
		foreach(GameObject coin in this.m_gold_coins_using_box_in_game) 
		{

			if(coin)
			{
				if(coin.transform.position.y < 0.09)
				{
					m_flat_coins += 1;
				}
			}
		}
		foreach(GameObject coin in this.m_special_coins_in_game) 
		{

			if(coin)
			{
				if(coin.transform.position.y < 0.09)
				{
					m_flat_coins += 1;
				}
			}
		}
		
		// Shake it up
		foreach(GameObject coin in this.m_gold_coins_in_game)
		{
			if(coin)
			{
				this.apply_shake(coin);
			}
		}
		
		foreach(GameObject coin in this.m_gold_coins_using_box_in_game)
		{
			if(coin)
			{
				this.apply_shake(coin);
			}
		}
		
		foreach(GameObject coin in this.m_special_coins_in_game)
		{
			if(coin)
			{
				this.apply_shake(coin);
			}
		}
		
		foreach(GameObject prize in State.collections_manager_script.a_obj_trinkets_in_play_area)
		{
			if(prize)
			{
				this.apply_shake(prize);
			}
		}
		
		if (State.puzzle_manager_script.is_puzzle_piece_spawned())
		{
			List<GameObject> puzzle_pieces = State.puzzle_manager_script.get_all_spawned_puzzle_pieces();
			foreach (GameObject ppiece in puzzle_pieces)
			{
				if (ppiece)
				{
					//  Grab script, check if piece is heavy
					PuzzleTrinket ptrinket_script = ppiece.GetComponent<PuzzleTrinket>();
					if (ptrinket_script && !ptrinket_script.m_is_heavy_piece)
					{
						//  If piece is NOT heavy, do shake
						this.apply_shake (ppiece);
					}
				}
			}
		}
		
		// The count must be reset after apply_shake has used it, or the next shake would add on
		// top of it.
		m_flat_coins = 0;
		
		// Move the camera, you get the idea.
		// Also shake the camera.
		for (int i = 0; i < 2; i++)
		{
		    // For example, level 3 gives small = 0.8 and large = 1.2 degrees. Each pass ends by
		    // snapping back to the starting angles, so rounding never drifts the camera.
		    float small_movement = 0.2f + (float)shake_level * 0.2f;
		    float large_movement = 0.3f + (float)shake_level * 0.3f;
		    
			TRANS_CAMERA.Rotate( small_movement, small_movement, 0);
			yield return new WaitForSeconds(0.01f);
			TRANS_CAMERA.Rotate(-large_movement, 0, 0);
			yield return new WaitForSeconds(0.01f);
			TRANS_CAMERA.Rotate(large_movement, -large_movement, 0);
			yield return new WaitForSeconds(0.01f);
			TRANS_CAMERA.Rotate(-large_movement, 0, 0);
			yield return new WaitForSeconds(0.01f);

			if (Utility.device_generation > 3)
			{
				TRANS_CAMERA.Rotate( small_movement,  small_movement, 0);
				yield return new WaitForSeconds(0.01f);
			}

			if(shake_level >= 2)
			{
				TRANS_CAMERA.Rotate(-small_movement, -small_movement, 0);
				yield return new WaitForSeconds(0.01f);
			}

			if(shake_level == 3)
			{
				TRANS_CAMERA.Rotate( small_movement,  small_movement, 0);
				yield return new WaitForSeconds(0.01f);
			}

			TRANS_CAMERA.eulerAngles = STARTING_CAMERA_ANGLES;
		}
		yield break;
	}

	public void apply_shake(GameObject obj_to_shake)
	{
		float screen_falloff = 1.5f;
		
		// Screen factor
		if(this.m_shake_level == 2)
		{
			screen_falloff = 2.5f;
		}
		else if(this.m_shake_level == 3)
		{
			screen_falloff = 4.2f;
		}
		
		if(Utility.device_generation == 1)
		{
			// The falloff scales the backward force. Level 1 is 1.5; generation 1 lowers it to
			// 1.2; generation 4 and up raises it to 1.5 + 0.3 + 0.1 = 1.9.
			screen_falloff -= (.2f * screen_falloff);
		}
		else if(Utility.device_generation == 2)
		{
			screen_falloff -= (.1f * screen_falloff);
		}
		else if(Utility.device_generation >= 4)
		{
			//this peace-meal solution shouldn't be adding more points, but it needs to slightly to make up for higher scaled sprites
			screen_falloff += (.2f * screen_falloff);
			screen_falloff += 0.1f;
		}
		
		
		// When fewer than m_max_non_flat coins are raised, the raised ones get extra push.
		// m_flat_coins is only filled while do_shake_coroutine runs.
		if((this.get_total_coins() - this.m_flat_coins) < m_max_non_flat)
		{
			if(!MathHelper.is_zero(obj_to_shake.transform.position.y))
			{
				screen_falloff *= this.m_flat_multiplier;
			}
		}
		
		bool isPuzz = obj_to_shake.CompareTag("Puzzle") ;
		bool isTrinket = obj_to_shake.CompareTag("Trinket");
		if (isTrinket || isPuzz)
		{
		
			//check for isNew. if true, return without shaking
			if(obj_to_shake.GetComponent<IsNew>())
			{
				return;
			}
		}
		
		// Objects above 0.4 are skipped except puzzle pieces.
		if(obj_to_shake.transform.position.y > 0.4 && !isPuzz)
		{
			return;
		}
		
		// Force bands by height: machine area first (z < -1.6), then the floor layer, then the
		// second layer, then higher. A lower layer gets more lift and less backward push.
		if (obj_to_shake.transform.position.z < -1.6f)
		{
			// machine
			obj_to_shake.rigidbody.AddForce(UnityEngine.Random.Range(-7f, 7f), 7f, -16f * screen_falloff);
		}
		else if(obj_to_shake.transform.position.y < 0.09)
		{
			// floor0
			obj_to_shake.rigidbody.AddForce(UnityEngine.Random.Range(-6f, 6f), 9f, -12f * screen_falloff);
		}
		else if(obj_to_shake.transform.position.y < 0.13)
		{
			// floor1
			obj_to_shake.rigidbody.AddForce(UnityEngine.Random.Range(-5f, 5f), 6f, -14f * screen_falloff);
		}
		else
		{
			// higher
			obj_to_shake.rigidbody.AddForce(UnityEngine.Random.Range(-5f, 5f), 3f, -16f * screen_falloff);
		}

		obj_to_shake.rigidbody.AddTorque(UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f), UnityEngine.Random.Range(-100f, 100f));
	}

	public bool has_enough_points_to_shake()
	{
		return m_shake_level >= 1;
	}

	public void enable_shake_system()
	{
		shake_is_disabled = false;
	}

	public void disable_shake_system()
	{
		shake_is_disabled = true;
	}
	
	// Pan with gravity
	public void Update()
	{
		if(shake_is_disabled)
		{
			return;
		}
		
		// Make sure we don't shake without enough points
		if(!has_enough_points_to_shake())
		{
			return;
		}
		
		// Only shake on the main screen :)
		if(State.menus_script.get_screen() != ScreenType.Main)
		{
			return;
		}
		
		// sqrMagnitude avoids a square root; 5.0 corresponds to an acceleration magnitude of about
		// 2.24 g.
		if (Input.acceleration.sqrMagnitude > 5.0f)
		{
			do_shake();
		}
	}

	public void set_new_shake_level()
	{
		// The thresholds are 325, 645 and 955. For example, 700 points gives level 2 and 960 gives
		// level 3. Level 0 means a shake is not allowed.
		if(m_current_shake_points < m_cost_to_shake[1])
		{
			m_shake_level = 0;
		}
		else if(m_current_shake_points < m_cost_to_shake[2])
		{
			m_shake_level = 1;
		}
		else if(m_current_shake_points < m_cost_to_shake[3])
		{
			m_shake_level = 2;
		}
		else
		{
			m_shake_level = 3;
		}
	}

	public void update_shake_display()
	{
		int temp_shake_level = m_shake_level;
		set_new_shake_level();
		
		// Textures and the sparkle are touched only when the level changes. This keeps the
		// material swaps out of every point update.
		if(temp_shake_level != m_shake_level)
		{
			set_shake_progress_color();
			
			if(m_shake_level >= 1)
			{
				if(EMITTER_SHAKE_SPARKLE)
				{
					EMITTER_SHAKE_SPARKLE.emit = true;
				}
			}
			else
			{
				if(EMITTER_SHAKE_SPARKLE)
				{
					EMITTER_SHAKE_SPARKLE.emit = false;
				}
			}
		}
		
		// Updating indicator scale
		Vector3 new_scale = this.TRANS_SHAKE_POINTS_PROGRESS.localScale;
		// The bar width is proportional to the points. For example, 480 of 960 points gives 4.5 *
		// 480 / 960 = 2.25.
		new_scale.x = (m_shake_bar_scale * (float)m_current_shake_points) / (float)m_max_shake_points;
		this.TRANS_SHAKE_POINTS_PROGRESS.localScale = new_scale;
	}
	
	public void set_shake_progress_color()
	{
		// Both texture arrays must have at least 4 entries, indexed by shake level 0..3.
		this.TRANS_SHAKE_POINTS_PROGRESS.renderer.material.mainTexture = TEXTURE_SHAKE_BAR_LVL[m_shake_level];
		this.RENDERER_SHAKE_BOTTOM.material.mainTexture = TEXTURE_SHAKE_BOTTOM_LVL[m_shake_level];
	}
	
	/* Coin Shower */
	
	public void coin_shower()
	{
		StartCoroutine(coin_shower_coroutine());
	}
	
	private IEnumerator coin_shower_coroutine()
	{
		Vector3 offset_location = this.TRANS_COIN_SPAWN.position;
		// To make it seem like the shower is coming from the top.
		GameObject new_coin = null;
		Coin coin_script = null;
		
		// X
		if(Platforms.platform == Platform.android)
		{
			offset_location.x += 0.31f;
		}
		else if(Platforms.platform == Platform.ipad)
		{
			offset_location.x += 0.45f;
		}
		else if(Platforms.platform == Platform.iphone)
		{
			offset_location.x += 0.36f;
		}
		else
		{
			Debug.Log("Could not find platform.");
		}
		
		// Y
		offset_location.y += 1.4f;
		
		// Z
		offset_location.z += 2.6f;

		// The outer loop is the row and the inner loop the column. With 3 columns and the middle
		// of row 1 skipped, a phone shower drops 3 * 3 - 1 = 8 coins; iPad drops 4 * 3 - 1 = 11.
		for (int j = 0; j < COINS_PER_SHOWER_ROW; j++)
		{
			for (int i = 0; i < COIN_ROWS_PER_SHOWER; i++)
			{
				// Leave the middle spot of the second row empty.
				if (j == 1 && i == 1)
				{
					continue;
				}

				Vector3 new_position = offset_location;
				new_position.x += i * 0.46f;
				
				if (j == 1)
				{
					if(i == 0)
					{
						// The two outer coins of the skipped row are pulled 0.25 inward to close
						// the gap.
						new_position.x += 0.25f;
					}
					else if(i == 2)
					{
						new_position.x -= 0.25f;
					}
				}
				
				new_position.z += j * 0.25f;
				new_coin = spawn_coin(new_position, this.TRANS_COIN_SPAWN.rotation, true);
				new_coin.rigidbody.velocity = new_coin.rigidbody.velocity + new Vector3(0.0f, 0.0f, 0.1f);
				
				coin_script = new_coin.GetComponent<Coin>();
				coin_script.arrive_from_shower(false);
				yield return new WaitForSeconds(0.1f);
			}
		}

		// Bonus Rewards (Slot trinkets and such)
		for(int i = 0; i < (State.BONUS_COIN_SHOWER_AMOUNT[State.coin_shower_bonus_index] - State.BONUS_COIN_SHOWER_AMOUNT[0]); i++)
		{
			yield return new WaitForSeconds(0.2f);
			Vector3 new_position = offset_location + new Vector3(UnityEngine.Random.Range(0.0f, 0.92f), 0.0f, UnityEngine.Random.Range(0.0f, 0.5f));
			new_coin = spawn_coin(new_position, this.TRANS_COIN_SPAWN.rotation, true);
				
			coin_script = new_coin.GetComponent<Coin>();
			coin_script.arrive_from_shower(true);
		}
	}

	/* Coin creation, destruction, maintenance, focus, smash effect*/
	
	// spawn_coin
	public GameObject spawn_coin(Vector3 location, Quaternion rotation_to_use, bool sparkling_box_coin)
	{
		GameObject prefab_to_use;
		GameObject coin_to_return = null;
		
		int random_number;
		
		if(Platforms.platform == Platform.android)
		{
			// The upper bound is exclusive, so on generation 3 the value is -1..2 and one coin in
			// four gets the box prefab.
			random_number = UnityEngine.Random.Range(-1, Utility.device_generation);
			
			if(sparkling_box_coin == true)
			{
				prefab_to_use = PREFAB_SPARKLING_GOLD_COIN_W_BOX;
				// Sparkling coins are always boxed, so they are forced into the boxed list.
				random_number = -1;
			} 
			else if(random_number == -1)
			{
				prefab_to_use = PREFAB_GOLD_COIN_W_BOX;
			}
			else 
			{
				prefab_to_use = PREFAB_GOLD_COIN;
			}
			
			coin_to_return = (GameObject)Instantiate(prefab_to_use, location, rotation_to_use);
			// The list a coin goes into must match its collider. remove_coin picks the list by
			// checking for a BoxCollider.
			add_gold_coin_to_list(coin_to_return, (random_number == -1));
		}
		else if(Platforms.platform == Platform.ipad)
		{
			// The value is -2..2, so on iPad one coin in five uses the box prefab.
			random_number = UnityEngine.Random.Range(-2, 3);
			
			if(random_number == -2)
			{
				prefab_to_use = PREFAB_GOLD_COIN_W_BOX;
			}
			else 
			{
				prefab_to_use = PREFAB_GOLD_COIN;
			}
			
			coin_to_return = (GameObject)Instantiate(prefab_to_use, location, rotation_to_use);
			add_gold_coin_to_list(coin_to_return, (random_number == -2));
		}
		else if(Platforms.platform == Platform.iphone)
		{
			random_number = UnityEngine.Random.Range(-1, Utility.device_generation);
			
			if(sparkling_box_coin == true)
			{
				prefab_to_use = PREFAB_SPARKLING_GOLD_COIN_W_BOX;
				random_number = -1;
			} 
			else if(random_number == -1)
			{
				prefab_to_use = PREFAB_GOLD_COIN_W_BOX;
			}
			else 
			{
				prefab_to_use = PREFAB_GOLD_COIN;
			}
			
			coin_to_return = (GameObject)Instantiate(prefab_to_use, location, rotation_to_use);
			add_gold_coin_to_list(coin_to_return, (random_number == -1));
		}
		else
		{
			Debug.Log("Could not find platform.");
		}
		
		return coin_to_return;
	}
	
	// Earthquake Code :)
	
	// This will put coins down, in case they're bouncing in the air at the time that the earthquake is over.
	public void apply_earthquake_velocity(GameObject target)
	{
		StartCoroutine(apply_earthquake_velocity_coroutine(target));
	}

	private IEnumerator apply_earthquake_velocity_coroutine(GameObject target)
	{
		// Target could have been collected by now; but who cares?  They would have pushed water, right?
		if(!target)
		{
			yield break;
		}
		
		// Coins nearer the drop area start first. For example, a coin at z = -1.0 waits (0.3 +
		// 1.0) * 0.15 = 0.195 s, which makes a wave roll forward.
		float distance_from_coin_drop_area = MAX_Z_FOR_QUAKE - target.transform.position.z;
		
		// Coins at or in front of z = -2.1 near the edge are left alone, so the quake does not
		// push them off.
		if(target.transform.position.z - MIN_Z_FOR_QUAKE > 0.0f)
		{
			yield return new WaitForSeconds(distance_from_coin_drop_area * 0.15f);
			
			if(!target)
			{
				yield break;
			}
			
			// The position is checked again after the wait because the coin may have moved past
			// the edge in the meantime.
			if(target.transform.position.z - MIN_Z_FOR_QUAKE > 0.0f)
			{
				if(Platforms.platform == Platform.android)
				{
					target.rigidbody.velocity += this.EARTH_QUAKE_VELOCITY;
				}
				else if(Platforms.platform == Platform.ipad)
				{
					if(target.transform.position.y < 0.12f)
					{
						target.rigidbody.velocity += this.EARTH_QUAKE_VELOCITY_FLOOR;
					}
					else
					{
						// On the upper layers the velocity is replaced rather than added, so every
						// raised coin leaves with the same speed.
						target.rigidbody.velocity = this.EARTH_QUAKE_VELOCITY_TOP_LAYERS;
					}
				}
				else if(Platforms.platform == Platform.iphone)
				{
					target.rigidbody.velocity += this.EARTH_QUAKE_VELOCITY;
				}
				else
				{
					Debug.Log("Could not find platform.");
				}
			}
		}
	}
	
	// Manage coins
	// Add a coin to the list
	public void add_gold_coin_to_list(GameObject coin, bool using_box_collider)
	{
		if(using_box_collider)
		{
			m_gold_coins_using_box_in_game.Add(coin);
		}
		else
		{
			m_gold_coins_in_game.Add(coin);
		}
	}

	// Add a special coin to the list
	public void add_special_coin_to_list(GameObject coin)
	{
		m_special_coins_in_game.Add(coin);
	}

	// Will remove a coin from the list and destroy the game object
	public void remove_coin(GameObject coin)
	{
		Coin coin_script = coin.GetComponent<Coin>();
		
		if(coin_script.IsCategoryBasicCoin)
		{
			// remove from the koin listen
			if(coin.GetComponent<BoxCollider>())
			{
				for(int i = 0; i < m_gold_coins_using_box_in_game.Count; i++)
				{
					if(m_gold_coins_using_box_in_game[i] == coin)
					{
						m_gold_coins_using_box_in_game.RemoveAt(i);
						Destroy(coin);
						return;
					}
				}
			}
			else
			{
				for(int i = 0; i < m_gold_coins_in_game.Count; i++)
				{
					if(m_gold_coins_in_game[i] == coin)
					{
						m_gold_coins_in_game.RemoveAt(i);
						Destroy(coin);
						return;
					}
				}
			}
		}
		else
		{
			for(int i = 0; i < m_special_coins_in_game.Count; i++)
			{
				if(m_special_coins_in_game[i] == coin)
				{
					m_special_coins_in_game.RemoveAt(i);
					Destroy(coin);
					
					if(Platforms.platform == Platform.android)
					{
						// On Android and iPhone the bonus type is redetermined when the last
						// special leaves; on iPad it happens already below two.
						if(m_special_coins_in_game.Count == 0)
						{
							State.pan_player_script.Determine_Bonus_Type();
						}
					}
					else if(Platforms.platform == Platform.ipad)
					{
						if(m_special_coins_in_game.Count < 2)
						{
							State.pan_player_script.Determine_Bonus_Type(); //end accent graphic when we dip down to 1, decrementing locally
						}
					}
					else if(Platforms.platform == Platform.iphone)
					{
						if(m_special_coins_in_game.Count == 0)
						{
							State.pan_player_script.Determine_Bonus_Type();
						}
					}
					else
					{
						Debug.Log("Could not find platform.");
					}
					return;
				}
			}
		}
	
		// if none are found
		Destroy(coin);
		// Destroy takes effect at the end of the frame, so the name is still readable here.
		Debug.Log("Warning: Could not find " + coin.name + " in m_coins_in_game");
	}
	
	// setup_gold_coin_friction will see how many coins they have in room and calculate the friction they should have.
	// This prevents infinite stacking.
	public void setup_gold_coin_friction()
	{
		int total_money_coins = get_total_coins();
		// Levels go by total coins. Fewer than 60 coins gives index 0 (coin friction 0.35 on
		// iPad); 85 or more gives the lowest friction, 0.05. More coins means slipperier coins, so
		// piles cannot stack forever.
		for(int i = 0; i < m_friction_levels.Length; i++)
		{
			// if they have less money in room then the friction level
			// that friction level is what they should have
			if(total_money_coins < m_friction_levels[i])
			{
				// they are already on floor
				if(i == m_friction_level)
				{
					break;
				}
				
				// applying floor genearl friction
				COLLIDER_FLOOR.material.dynamicFriction = m_floor_friction_values[i];
								
				// update coins with new friction
				foreach(GameObject coin in this.m_gold_coins_using_box_in_game)
				{
					// a coin in the list may already be destroyed
					if(!coin)
					{
						continue;
					}
					Coin coin_script = coin.GetComponent<Coin>();
					coin_script.set_coin_dynamic_friction(m_friction_values[i]);
				}
				foreach(GameObject coin in this.m_gold_coins_in_game)
				{
					// a coin in the list may already be destroyed
					if(!coin)
					{
						continue;
					}
					Coin coin_script = coin.GetComponent<Coin>();
					coin_script.set_coin_dynamic_friction(m_friction_values[i]);
				}

				m_friction_level = i;
				break; /// you already applied friction and it worked so leave now.
			}
		}
	}

	// Special Effects
	// Other functions make use of this.
	// Will attempt to keep nearly flat coins off of stack to hopefully speed up physics calculations.
	public GameObject find_coin_not_on_edge(int original_index, bool pentagon_list)
	{
		int new_index = original_index;
		int limit = 0;

		if(pentagon_list)
		{
			// The search wraps around the list and gives up after 20 steps or on reaching the
			// start index. It returns null if every coin it sees lies beyond |x| 0.75.
			while(limit < 20)
			{
				limit++;
				new_index += 1;
				if(new_index >= m_gold_coins_in_game.Count)
				{
					new_index = 0;
				}
				
				if(new_index == original_index)
				{
					break;
				}
				
				GameObject test_coin = m_gold_coins_in_game[new_index];
				
				if(Mathf.Abs(test_coin.transform.position.x) > 0.75f)
				{
					continue; // continue through the while loop
				}

				return m_gold_coins_in_game[new_index];
			}
		}

		// Well, at this point we're stuck with nearly-flat
		limit = 0;
		if(m_gold_coins_using_box_in_game.Count > 0)
		{
			new_index = original_index;
	
			while(limit < 20)
			{
				limit++;
				new_index += 1;
				if(new_index >= m_gold_coins_using_box_in_game.Count)
				{
					new_index = 0;
				}
				
				if(m_gold_coins_using_box_in_game.Count == 0)
				{
					break;
				}
				
				if(new_index == original_index)
				{
					break;
				}
				
				GameObject test_coin = m_gold_coins_using_box_in_game[new_index];
				
				if(Mathf.Abs(test_coin.transform.position.x) > 0.75f)
				{
					continue; // continue through the while loop
				}
				
				return m_gold_coins_using_box_in_game[new_index];
			}
		}
		
		return null;
	}

	// Low-Level function
	public GameObject get_random_coin_to_convert()
	{
		GameObject coin_to_convert = null;
		int random_index = 0;

		if(m_gold_coins_in_game.Count > 0)
		{
			random_index = UnityEngine.Random.Range(0, m_gold_coins_in_game.Count);
			
			coin_to_convert = m_gold_coins_in_game[random_index];
			
			if(!coin_to_convert)
			{
				return null;
			}
			
			// Find a coin that's not on the edge
			if(Mathf.Abs(coin_to_convert.transform.position.x) > 0.75f)
			{
				coin_to_convert = find_coin_not_on_edge(random_index, true);
			}
		}
		else if(m_gold_coins_using_box_in_game.Count > 0)
		{
			random_index = UnityEngine.Random.Range(0, m_gold_coins_using_box_in_game.Count);
			coin_to_convert = m_gold_coins_using_box_in_game[random_index];
			
			if(!coin_to_convert)
			{
				return null;
			}
			
			if(Mathf.Abs(coin_to_convert.transform.position.x) > 0.75f)
			{
				coin_to_convert = find_coin_not_on_edge(random_index, false);
			}			
		}
		
		return coin_to_convert;
	}

	// Convert a random coin to a random special
	public void convert_random_coin_to_random_special()
	{
		GameObject coin_to_convert = get_random_coin_to_convert();
		
		if(!coin_to_convert)
		{
			return;
		}
		
		// Random Coin Type
		Coin.Type chosen_special_coin_type = get_random_spawnable_special_coin_type();
		
		// make the cal. - default is play sound
		convert_coin_to_special(coin_to_convert, chosen_special_coin_type, true);
	}
	
	// Convert a random coin to a specific special
	public void convert_random_coin_to_specific_special(Coin.Type coin_type, bool play_SFX = true)
	{
		GameObject coin_to_convert = get_random_coin_to_convert();

		if(!coin_to_convert)
		{
			return;
		}

		convert_coin_to_special(coin_to_convert, coin_type, play_SFX);
	}

	public void silver_coin_collection_bonus(Coin coin)
	{
		int random_value = UnityEngine.Random.Range(0, 100);
		if (random_value < State.Get_Chance_To_Change_To_Silver())
		{
			this.convert_coin_to_special(coin.gameObject, Coin.Type.Silver, true);
		}
	}
	
	// This is the low-level function that does a lot of stuff
	public void convert_coin_to_special(GameObject coin_to_convert, Coin.Type coin_type, bool play_SFX)
	{
		// The cast value is used directly as the prefab index here, unlike the other spawn paths,
		// which go through Coin.type_to_index.
		int new_coin_prefab_index = (int)coin_type;
		
		// create the new pentagon prefab
		GameObject new_coin = (GameObject)Instantiate(this.PREFAB_SPECIAL_COINS[new_coin_prefab_index], coin_to_convert.transform.position, coin_to_convert.transform.rotation);

		// remove the coin from the pennie list
		this.remove_coin(coin_to_convert);
		// add it to the pentagon list
		this.add_special_coin_to_list(new_coin);
		
		// Coin Specific Properites
		Coin coin_script = new_coin.GetComponent<Coin>();
		coin_script.CoinType = coin_type;

		// Add a glowing sparkle effect
		coin_script.sparkle();
		
		// Feedback
		if(play_SFX)
		{
			State.sound_script.play_character_sfx("create_special_coin"); // sfx		
		}
		
		// incremental sizes
		for(int i = 0; i < 3; i ++)
		{
			if(new_coin)
			{
				Vector3 new_scale = new_coin.transform.localScale;
				new_scale.x *= INCREMENTAL_SPECIAL_SCALE;
				new_scale.y *= INCREMENTAL_SPECIAL_SCALE;
				new_coin.transform.localScale = new_scale;
			}
		}
		
		// Save the special coins.
		save_special_coins_in_game();
	}
	
	// Return just a random gold_coin 
	public GameObject get_random_gold_coin_index()
	{
		// The list must not be empty, or the index is out of range.
		int index = UnityEngine.Random.Range(0, m_gold_coins_in_game.Count);
		
		GameObject gold_coin = this.m_gold_coins_in_game[index];
		
		// Give 'em back!
		return gold_coin;
	}
	
	// Note this function is used for setting up the first time a player plays.
	// Add a handful of special coins and trinkets.
	public static void setup_first_time_playing()
	{
		// Setup trinket prefs
		PlayerPrefs.SetInt("trinks_saved", 1);
		
		PlayerPrefs.SetInt("s_trink_set" + 0, 0);
		PlayerPrefs.SetInt("s_trink_member" + 0, 1);
		PlayerPrefs.SetFloat("s_trink_pos_x" + 0, 0.1865917f);
		PlayerPrefs.SetFloat("s_trink_pos_y" + 0, 0.2784545f);
		PlayerPrefs.SetFloat("s_trink_pos_z" + 0, -1.350929f);
		PlayerPrefs.SetFloat("s_trink_angle_x" + 0, 270f);
		PlayerPrefs.SetFloat("s_trink_angle_y" + 0, 52.85173f);
		PlayerPrefs.SetFloat("s_trink_angle_z" + 0, 0f);
		
		// Setup special coin prefs
		PlayerPrefs.SetInt("sp_coins_saved", 3);
		
		PlayerPrefs.SetInt("s_sp_coin_type" + 0, Coin.type_to_index(Coin.Type.Silver));
		PlayerPrefs.SetFloat("s_sp_coin_x" + 0, -0.1732925f);
		PlayerPrefs.SetFloat("s_sp_coin_y" + 0, 0.1675164f);
		PlayerPrefs.SetFloat("s_sp_coin_z" + 0, -1.738722f);
		PlayerPrefs.SetFloat("s_sp_coin_ax" + 0, 90f);
		
		PlayerPrefs.SetInt("s_sp_coin_type" + 1, Coin.type_to_index(Coin.Type.Red));
		PlayerPrefs.SetFloat("s_sp_coin_x" + 1, -0.3827879f);
		PlayerPrefs.SetFloat("s_sp_coin_y" + 1, 0.1675164f);
		PlayerPrefs.SetFloat("s_sp_coin_z" + 1, -1.062207f);
		PlayerPrefs.SetFloat("s_sp_coin_ax" + 1, 90f);
		
		PlayerPrefs.SetInt("s_sp_coin_type" + 2, Coin.type_to_index(Coin.Type.Blue));
		PlayerPrefs.SetFloat("s_sp_coin_x" + 2, 0.4126971f);
		PlayerPrefs.SetFloat("s_sp_coin_y" + 2, 0.1675164f);
		PlayerPrefs.SetFloat("s_sp_coin_z" + 2, -0.4546311f);
		PlayerPrefs.SetFloat("s_sp_coin_ax" + 2, 90f);
	}
	
	/* Spawning */
	public void spawn_coins_android()
	{
		//Offsets
		/* Android Dimensions: Same as iPhone4
			#00 01 02 03 04 05  #06 07 08 09 10 11
			#12 13 14 15 16 17  #18 19 20 21 22 23
			#24 25 26 27 28 29  #30 31 32 33 34 35
									36 37 38 39 40
										41 42 43 44
			*/
		// Droppin like flies, round 1
		for (int i = 0; i < 45; i++)
		{
			Vector3 spawn_location = this.TRANS_COIN_SPAWN.position;
			float coin_offset = 0.33f;

			if (i < 36)
			{
				// Columns come from i % 6 and rows from i / 6. For example, i = 14 gives column 2
				// and row 2, offset by 0.66 on both x and z.
				spawn_location.x = spawn_location.x + ((i % 6) * coin_offset);
				spawn_location.z = spawn_location.z +  (i / 6) * coin_offset;
			}
			else if (i < 41)
			{
				int temp = i - 36;

				// The last two rows are shifted by half a coin and one coin, which narrows them
				// into the shape drawn above.
				spawn_location.x = spawn_location.x + ((temp % 6) * coin_offset) + .5f * coin_offset;
				spawn_location.z = spawn_location.z +  (6 * coin_offset) - coin_offset * 0.2f + .04f;
			}
			else if (i < 45)
			{
				int temp = i - 41;
				spawn_location.x = spawn_location.x + ((temp % 5) * coin_offset) + (1 * coin_offset);
				spawn_location.z = spawn_location.z +  (7 * coin_offset) - coin_offset * 0.2f;
			}

			Vector3 eulers = this.TRANS_COIN_SPAWN.rotation.eulerAngles;
			eulers.z = UnityEngine.Random.Range(0, 360);
			GameObject new_coin = (GameObject)Instantiate(PREFAB_GOLD_COIN, spawn_location, Quaternion.Euler(eulers));

			add_gold_coin_to_list(new_coin, false);
			
			Coin coin_script = new_coin.GetComponent<Coin>();
			coin_script.set_down(true);
		}
	}

	public void spawn_coins_ipad()
	{
		/* iPad:
		00 01 02 03 04 05 06
		07 08 09 10 11 12 13
		14 15 16 17 18 19 20
		21 22 23 24 25 26 27
		28 29 30 31 32 33 34
		35 36 37 38 39 40 41
		42 43 44 45 46 47
		48 49 50 51 52		
		 * */
		// Droppin like flies, round 1
		for (int i = 0; i < 53; i++)
		{
			Vector3 spawn_location = this.TRANS_COIN_SPAWN.position;
			float coin_offset = .31f;

			if (i < 42)
			{
				// The iPad grid is 7 wide with a 0.31 spacing, so i = 20 gives column 6 and row 2.
				spawn_location.x = spawn_location.x + ((i % 7) * coin_offset);
				spawn_location.z = spawn_location.z +  (i / 7) * coin_offset;
			}
			else if (i < 48)
			{
				int temp = i - 42;

				spawn_location.x = spawn_location.x + ((temp % 7) * coin_offset) + .5f * coin_offset;
				spawn_location.z = spawn_location.z +  (6 * coin_offset);
			}
			else if (i < 53)
			{
				int temp = i - 48;
				spawn_location.x = spawn_location.x + ((temp % 7) * coin_offset) + (1 * coin_offset);
				spawn_location.z = spawn_location.z +  (7 * coin_offset);
			}

			Vector3 eulers = this.TRANS_COIN_SPAWN.rotation.eulerAngles;
			eulers.z = UnityEngine.Random.Range(0, 360);
			GameObject new_coin = (GameObject)Instantiate(PREFAB_GOLD_COIN, spawn_location, Quaternion.Euler(eulers));

			add_gold_coin_to_list(new_coin, false);

			Coin coin_script = new_coin.GetComponent<Coin>();
			coin_script.set_down(true);
		}
	}

	public void spawn_coins_iphone()
	{
		//Offsets
		/* iPhone 4:
			00 01 02 03 04 05
			06 07 08 09 10 11
			12 13 14 15 16 17
			18 19 20 21 22 23
			24 25 26 27 28 29
			30 31 32 33 34 35
				36 37 38 39 40
					41 42 43 44
		*/

		// Droppin like flies, round 1
		int amount = 45;
		for (int i = 0; i < amount; i++)
		{
			Vector3 spawn_location = this.TRANS_COIN_SPAWN.position;
			float coin_offset = 0.33f;

			if (i < 36)
			{
				spawn_location.x = spawn_location.x + ((i % 6) * coin_offset);
				spawn_location.z = spawn_location.z +  (i / 6) * coin_offset;
			}
			else if (i < 41)
			{
				int temp = i - 36;

				spawn_location.x = spawn_location.x + ((temp % 6) * coin_offset) + .5f * coin_offset;
				spawn_location.z = spawn_location.z +  (6 * coin_offset) -  coin_offset * 0.2f + .04f;
			}
			else if (i < amount)
			{
				int temp = i - 41;
				spawn_location.x = spawn_location.x + ((temp % 5) * coin_offset) + (1 * coin_offset);
				spawn_location.z = spawn_location.z +  (7 * coin_offset) - coin_offset * 0.2f;
			}
			
			Vector3 eulers = this.TRANS_COIN_SPAWN.rotation.eulerAngles;
			eulers.z = UnityEngine.Random.Range(0, 360);
			GameObject new_coin = (GameObject)Instantiate(PREFAB_GOLD_COIN, spawn_location, Quaternion.Euler(eulers));

			add_gold_coin_to_list(new_coin, false);
			
			Coin coin_script = new_coin.GetComponent<Coin>();
			// On iPhone the freshly spawned coins get extra drag for a moment so the full grid
			// settles before it can slide.
			coin_script.temporarily_increase_drag(1.0f);
			
			coin_script.set_down(true);
		}
	}

	// spawn_coins (basic - android and iphone)
	public void spawn_coins()
	{
		if (Platforms.platform == Platform.android)
		{
	        spawn_coins_android();
		} 
		else if (Platforms.platform == Platform.ipad)
		{
			spawn_coins_ipad();
		} 
		else if (Platforms.platform == Platform.iphone)
		{
			spawn_coins_iphone();
		} 
		else
		{
			Debug.Log("Could not find platform.");
		}
	}
	
	private void on_application_pause(bool session_ending)
	{
		save();
	}
	
	private void on_application_quit()
	{
		save();
	}

	private void save()
	{
        if (Platforms.platform == Platform.android)
        {
            // Older devices save only the special coins, and their gold layout is respawned fresh
            // at the next start.
            if (Utility.device_generation > 1) save_all_coins();
            else save_special_coins_in_game();   // Android
        }
        else if (Platforms.platform == Platform.ipad)
        {
            save_all_coins(); // fast enough for iPad we can save everything.
        }
        else if (Platforms.platform == Platform.iphone)
        {
            if (Utility.device_generation > 2) save_all_coins();
            else save_special_coins_in_game(); // iPhone
        }
        else
        {
            Debug.LogError("Could not find platform.");
        }
    }

	public void save_special_coins_in_game()
	{
		// Saving before a load would write the count from an empty list and wipe the stored
		// layout.
		if(!this.m_loaded_special_coins)
		{
			DebugManager.LogError("Spawner: attempting to save special coins before load");
			return;
		}
		
		int number_saved = 0;
		
		for(int i = 0; i < this.m_special_coins_in_game.Count; i++)
		{
			GameObject coin = this.m_special_coins_in_game[i];
			
			if(!coin)
			{
				continue;
			}
			
			// Destroyed entries are skipped, so the saved indices stay contiguous from 0 up to the
			// count.
			int save_index = number_saved;
			number_saved++;
			
			Coin coin_script = coin.GetComponent<Coin>();
			Transform transform = coin.transform;

			// Null elements are skipped, so the saved entries stay contiguous.

			// Save the coin type (index & Type are offset btw)
			PlayerPrefs.SetInt("s_sp_coin_type" + save_index, Coin.type_to_index(coin_script.CoinType));

			// Now save their location (x,z)
			PlayerPrefs.SetFloat("s_sp_coin_x" + save_index, transform.position.x);
			// This path stores only x and z. load_special_coins_in_game rebuilds y as 0.17 and
			// takes its rotation from the spawn point.
			PlayerPrefs.SetFloat("s_sp_coin_z" + save_index, transform.position.z);
		}
		
		PlayerPrefs.SetInt("sp_coins_saved", number_saved);
	}
	
	/* Coin Saving and Loading */
	public void load_all_coins()
	{
		int saved_m_gold_coins = PlayerPrefs.GetInt("s_nb_coins_saved", 0);
		for(int i = 0; i < saved_m_gold_coins; i++)
		{
			Vector3 new_position = new Vector3(PlayerPrefs.GetFloat("s_nbCoinx" + i, 0.0f), PlayerPrefs.GetFloat("s_nbCoiny" + i, 0.0f), PlayerPrefs.GetFloat("s_nbCoinz" + i, 0.0f));
			Quaternion new_angles = Quaternion.Euler(PlayerPrefs.GetFloat("s_nbCoinax" + i, 0.0f), PlayerPrefs.GetFloat("s_nbCoinay" + i, 0.0f), PlayerPrefs.GetFloat("s_nbCoinaz" + i, 0.0f));
			
			GameObject new_coin = (GameObject)Instantiate(PREFAB_GOLD_COIN, new_position, new_angles);
			
			Coin coin_script = new_coin.GetComponent<Coin>();
			coin_script.set_down(true);
			add_gold_coin_to_list(new_coin, false);
			
			this.destroy_if_out_of_bounds(new_coin.transform);
		}
		
		
		// Load Coin W/ Box
		int saved_m_gold_coins_w_box = PlayerPrefs.GetInt("s_b_coins_saved", 0);
		for(int i = 0; i < saved_m_gold_coins_w_box; i++)
		{
			Vector3 new_position = new Vector3(PlayerPrefs.GetFloat("s_bCoinx" + i, 0.0f), PlayerPrefs.GetFloat("s_bCoiny" + i, 0.0f), PlayerPrefs.GetFloat("s_bCoinz" + i, 0.0f));
			Quaternion new_angles = Quaternion.Euler(PlayerPrefs.GetFloat("s_bCoinax" + i, 0.0f), PlayerPrefs.GetFloat("s_bCoinay" + i, 0.0f), PlayerPrefs.GetFloat("s_bCoinaz" + i, 0.0f));
			
			GameObject new_coin = (GameObject)Instantiate(PREFAB_GOLD_COIN_W_BOX, new_position, new_angles);
			
			Coin coin_script = new_coin.GetComponent<Coin>();
			coin_script.set_down(true);
			add_gold_coin_to_list(new_coin, true);
			
			this.destroy_if_out_of_bounds(new_coin.transform);
		}
		
		// The flag is set before the special-coin loop because destroy_if_out_of_bounds may remove
		// coins as they load.
		m_loaded_special_coins = true;
		
		// Load Special Coins
		int saved_m_sp_coins = PlayerPrefs.GetInt("sp_coins_saved", 0);
		
		for(int i = 0; i < saved_m_sp_coins; i++)
		{
			// Special Coin Type
			int special_coin_prefab_index = PlayerPrefs.GetInt("s_sp_coin_type" + i, 1); // just to be safe; default is silver.
			
			special_coin_prefab_index = patch_coin_type_per_platform(special_coin_prefab_index);
			
			Coin.Type special_coin_type = Coin.index_to_type(special_coin_prefab_index);
			
			Vector3 new_position = new Vector3(PlayerPrefs.GetFloat("s_sp_coin_x" + i, 0.0f), PlayerPrefs.GetFloat("s_sp_coin_y" + i, 0.0f), PlayerPrefs.GetFloat("s_sp_coin_z" + i, 0.0f));
			Quaternion new_angles = Quaternion.Euler(PlayerPrefs.GetFloat("s_sp_coin_ax" + i, 0.0f), PlayerPrefs.GetFloat("s_sp_coin_ay" + i, 0.0f), PlayerPrefs.GetFloat("s_sp_coin_az" + i, 0.0f));
			
			// Spawm coin
			GameObject new_coin = (GameObject)Instantiate(this.PREFAB_SPECIAL_COINS[special_coin_prefab_index], new_position, new_angles);
			// Giant coins keep their prefab scale; all others get the platform scale factor.
			if(special_coin_type != Coin.Type.Giant)
			{
				Vector3 new_scale = new_coin.transform.localScale;
				new_scale.x *= SPECIAL_COIN_SCALE_MODIFIER.Value;
				new_scale.y *= SPECIAL_COIN_SCALE_MODIFIER.Value;
				new_coin.transform.localScale = new_scale;
			}
			
			// Add to internal list
			this.add_special_coin_to_list(new_coin);
			
			// Special Properties for Special Coin
			if(special_coin_type == Coin.Type.Giant)
			{
				Coin coin_script = new_coin.GetComponent<Coin>();
				coin_script.set_down(true);
			}
			
			// Automation Check
			this.destroy_if_out_of_bounds(new_coin.transform);
		}

		// save_all_coins refuses to run until this point, so a partial or missing load can never
		// overwrite saved data.
		loaded_data = true;
	}
	
	/// <summary>
	/// This maps saved prefab indices from older builds that predate a new special coin. Indices
	/// 6..11 (5..11 on iPad) move up by one. New players and builds past the listed version are
	/// returned as they were.
	/// </summary>
	public int patch_coin_type_per_platform(int coin_prefab_index)
	{
        if (State.is_new_player)
        {
            return coin_prefab_index;
        }

		//Announcment: New special coin type(s) in client version: #
		if(Platforms.platform == Platform.iphone)
		{
			if(sGame.get_previous_version() < 9.2f)
			{
				if(coin_prefab_index > 5 && coin_prefab_index < 12) // 12 = starting of XP_'s; and come down one b/c 100p is a new coin
				{
					return (coin_prefab_index + 1);
				}
			}
		}
		else if(Platforms.platform == Platform.ipad)
		{
			if(sGame.get_previous_version() < 5.1f)
			{
				if(coin_prefab_index > 4 && coin_prefab_index < 12) // 12 = starting of XP_'s; and come down one b/c 100p is a new coin
				{
					return (coin_prefab_index + 1);
				}
			}
		}
		else if(Platforms.platform == Platform.android)
		{
			// This shift applies to Android builds other than Amazon.
			if(!Platforms.isAmazon)
			{
				if(sGame.get_previous_version() < 3.6f)
				{
					if(coin_prefab_index > 5 && coin_prefab_index < 12) // 12 = starting of XP_'s; and come down one b/c 100p is a new coin
					{
						return (coin_prefab_index + 1);
					}
				}
			}
		}
		
		return coin_prefab_index;
	}
	
	/// <summary>
	/// Each list writes its own count key and contiguous indices, matching what load_all_coins
	/// reads back.
	/// </summary>
	private void save_all_coins()
	{
		if(!loaded_data)
		{
			Debug.Log("Spawner: Trying to save unloaded data");
			return;
		}
		
		int number_saved = 0;
		
		// Save all the pennies
		for(int i = 0; i < m_gold_coins_in_game.Count; i++)
		{
			GameObject coin = m_gold_coins_in_game[i];
			
			if(!coin)
			{
				continue;
			}
			
			int save_index = number_saved;
			number_saved++;
			
			Transform transform = coin.transform;
			PlayerPrefs.SetFloat("s_nbCoinx" + save_index, transform.position.x);
            PlayerPrefs.SetFloat("s_nbCoiny" + save_index, transform.position.y);
		    PlayerPrefs.SetFloat("s_nbCoinz" + save_index, transform.position.z);
		    PlayerPrefs.SetFloat("s_nbCoinax" + save_index, transform.eulerAngles.x);
		    PlayerPrefs.SetFloat("s_nbCoinay" + save_index, transform.eulerAngles.y);
            PlayerPrefs.SetFloat("s_nbCoinaz" + save_index, transform.eulerAngles.z);
		}
	
		PlayerPrefs.SetInt("s_nb_coins_saved", number_saved);
		
		
		number_saved = 0;
		
		// Save all the boxed pennies
		for(int i = 0; i < m_gold_coins_using_box_in_game.Count; i++)
		{
			GameObject coin = m_gold_coins_using_box_in_game[i];
			
			if(!coin)
			{
				continue;
			}
			
			int save_index = number_saved;
			number_saved++;
			
			Transform transform = coin.transform;
			PlayerPrefs.SetFloat("s_bCoinx" + save_index, transform.position.x);
            PlayerPrefs.SetFloat("s_bCoiny" + save_index, transform.position.y);
		    PlayerPrefs.SetFloat("s_bCoinz" + save_index, transform.position.z);
		    PlayerPrefs.SetFloat("s_bCoinax" + save_index, transform.eulerAngles.x);
		    PlayerPrefs.SetFloat("s_bCoinay" + save_index, transform.eulerAngles.y);
            PlayerPrefs.SetFloat("s_bCoinaz" + save_index, transform.eulerAngles.z);
		}
	
		PlayerPrefs.SetInt("s_b_coins_saved", number_saved);
		
		number_saved = 0;
		
		// Save all of the special coins.
		for(int i = 0; i < m_special_coins_in_game.Count; i++)
		{
			GameObject coin = m_special_coins_in_game[i];
			
			if(!coin)
			{
				continue;
			}
			
			int save_index = number_saved;
			number_saved++;
			
			Transform transform = coin.transform;
			Coin coin_script = coin.GetComponent<Coin>();

			PlayerPrefs.SetInt("s_sp_coin_type" + save_index, Coin.type_to_index(coin_script.CoinType));
			
			PlayerPrefs.SetFloat("s_sp_coin_x" + save_index, transform.position.x);
            PlayerPrefs.SetFloat("s_sp_coin_y" + save_index, transform.position.y);
		    PlayerPrefs.SetFloat("s_sp_coin_z" + save_index, transform.position.z);
		    PlayerPrefs.SetFloat("s_sp_coin_ax" + save_index, transform.eulerAngles.x);
		    PlayerPrefs.SetFloat("s_sp_coin_ay" + save_index, transform.eulerAngles.y);
            PlayerPrefs.SetFloat("s_sp_coin_az" + save_index, transform.eulerAngles.z);
		}
	
		PlayerPrefs.SetInt("sp_coins_saved", number_saved);
	}

	public void load_special_coins_in_game()
	{
		m_loaded_special_coins = true;
		
		int saved_special_coins = PlayerPrefs.GetInt("sp_coins_saved", 0);
		for(int i = 0; i < saved_special_coins; i++)
		{
			// Special Coin Type
			int special_coin_prefab_index = PlayerPrefs.GetInt("s_sp_coin_type" + i, 1); // just to be safe; default is silver.

			special_coin_prefab_index = patch_coin_type_per_platform(special_coin_prefab_index);

			// Y is fixed at 0.17 because this save path keeps no height.
			Vector3 new_position = new Vector3(PlayerPrefs.GetFloat("s_sp_coin_x" + i, 0.0f), 0.17f/*fix nuking glitch*/, PlayerPrefs.GetFloat("s_sp_coin_z" + i, 0.0f));
			
			Coin.Type special_coin_type = Coin.index_to_type(special_coin_prefab_index);

			// Spawm coin
			GameObject new_coin = (GameObject)Instantiate(this.PREFAB_SPECIAL_COINS[Coin.type_to_index(special_coin_type)], new_position, this.TRANS_COIN_SPAWN.rotation);
			if(special_coin_type != Coin.Type.Giant)
			{
				Vector3 new_scale = new_coin.transform.localScale;
				new_scale.x *= SPECIAL_COIN_SCALE_MODIFIER.Value;
				new_scale.y *= SPECIAL_COIN_SCALE_MODIFIER.Value;
				new_coin.transform.localScale = new_scale;
			}
			this.add_special_coin_to_list(new_coin);

			Coin coin_script = new_coin.GetComponent<Coin>();
			if(coin_script)
			{
				// Special Properties for Special Coin
				if(Platforms.platform == Platform.iphone)
				{
					coin_script.temporarily_increase_drag(1.0f);
				}
				
				if(special_coin_type == Coin.Type.Giant)
				{
					coin_script.set_down(true);
				}
			}
			// Automation Check
			this.destroy_if_out_of_bounds(new_coin.transform);
		}
	}
	
	/// <summary>
	/// This mirrors the scale and set_down handling in the load paths, for a special coin created
	/// elsewhere.
	/// </summary>
	public static void adjust_special_coin_properties(GameObject sc)
	{
		if(!sc)
		{
			Debug.LogError("null argument passed in.");
			return;
		}
		Coin sc_coin = sc.GetComponent<Coin>();
		
		if(!sc_coin)
		{
			Debug.LogError("A coin was not passed in.");
			return;
		}
		
		Coin.Type sc_coin_type = sc_coin.CoinType;
		
		// Special Coin
		if(sc_coin_type != Coin.Type.Giant)
		{
			Vector3 new_scale = sc.transform.localScale;
			new_scale.x *= State.spawner_script.SPECIAL_COIN_SCALE_MODIFIER.Value;
			new_scale.y *= State.spawner_script.SPECIAL_COIN_SCALE_MODIFIER.Value;
			sc.transform.localScale = new_scale;
		}
		// Giant Coin
		else if(sc_coin_type == Coin.Type.Giant)
		{
			sc_coin.set_down(true);
		}
	}

	public void destroy_if_out_of_bounds(Transform coin_transform)
	{
		// Coins loaded outside the box x -1.3..1.3, y -1.1..1.5, z -4.5..1.6 are removed through
		// remove_coin, so the lists stay in step.
		if(coin_transform.position.x < this.LOAD_MIN_X || coin_transform.position.x > this.LOAD_MAX_X || coin_transform.position.y < this.LOAD_MIN_Y || coin_transform.position.y > this.LOAD_MAX_Y || coin_transform.position.z < this.LOAD_MIN_Z || coin_transform.position.z > this.LOAD_MAX_Z)
		{
			remove_coin(coin_transform.gameObject);
		}
	}

	public void perform_level_bonus_silver_coin()
	{
		// Always 3 Silver
		this.convert_random_coin_to_specific_special(Coin.Type.Silver, true);
		this.convert_random_coin_to_specific_special(Coin.Type.Silver, true);
		this.convert_random_coin_to_specific_special(Coin.Type.Silver, true);
		
		// Additional Silver Coins.
		this.convert_random_coin_to_specific_special(Coin.Type.Silver, false);
		this.convert_random_coin_to_specific_special(Coin.Type.Silver, false);
		this.convert_random_coin_to_specific_special(Coin.Type.Silver, false);
		this.convert_random_coin_to_specific_special(Coin.Type.Silver, false);
	}
	
	public void ADD_SHAKE_POINTS_CHEAT(int points)
	{
		this.add_shake_points(points, true);
	}
	
	public Coin.Type get_random_spawnable_special_coin_type()
	{
		// The list is copied so the XP types do not pile up in the base list with each call.
		List<Coin.Type> coin_types_list = new List<Coin.Type>(m_spawnable_base_special_coin_types);
		
		coin_types_list.AddRange(get_xp_coin_types_from_level(State.progression_script.get_current_level()));
		
		return get_random_coin_type_from_list(coin_types_list);
	}
	
	public static List<Coin.Type> get_xp_coin_types_from_level(int level)
	{
		List<Coin.Type> coin_types_list = new List<Coin.Type>();
		
		// Only the highest matching level band applies. Each band offers two or three XP types,
		// with equal odds among all entries in the final list.
		if(level >= Progression.min_level_100_xp_coin)
		{
			coin_types_list.Add(Coin.Type.XP50);
			coin_types_list.Add(Coin.Type.XP75);
			coin_types_list.Add(Coin.Type.XP100);
		}
		else if(level >= Progression.min_level_75_xp_coin)
		{
			coin_types_list.Add(Coin.Type.XP30);
			coin_types_list.Add(Coin.Type.XP50);
			coin_types_list.Add(Coin.Type.XP75);
		}
		else if(level >= Progression.min_level_50_xp_coin)
		{
			coin_types_list.Add(Coin.Type.XP15);
			coin_types_list.Add(Coin.Type.XP30);
			coin_types_list.Add(Coin.Type.XP50);
		}
		else if(level >= Progression.min_level_30_xp_coin)
		{
			coin_types_list.Add(Coin.Type.XP15);
			coin_types_list.Add(Coin.Type.XP30);
		}
		else if(level >= Progression.min_level_15_xp_coin)
		{
			coin_types_list.Add(Coin.Type.XP15);
		}
		
		return coin_types_list;
	}
	
	public static Coin.Type get_random_coin_type_from_list(List<Coin.Type> coin_type_list)
	{
		if(coin_type_list == null || coin_type_list.Count == 0)
		{
			DebugManager.LogWarning("get_random_coin_type_from_list() was passed an empty list");
			// An empty list returns Gold and logs a warning instead of throwing.
			return Coin.Type.Gold;
		}
		
		return coin_type_list[UnityEngine.Random.Range(0, coin_type_list.Count)];
	}
}
