/*
 * Tracks live popups in creation order, spawns popup prefabs at a centre anchor and passes them
 * their parameters. It offers touch releases to the popups in turn and keeps a background blocker
 * active while any popup is active. Popups register themselves in init and unregister in
 * OnDestroy. dismiss_all sets a flag that blocks new shows until the list is empty. Screen changes
 * either dismiss every popup (forced) or re-show the newest popup when returning from certain
 * screens. Awake publishes the instance; awake_popup_window_manager must then run to colour the
 * blocker and subscribe to screen changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupWindowManager : MonoBehaviour
{
	// Fields.
	[SerializeField] Transform m_display_location_center;
	[SerializeField] GameObject m_background_blocker;

	// Member variables.
	List<PopupWindowBase> m_popup_windows_in_play = new List<PopupWindowBase>();
	/// <summary>
	/// Set by dismiss_all_popup_windows and cleared only when the last registered popup is
	/// destroyed; while it is set, show_popup_window and show_last_popup do nothing.
	/// </summary>
	bool m_dismissing_all_popups = false;


	public void Awake()
	{
		// Assign this as a static so given world scripts can access this.
		State.popup_window_manager = this;
	}

	// --------------------------------------------------
	// This is to be called by Start() in State.cs.
	// --------------------------------------------------
	public void awake_popup_window_manager()
	{
		// Sets the blocker material to opaque black on each of the three colour properties.
		m_background_blocker.renderer.material.SetColor("_Color", new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
		m_background_blocker.renderer.material.SetColor("_SpecColor", new Vector4(0.0f, 0.0f, 0.0f, 1.0f));
		m_background_blocker.renderer.material.SetColor("_Emission", new Vector4(0.0f, 0.0f, 0.0f, 1.0f));

		Menus.on_screen_change_event += on_screen_change_event;
	}

	public void start_popup_window_manager()
	{ }

	public void show_popup_window(GameObject popup_prefab)
	{
		show_popup_window(popup_prefab, null);
	}

    /// <summary>
    /// The steps are: instantiate at the anchor's pose, reparent while keeping scale, then init,
    /// which registers the popup and applies the parameters, then show.
    /// </summary>
    public void show_popup_window(GameObject popup_prefab, params PopupWindowParam[] parameters)
	{
		if (m_dismissing_all_popups)
		{
			Debug.LogWarning("show_popup_window() is blocked by dismiss_all_popup_windows()");
			return;
		}

		if (!popup_prefab)
		{
			Debug.LogError("popup_prefab is null");
			return;
		}

		if (!m_display_location_center)
		{	// when testing in state.unity popup scene, this will be null.
			return;
		}

		GameObject popup = (GameObject)Instantiate(popup_prefab, m_display_location_center.position, m_display_location_center.rotation);
		if (!popup)
		{
			Debug.LogError(popup_prefab.name + " instantiate failed");
			return;
		}

		UnityHelper.set_parent_preserve_scale(popup.transform, m_display_location_center);

		PopupWindowBase popup_base = popup.GetComponent<PopupWindowBase>();
		if (!popup_base)
		{
			Debug.LogError(popup.gameObject.name + ": no PopupWindowBase component");
			return;
		}

		popup_base.init(parameters);
		popup_base.show();
	}

	void register_popup(PopupWindowBase popup)
	{
		if (!popup)
		{
			return;
		}

		m_popup_windows_in_play.Add(popup);
	}

	void unregister_popup(PopupWindowBase popup)
	{
		if (!popup)
		{
			return;
		}

		m_popup_windows_in_play.Remove(popup);
	}

	/// <summary>
	/// The flag stays set after this returns, because animating popups remain registered until
	/// their coroutines destroy them.
	/// </summary>
	public void dismiss_all_popup_windows()
	{
		if (m_popup_windows_in_play.Count == 0)
		{
			return;
		}
		m_dismissing_all_popups = true;
		foreach (PopupWindowBase popup in m_popup_windows_in_play)
		{
			popup.dismiss();
		}
	}

	/// <summary>
	/// Popups are asked in creation order, and the first one that consumes the touch stops the
	/// search.
	/// </summary>
	public bool button_up_popup_window_manager(GameObject touched_object)
	{
		foreach (PopupWindowBase popup in m_popup_windows_in_play)
		{
			if (popup.button_up_popup_window(touched_object))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Picks the last list entry, the newest popup still registered, and shows it even if it is
	/// already active.
	/// </summary>
	public void show_last_popup()
	{
		if (m_dismissing_all_popups)
		{
			return;
		}

		if (m_popup_windows_in_play.Count <= 0)
		{
			return;
		}

		PopupWindowBase popup = m_popup_windows_in_play[(m_popup_windows_in_play.Count - 1)];
		if (!popup)
		{
			return;
		}

		popup.show();
	}

	/// <summary>
	/// The blocker is active exactly when at least one registered popup's gameObject is active.
	/// </summary>
	void update_background_blocker()
	{
		bool show_blocker = false;
        foreach (PopupWindowBase popup in m_popup_windows_in_play)
        {
            if (popup.gameObject.active)
            {
                show_blocker = true;
                break;
            }
        }

		if (m_background_blocker)
		{
			m_background_blocker.SetActiveRecursively(show_blocker);
		}
	}

	public void on_popup_window_shown_event()
	{
		update_background_blocker();
	}

	public void on_popup_window_hidden_event()
	{
		update_background_blocker();
	}

	/// <summary>
	/// The popup is unregistered before the blocker is recomputed, so a destroyed popup no longer
	/// keeps the blocker up.
	/// </summary>
	public void on_popup_window_destroyed_event(PopupWindowBase popup_window)
	{
		unregister_popup(popup_window);
		update_background_blocker();
		if (m_dismissing_all_popups && (m_popup_windows_in_play.Count == 0))
		{
			m_dismissing_all_popups = false;
		}
	}

	public void on_popup_window_created_event(PopupWindowBase popup_window)
	{
		register_popup(popup_window);
	}

	public bool is_popup_window_showing()
	{
		foreach (PopupWindowBase popup in m_popup_windows_in_play)
		{
			if (popup.gameObject.active)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A forced change dismisses everything. Otherwise, returning from DozerDollars to Puzzle or
	/// Prize, or from Shop to Main, re-shows the popup that was hidden before leaving.
	/// </summary>
	void on_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition)
	{
		if (forced_transition)
		{
			dismiss_all_popup_windows();
		}
		else
		{
			if (screen_before_change == ScreenType.DozerDollars)
			{
				if ((screen_after_change == ScreenType.Puzzle) || (screen_after_change == ScreenType.Prize))
				{
					show_last_popup();
				}
			}

			if ((screen_before_change == ScreenType.Shop) && (screen_after_change == ScreenType.Main))
			{
				show_last_popup();
			}
		}
	}
}
