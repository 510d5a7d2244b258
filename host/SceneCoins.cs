// The Main scene's board: the coin prefabs of each Coin.Type, the places coins are dropped from and the
// points they are spawned at, inside the board's bounds (State.in_bounds_*).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	static void coins()
	{
		var spawner = get<Spawner>();
		var game = get<sGame>();
		var plow = get<Plow>().gameObject;
		plow.transform.position = new Vector3(0f, 0.2f, 1f);

		// The plain gold coin has a round collider, the boxed ones a box collider: Spawner keeps them in two
		// lists and remove_coin tells them apart by the BoxCollider.
		var gold = coin("Gold_Coin", Coin.Type.Gold, false);
		var gold_w_box = coin("Gold_Coin_W_Box", Coin.Type.Gold);
		set(spawner, "PREFAB_GOLD_COIN", gold);
		set(spawner, "PREFAB_GOLD_COIN_W_BOX", gold_w_box);
		set(spawner, "PREFAB_SPARKLING_GOLD_COIN_W_BOX", coin("Sparkling_Gold_Coin_W_Box", Coin.Type.Gold));
		var special = new GameObject[Enum.GetValues(typeof(Coin.Type)).Length];
		foreach (Coin.Type type in Enum.GetValues(typeof(Coin.Type)))
			special[Coin.type_to_index(type)] = type == Coin.Type.Gold ? gold : coin(type + "_Coin", type);
		spawner.PREFAB_SPECIAL_COINS = special;
		set(spawner, "SPECIAL_COIN_SCALE_MODIFIER", new PlatformFloat { m_default = 1f });
		set(spawner, "TRANS_COIN_SPAWN", point("Coin_Spawn", new Vector3(-0.83f, 0.17f, -1.5f)));
		set(spawner, "TRANS_GIANT_COIN_SPAWN", point("Giant_Coin_Spawn", new Vector3(0f, 1f, 1f)));
		// The special coins a chain bonus or a gift coin makes: those with an effect in Pan_Player; the coin
		// wall's teal coin only where the board has walls (Pan_Player looks for them), which is not on iPad.
		set(spawner, "m_spawnable_base_special_coin_types", new List<Coin.Type> { Coin.Type.Blue, Coin.Type.Red, Coin.Type.Silver, Coin.Type.Orange });
		set(spawner, "m_spawnable_special_coin_types_non_ipad_only", new List<Coin.Type> { Coin.Type.Teal });
		set(game, "m_prefab_gold_coin", gold);
		set(game, "m_prefab_gold_coin_w_box", gold_w_box);
		set(game, "m_prefab_gift_coin", special[Coin.type_to_index(Coin.Type.Orange)]);

		// A tap on the board, on the floor button or on the plow drops a coin.
		game.OBJ_PLOW = plow;
		game.OBJ_FLOOR_BUTTON = placeholder("Floor_Button", null);
		game.OBJ_FLOOR_BUTTON.transform.position = new Vector3(0f, 0.1f, 0.5f);
		var board = placeholder("Drop_Zone", null);
		board.transform.position = new Vector3(0f, 0.5f, 1.2f);
		game.COIN_DROP_LOCATION_OBJECTS = new[] { board, game.OBJ_FLOOR_BUTTON, plow };
		// The drop indicators: a drop uses one, which comes back after its time; Pan_Player adds one at 50 coins.
		var limiter = new GameObject("Coin_Drop_Limiter").AddComponent<CoinDropLimiter>();
		set(limiter, "m_indicator_regeneration_time", new PlatformFloat { m_default = 1f });
		set(game, "m_coin_drop_limiter", limiter);
		set(get<Pan_Player>(), "m_coin_drop_limiter", limiter.gameObject);

		// Where dropped coins land, and the side walls that a teal coin raises.
		placeholder("Coin_Landing", null).AddComponent<CoinLandingTrigger>();
		var walls = get<CoinWall>();
		set(walls, "m_active_position_z", new PlatformFloat { m_default = 0f });
		set(walls, "m_inactive_position_z", new PlatformFloat { m_default = 0.5f });

		// The gutter messages are hidden until a coin or prize falls off a side.
		var carnie = get<Pan_Carnie>();
		foreach (var field in new[] { "OBJ_GUTTER_COIN_MESSAGE", "OBJ_GUTTER_PRIZE_MESSAGE" })
		{
			var message = placeholder(field, carnie.transform);
			message.SetActive(false);
			set(carnie, field, message);
		}
	}

	static GameObject coin(string name, Coin.Type type, bool boxed = true)
	{
		var go = prefab(placeholder(name, null));
		var script = go.AddComponent<Coin>();
		set(script, "m_coin_type", type);
		set(script, "m_shake_points", new PlatformInt { m_default = 1 });
		set(script, "m_collider", boxed ? go.AddComponent<BoxCollider>() : go.AddComponent<Collider>());
		return go;
	}

	static Transform point(string name, Vector3 position)
	{
		var t = new GameObject(name).transform;
		t.position = position;
		return t;
	}
}
