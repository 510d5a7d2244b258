// The Main scene's screens, buttons, popups and menus, and the two small scenes before it (PreLoading, Loading).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	static void screens()
	{
		// The volume slider's stops, one a tenth, left to right.
		var options = get<Options>();
		options.A_VOLUME_COLLISION_OBJECTS = new GameObject[STEPS];
		for (int i = 0; i < STEPS; i++)
		{
			var stop = placeholder("volume_" + i, options.transform);
			stop.tag = "volume";
			stop.transform.position = new Vector3(i * 0.02f, 0f, 0f);
			options.A_VOLUME_COLLISION_OBJECTS[i] = stop;
		}

		// The shop screen is the object that carries it: show_screen activates it, Update hides it off screen.
		var dozer_dollars = get<DozerDollarScreen>();
		set(dozer_dollars, "m_screen", dozer_dollars.gameObject);

		set(get<Menus>(), "m_puzzle_screen_locked_popup_window", popup<PopupWindowWithDismissButton>("PuzzleScreenLockedPopup", "m_dismiss_window_collider"));
		var sale = popup<PopupWindowIAPSale>("IAPSalePopup", "m_yes_button_collider", "m_no_button_collider");
		set(get<Menus>(), "m_iap_sale_popup_window", sale);
		set(get<InAppPurchasing>(), "m_iap_sale_popup_window", sale);
		set(get<sGame>(), "m_out_of_coins_dialog", popup<PopupWindowOutOfCoins>("OutOfCoinsPopup", "m_close_button", "m_free_button", "m_buy_button"));

		// The tutorial coin prompt: the code only hides it (a tap on it opens the shop), so it shows from the start.
		var menus = get<Menus>();
		menus.OBJ_TUTORIAL_COIN_PROMPT = placeholder("OBJ_TUTORIAL_COIN_PROMPT", menus.transform);
		menus.OBJ_TUTORIAL_COIN_PROMPT.AddComponent<ArrowPrompt>();

		// The debug menu: a popup list whose selections come back to it.
		var debug = new GameObject("DebugMenu");
		var list = debug.AddComponent<UIMultiPopupList>();
		list.eventReceiver = debug;
		set(debug.AddComponent<DebugMenu>(), "m_popup_list", list);

		// The FPS counter that the debug menu toggles: the tagged DebugSystem and a label bound to it.
		var debug_system = new GameObject("DebugSystem");
		debug_system.tag = "DebugSystem";
		var counter = debug_system.AddComponent<FPSCounterView>();
		counter.system = debug_system.AddComponent<DebugSystem>();
		counter.label = placeholder("fps_counter", debug_system.transform).AddComponent<TextMesh>();
	}

	/// <summary>What the code shows by activating or scaling up starts as its own hide leaves it: the arrow prompts
	/// hidden (all but the tutorial coin prompt), the level-up and extra-regen messages hidden at their start size,
	/// the resource bar and its texts, and the collected toasts.</summary>
	static void hidden_until_shown()
	{
		foreach (ArrowPrompt prompt in UnityEngine.Object.FindObjectsOfType(typeof(ArrowPrompt)))
			if (prompt.gameObject != get<Menus>().OBJ_TUTORIAL_COIN_PROMPT) prompt.gameObject.SetActiveRecursively(false);
		foreach (var field in new[] { "resource_bar", "coin_amount_text", "dozer_dollars_amount_text" })
		{
			var part = value(get<DozerDollarsResourceBar>(), field);
			(part as GameObject ?? ((Component)part).gameObject).SetActive(false);
		}
		foreach (var toast in new[] { "m_dozer_dollar_collected_popup", "m_puzzle_piece_collected_popup" })
			((GameObject)value(get<PopupHelper>(), toast)).SetActiveRecursively(false);
		foreach (var message in new[] { get<Progression>().TRANS_LEVEL_UP, get<Progression>().TRANS_PLUS_1_REGEN })
		{
			message.localScale = new Vector3(0.1f, 0.1f, 0.1f);
			message.gameObject.SetActive(false);
		}
	}

	/// <summary>Levels 0 and 1: PreLoading, which loads the level it names, and Loading, which shows
	/// "Loading..." and loads Main.</summary>
	static void loading_scene(int level)
	{
		if (level == 0) set(new GameObject("PreLoading").AddComponent<PreLoading>(), "m_load_level_name", "Loading");
		else set(new GameObject("Loading").AddComponent<Loading>(), "m_loading_text", placeholder("m_loading_text", null).AddComponent<TextMesh>());
	}
}

/// <summary>The FPS label's binding: shown while DebugSystem.FPSCounterVisible, it reads FPSCount.</summary>
public class FPSCounterView : MonoBehaviour
{
	public DebugSystem system;
	public TextMesh label;

	void Start()
	{
		system.FPSCounterVisibleProperty.OnChange += apply;
		system.FPSCountProperty.OnChange += apply;
		apply();
	}

	void apply()
	{
		label.gameObject.SetActive(system.FPSCounterVisible);
		label.text = system.FPSCount.ToString();
	}
}
