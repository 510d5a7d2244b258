// The Main scene's prize collections: the 11 collections of 4 prizes, their prefabs and texts.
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
			collection.A_COLLECTABLES_TEXT = new TextMesh[4];
			collection.A_TRINKET_PREFABS = new GameObject[4];
			for (int m = 0; m < 4; m++)
			{
				collection.A_COLLECTABLES_TEXT[m] = placeholder(COLLECTION_TYPES[i] + "_count_" + m, go.transform).AddComponent<TextMesh>();
				var prize = prefab(placeholder(COLLECTION_TYPES[i] + "_" + m, null));
				prize.tag = "Trinket";
				prize.AddComponent<Rigidbody>();
				prize.AddComponent<BoxCollider>();
				collection.A_TRINKET_PREFABS[m] = prize;
			}
			scripts[i] = collection;
		}
		manager.A_COLLECTION_SCRIPTS = scripts;
		manager.PREFAB_FX_NEW_TRINKET_SPARKLE = prefab(placeholder("PREFAB_FX_NEW_TRINKET_SPARKLE", null));
		manager.PREFAB_FX_NEW_TRINKET_SPARKLE.AddComponent<ParticleEmitter>();
	}
}
