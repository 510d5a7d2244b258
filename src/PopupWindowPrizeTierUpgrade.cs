/*
 * Asks the player to pay CollectionsManager.EXTRA_TIER_UNLOCK_COST dozer dollars to unlock a
 * collection's extra prize tiers. handle_parameter takes a Collection param, and
 * register_collection stores it and picks the before and after tier textures from the number of
 * completed sets. On yes with enough funds, the cost is spent under a "CollectionTier::" tag, the
 * tier sound plays, the collection unlocks its tiers, and the window is dismissed. Without enough
 * funds, it hides and opens the insufficient-funds popup, passing on the display texture and the
 * collection. No just dismisses.
 */
using UnityEngine;

public class PopupWindowPrizeTierUpgrade : PopupWindowYesNoQuestionBase
{
    // references
	[SerializeField] private GameObject m_display_area_texture;
	[SerializeField] private GameObject m_before_upgrade;
	[SerializeField] private GameObject m_after_upgrade;
	[SerializeField] private GameObject m_popup_window_insufficient_dd;

	// variables
	private Collection m_collection;
	
	
    // mono overrides
	protected override void validity_checks ()
	{
	}
	
	protected override void button_hit_yes ()
	{
		if (m_collection == null)  // can be != null but still broken
		{
			Debug.LogError("m_collection is null");
			return;
		}
		
		// The price is a fixed constant, the same for every collection, and it is checked before
		// anything changes.
		if (State.has_enough_dozer_dollars(CollectionsManager.EXTRA_TIER_UNLOCK_COST))
		{			
			// create transaction string | do this before we take the dozer dollars
			string transaction = "";
			if (string.IsNullOrEmpty(m_collection.COLLECTION_TYPE))
			{
				Debug.LogError("can't create transaction string");
				transaction = "NULL";
			}
			else
			{
				transaction = "CollectionTier::" + m_collection.COLLECTION_TYPE;
			}
			
			State.spend_dozer_dollars(CollectionsManager.EXTRA_TIER_UNLOCK_COST, 
									  transaction);
			
			if (State.sound_script)
			{
				State.sound_script.play_menu_sfx("tier_upgrade");
			}

			// Tiers are unlocked only after the spend call, so the order is check, spend, unlock,
			// dismiss.
			m_collection.unlock_tiers();
			dismiss();			
		}
		else
		{
			hide ();
			show_insufficient_dozer_dollar_popup();
		}
	}
	
	protected override void button_hit_no ()
	{
		dismiss ();
	}
	
    protected override void on_dismiss_end ()
    {
        State.dozer_dollar_resource_bar_script.hide_resource_bar();
    }
	
	
	protected override void on_show_end ()
	{
		State.dozer_dollar_resource_bar_script.show_resource_bar();
		
		// m_animate_in is switched off each time a show completes.
		m_animate_in = false;
	}
	
	
	protected override void on_hide_end ()
	{
		State.dozer_dollar_resource_bar_script.hide_resource_bar();
	}

	protected override void handle_parameter (PopupWindowParam param)
	{
		base.handle_parameter (param);
		
		switch (param.get_type())
		{
		case PopupWindowParam.Type.Collection:
			if (param.get_object() is Collection)
			{
				register_collection(param.get_object() as Collection);
			}
			else
			{
				DebugManager.LogError("Collection param is not a collection");
			}
			break;
		}
	}
	
	// methods
	private void register_collection (Collection collection)
	{
		if (collection == null)
		{
			Debug.LogError("collection is null");
			return;
		}
		
		m_collection = collection;
		
		int number_sets_completed = m_collection.number_sets_completed();
		
		// The completed-set count is clamped twice: to DOZER_DOLLAR_TIER for the normal tier table
		// and to MAX_TIER for the extra table. For example, a count above MAX_TIER picks index
		// MAX_TIER, and a negative count picks index 0.
		int dozer_dollar_tier = Mathf.Clamp(number_sets_completed,
									   0,																																	 
									   Collection.DOZER_DOLLAR_TIER);
		
		int max_tier = Mathf.Clamp(number_sets_completed,
								   0,																																	 
								   Collection.MAX_TIER);
		
		
		// register on the texture
		if (State.collections_manager_script &&
			State.collections_manager_script.TEXTURE_LOCK_AND_TIERS 				!= null &&
			State.collections_manager_script.TEXTURE_LOCK_AND_TIERS[dozer_dollar_tier]	!= null && 
			State.collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA 			!= null && 
			State.collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[max_tier] != null)
		{
			// The display area and the after image both get the extra-tier texture.
			// show_insufficient_dozer_dollar_popup later reads the display area texture back, so
			// this must run first for that popup to get it.
			UnityHelper.set_texture(m_display_area_texture, 
									State.collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[max_tier]);
		
			UnityHelper.set_texture(m_before_upgrade,
									State.collections_manager_script.TEXTURE_LOCK_AND_TIERS[dozer_dollar_tier]);
			
			UnityHelper.set_texture(m_after_upgrade, 
									State.collections_manager_script.TEXTURE_LOCK_AND_TIERS_EXTRA[max_tier]);
		}
		else
		{
			Debug.LogError(this + ": something is null");
		}
	}
	
	
	private void show_insufficient_dozer_dollar_popup ()
	{
		if (m_collection == null)  // can be != null but still broken
		{
			Debug.LogError("m_collection is null");
			return;
		}
		
		if (m_display_area_texture == null)  // can be != null but still broken
		{
			Debug.LogError("m_display_area_texture is null");
			return;
		}
		
		// Without a popup manager the method returns quietly, before any param is created.
		if (State.popup_window_manager == null)
		{
			return;
		}
		
		// create texture param
		PopupWindowParam texture_param = ScriptableObject.CreateInstance<PopupWindowParam>();
		// The params built here are destroyed as soon as show_popup_window returns, so the popup
		// must read them inside that call.
		texture_param.init(PopupWindowParam.Type.DisplayTexture, 
						   UnityHelper.get_texture(m_display_area_texture));
		
		// create collections param
		PopupWindowParam collections_param = ScriptableObject.CreateInstance<PopupWindowParam>();
		collections_param.init(PopupWindowParam.Type.Collection, 
							   m_collection);

		// show the popup
		State.popup_window_manager.show_popup_window(m_popup_window_insufficient_dd,
													  new PopupWindowParam[] {texture_param,
						   													  collections_param});
		
		// destroy param
		Destroy(texture_param);
		Destroy(collections_param);
	}
}
