/*
 * Drives a popup list as a nested debug menu. Each menu is a dictionary from item label to action,
 * and picking a label runs its action. The submenu builders call open_menu, which pushes the
 * current dictionary onto a stack before showing the new one. The [BACK] entry that set_menu adds
 * to every menu pops that stack, or closes the popup when the stack is empty. After every pick the
 * selection is reset to an empty-string entry so the same label can fire again, and the actions
 * themselves are short static calls into shared game objects.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class DebugMenu : MonoBehaviour
{
	[SerializeField]
	private UIMultiPopupList m_popup_list;

	private Dictionary<string, Action> m_function_dictionary = new Dictionary<string, Action>();

	/// <summary>
	/// Holds the dictionaries of the menus that were open before the current one, the most recent
	/// on top. It starts empty while the main menu is showing.
	/// </summary>
	private Stack m_table_stack = new Stack();

	/// <summary>
	/// Label of a placeholder entry that has no action. The popup is parked on it between picks.
	/// </summary>
	private string m_default_selection = string.Empty;

	private string m_back_selection = "[BACK]";

	private bool m_first_selection_change = true;

	public void Awake()
	{
		// Outside debug builds the whole object tree is deactivated, so the menu is never built or
		// shown.
		gameObject.SetActiveRecursively(Debug.isDebugBuild);
	}

	public void Start()
	{
		set_main_menu();
	}

	public void set_main_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("[RESOURCES]", resources_menu);
		dictionary.Add("[EFFECTS]", effects_menu);
		dictionary.Add("[PUZZLE]", puzzle_menu);
		dictionary.Add("[GIFTS]", gifts_menu);
		dictionary.Add("[PLUGINS]", plugins_menu);
		dictionary.Add("[SETTINGS]", device_settings);
		set_menu(dictionary);
	}

	public void OnSelectionChange(string selected_item_name)
	{
		// The first notification only parks the selection on the placeholder and runs nothing.
		if (m_first_selection_change)
		{
			m_first_selection_change = false;
			m_popup_list.selection = m_default_selection;
		}
		else
		{
			// The placeholder entry maps to null, so selecting it does nothing here.
			if (m_function_dictionary.ContainsKey(selected_item_name) && m_function_dictionary[selected_item_name] != null)
			{
				m_function_dictionary[selected_item_name]();
			}
			// Resetting to the placeholder means that picking the same label twice in a row still
			// counts as a change.
			m_popup_list.selection = m_default_selection;
		}
	}

	private void back()
	{
		// With nothing stacked, the current menu is the first one shown, so [BACK] just closes the
		// popup.
		if (m_table_stack.Count > 0)
		{
			previous_menu();
		}
		else
		{
			close_menu();
		}
	}

	private void previous_menu()
	{
		close_menu();
		if (m_table_stack.Count > 0)
		{
			// The stack is non-generic, so entries are cast back. A popped entry that is not a
			// menu dictionary leaves the current menu in place, though the popup is still
			// reopened.
			Dictionary<string, Action> dictionary = m_table_stack.Pop() as Dictionary<string, Action>;
			if (dictionary != null)
			{
				set_menu(dictionary);
			}
		}
		open_menu();
	}

	private void open_menu(Dictionary<string, Action> function_dictionary)
	{
		close_menu();
		// The outgoing dictionary must be pushed before set_menu replaces it. In the other order
		// the new menu would be stacked, and [BACK] would lead back to that same menu.
		m_table_stack.Push(m_function_dictionary);
		set_menu(function_dictionary);
		open_menu();
	}

	private void set_menu(Dictionary<string, Action> function_dictionary)
	{
		m_function_dictionary = function_dictionary;
		// The passed dictionary itself gains the placeholder and [BACK] entries. A dictionary
		// restored from the stack already has both, and the ContainsKey checks stop Add from
		// throwing on those duplicate keys.
		if (!m_function_dictionary.ContainsKey(m_default_selection))
		{
			function_dictionary.Add(m_default_selection, null);
		}
		if (!m_function_dictionary.ContainsKey(m_back_selection))
		{
			function_dictionary.Add(m_back_selection, back);
		}
		// The popup items are rebuilt from the keys, so the placeholder and [BACK] appear as items
		// too. That is what allows the selection to be set to the placeholder.
		m_popup_list.items.Clear();
		foreach (string key in function_dictionary.Keys)
		{
			m_popup_list.items.Add(key);
		}
		m_popup_list.selection = m_default_selection;
	}

	private void open_menu()
	{
		m_popup_list.Open();
	}

	private void close_menu()
	{
		m_popup_list.Close();
	}

	private void device_settings()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Toggle FPS Counter", toggle_fps_counter);
		// Indices 0 to 5 pick quality levels by their position in the project's quality list.
		// Passing true also applies the changes that are costly to switch.
		dictionary.Add("Quality: Fastest", delegate
		{
			QualitySettings.SetQualityLevel(0, true);
		});
		dictionary.Add("Quality: Fast", delegate
		{
			QualitySettings.SetQualityLevel(1, true);
		});
		dictionary.Add("Quality: Simple", delegate
		{
			QualitySettings.SetQualityLevel(2, true);
		});
		dictionary.Add("Quality: Good", delegate
		{
			QualitySettings.SetQualityLevel(3, true);
		});
		dictionary.Add("Quality: Beautiful", delegate
		{
			QualitySettings.SetQualityLevel(4, true);
		});
		dictionary.Add("Quality: Fantastic!", delegate
		{
			QualitySettings.SetQualityLevel(5, true);
		});
		open_menu(dictionary);
	}

	private void toggle_fps_counter()
	{
		// Nothing happens when no object carries the DebugSystem tag, or when that object lacks a
		// DebugSystem component.
		GameObject debug_system_object = GameObject.FindGameObjectWithTag("DebugSystem");
		if (debug_system_object != null)
		{
			DebugSystem component = debug_system_object.GetComponent<DebugSystem>();
			if (component)
			{
				component.FPSCounterVisible = !component.FPSCounterVisible;
			}
		}
	}

	private void resources_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("+1 All Prizes", add_1_all_prizes);
		dictionary.Add("+100 XP", add_100_xp);
		dictionary.Add("+1 Level", increase_level_1);
		dictionary.Add("+10 Levels", increase_level_10);
		dictionary.Add("+1 Dozer$", add_dozer_dollar);
		dictionary.Add("+50 Dozer$", add_50_dozer_dollars);
		dictionary.Add("+1 Shake Points", add_shake_point);
		dictionary.Add("+50 Shake Points", add_50_shake_points);
		dictionary.Add("+1 Coin", add_1_coin);
		dictionary.Add("+100 Coin", add_100_coins);
		dictionary.Add("+1000 Coin", add_1000_coins);
		dictionary.Add("Force 1 Coin", force_1_coin);
		// Like every submenu, this one opens through open_menu, so [BACK] returns to the menu it
		// was picked from.
		open_menu(dictionary);
	}

	private void effects_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Gutter Field", gutter_field);
		dictionary.Add("Collect Field", collect_field);
		dictionary.Add("Random Prize", random_prize);
		dictionary.Add("Random Coin", random_coin);
		dictionary.Add("Coin Shower", coin_shower);
		dictionary.Add("Spawn Giant Coin", spawn_giant_coin);
		dictionary.Add("Earthquake", earthquake);
		dictionary.Add("Coin Walls", coin_walls);
		dictionary.Add("Gift Coin Effect", gift_coin_effect);
		open_menu(dictionary);
	}

	private void puzzle_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Spawn Puzzle", spawn_puzzle);
		dictionary.Add("Spawn Ride Piece", spawn_ride_piece);
		dictionary.Add("Unlock Puzzle Screen", unlock_puzzle_screen);
		open_menu(dictionary);
	}

	private void gifts_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("Unlimited Gifting", unlimited_gifting);
		dictionary.Add("+1 Gift Coin", add_gift_coin);
		dictionary.Add("Force 1 Gift Coin", force_1_gift_coin);
		dictionary.Add("+10 Gift Coins", add_10_gift_coins);
		open_menu(dictionary);
	}

	private void plugins_menu()
	{
		Dictionary<string, Action> dictionary = new Dictionary<string, Action>();
		dictionary.Add("PlayHaven Interstitial", play_haven_interstitial);
		dictionary.Add("Chartboost Interstitial", chartboost_interstitial);
		dictionary.Add("Rate Us", rate_us);
		open_menu(dictionary);
	}

	/// <summary>
	/// These actions call straight into shared game objects reached through State or GiftManager,
	/// with each amount fixed in its method.
	/// </summary>
	private static void add_1_coin()
	{
		State.IAP_script.ADD_COINS_CHEAT(1);
	}

	private static void add_100_coins()
	{
		State.IAP_script.ADD_COINS_CHEAT(100);
	}

	private static void add_1000_coins()
	{
		State.IAP_script.ADD_COINS_CHEAT(1000);
	}

	private static void add_100_xp()
	{
		State.progression_script.Add_XP(100, false);
	}

	private static void increase_level_1()
	{
		State.progression_script.INCREASE_LEVEL_CHEAT(1);
	}

	private static void increase_level_10()
	{
		State.progression_script.INCREASE_LEVEL_CHEAT(10);
	}

	private static void add_dozer_dollar()
	{
		State.add_dozer_dollars(1, "cheats");
	}

	private static void add_50_dozer_dollars()
	{
		State.add_dozer_dollars(50, "cheats");
	}

	private static void gutter_field()
	{
		State.pan_carnie_script.GUTTER_FIELD_CHEAT();
	}

	private static void collect_field()
	{
		State.pan_player_script.COLLECT_FIELD_CHEAT();
	}

	private static void random_prize()
	{
		State.collections_manager_script.Spawn_Random_Trinket(false, true);
	}

	private static void random_coin()
	{
		State.spawner_script.convert_random_coin_to_random_special();
	}

	private static void spawn_puzzle()
	{
		State.puzzle_manager_script.SPAWN_PUZZLE_CHEAT();
	}

	private static void spawn_ride_piece()
	{
		State.puzzle_manager_script.SPAWN_RIDE_PUZZLE_CHEAT();
	}

	private static void spawn_giant_coin()
	{
		State.spawner_script.spawn_giant_coin();
	}

	private static void coin_shower()
	{
		State.spawner_script.coin_shower();
	}

	private static void earthquake()
	{
		State.spawner_script.do_earthquake();
	}

	private static void add_shake_point()
	{
		State.spawner_script.add_shake_points(1, true);
	}

	private static void add_50_shake_points()
	{
		State.spawner_script.add_shake_points(50, true);
	}

	private static void force_1_coin()
	{
		State.pan_player_script.FORCE_1_COIN_CHEAT();
	}

	private static void add_1_all_prizes()
	{
		State.collections_manager_script.GIVE_MYSELF_ALL_PRIZES_CHEAT(1);
	}

	private static void unlock_puzzle_screen()
	{
		State.puzzle_manager_script.UNLOCK_PUZZLE_SCREEN_CHEAT();
	}

	private static void play_haven_interstitial()
	{
		State.ad_system_script.show_playhaven_interstitial();
	}

	private static void chartboost_interstitial()
	{
		State.ad_system_script.show_chartboost_interstitial();
	}

	private static void rate_us()
	{
		State.ad_system_script.show_rate_us_dialog();
	}

	private static void coin_walls()
	{
		State.sgame_script.FILL_HOLES_CHEAT();
	}

	private static void gift_coin_effect()
	{
		State.spawner_script.apply_gift_coin_effect();
	}

	private static void unlimited_gifting()
	{
		GiftManager.get_instance().CHEAT_ENABLE_UNLIMITED_GIFTING();
	}

	private static void add_gift_coin()
	{
		GiftManager.get_instance().CHEAT_GIVE_GIFT_COIN();
	}

	private static void force_1_gift_coin()
	{
		State.pan_player_script.FORCE_1_GIFT_COIN_CHEAT();
	}

	private static void add_10_gift_coins()
	{
		State.pan_player_script.PLUS_10_GIFT_COINS();
	}
}
