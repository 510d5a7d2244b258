// The Main scene's prize collections: the 11 collections of 4 prizes, their prefabs and texts, the Prize
// screen's lock icons, badges, buttons and info texts, and the tier upgrade popup.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	/// <summary>In CollectionsManager's index order (BEARS_INDEX .. CARS_INDEX), as Collection's type names spell them.</summary>
	public static readonly string[] COLLECTION_TYPES = { "Bears", "Dice", "Gems", "Hearts", "Whistles", "Yo-Yos", "Umbrellas", "Sunglasses", "Fish", "Puppy", "Cars" };

	static void collections()
	{
		var manager = get<CollectionsManager>();
		var scripts = new Collection[COLLECTION_TYPES.Length];
		for (int i = 0; i < scripts.Length; i++)
		{
			var go = new GameObject(COLLECTION_TYPES[i]);
			go.transform.parent = manager.transform;
			var collection = go.AddComponent<Collection>();
			collection.m_collection_index = i;
			collection.TRINKET_VALUE = 5 * (i + 1);
			collection.COLLECTION_TYPE = COLLECTION_TYPES[i];
			collection.m_bonus_message = COLLECTION_TYPES[i] + " bonus";
			collection.m_bonus_message_other = COLLECTION_TYPES[i] + " bonus";
			// The lock icon shows the tier; a tap on it shows the bonus. The badge marks a tier that dozer dollars can raise.
			collection.OBJ_LOCK = placeholder(COLLECTION_TYPES[i] + "_Lock", manager.transform);
			collection.OBJ_LOCK.tag = "Lock_Icon";
			collection.m_dozer_dollars_badge = placeholder(COLLECTION_TYPES[i] + "_Badge", go.transform);
			collection.A_COLLECTABLES_TEXT = new TextMesh[4];
			collection.A_TRINKET_PREFABS = new GameObject[4];
			for (int m = 0; m < 4; m++)
			{
				// A prize in the Prize screen's list: its count, tapped to show the prize for sale.
				var entry = placeholder(COLLECTION_TYPES[i] + "_count_" + m, go.transform);
				entry.tag = "Trinket";
				collection.A_COLLECTABLES_TEXT[m] = entry.AddComponent<TextMesh>();
				var prize = prefab(placeholder(COLLECTION_TYPES[i] + "_" + m, null));
				prize.tag = "Trinket";
				prize.AddComponent<Rigidbody>();
				prize.AddComponent<BoxCollider>();
				collection.A_TRINKET_PREFABS[m] = prize;
			}
			scripts[i] = collection;
		}
		manager.A_COLLECTION_SCRIPTS = scripts;
		manager.TRANS_TRINKET_SPAWN = point("Trinket_Spawn", new Vector3(0f, 0.5f, 1f));
		manager.PREFAB_FX_NEW_TRINKET_SPARKLE = prefab(placeholder("FX_New_Trinket_Sparkle", null));
		manager.PREFAB_FX_NEW_TRINKET_SPARKLE.AddComponent<ParticleEmitter>();

		// The upgrade button shows once dozer dollars are unlocked; the tier banner, with its text on its background,
		// once a tier unlocks.
		manager.OBJ_B_UPGRADE = placeholder("OBJ_B_UPGRADE", manager.transform);
		manager.OBJ_B_UPGRADE.SetActive(false);
		manager.OBJ_REWARD_UNLOCKED = placeholder("OBJ_REWARD_UNLOCKED", manager.transform);
		manager.OBJ_UNLOCKED_TEXT_BACKGROUND = placeholder("OBJ_UNLOCKED_TEXT_BACKGROUND", manager.OBJ_REWARD_UNLOCKED.transform);
		manager.TEXT_UNLOCKED = placeholder("TEXT_UNLOCKED", manager.OBJ_UNLOCKED_TEXT_BACKGROUND.transform).AddComponent<TextMesh>();
		manager.OBJ_REWARD_UNLOCKED.SetActive(false);

		// The tier upgrade popup (yes spends the dozer dollars), and the buy-dozer-dollars popup it shows when they are too few.
		var upgrade = popup<PopupWindowPrizeTierUpgrade>("Tier_Upgrade_Popup", "m_yes_button_collider", "m_no_button_collider");
		set(upgrade.GetComponent<PopupWindowPrizeTierUpgrade>(), "m_popup_window_insufficient_dd", buy_dozer_dollars_popup);
		set(manager, "m_popup_window_prize_tier_upgrade", upgrade);
	}
}
