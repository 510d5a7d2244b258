/*
 * Provides the shared lifecycle for popup windows. init registers the popup with the manager,
 * prepares the TransitionAnimation and passes each parameter to handle_parameter, which derived
 * popups extend. show and hide switch the object's active state and notify the manager so it can
 * update the background blocker. dismiss either animates out, in which case TransitionAnimation
 * destroys the object, or destroys it at once; OnDestroy then unregisters it and runs
 * on_dismiss_end. init must run before show, because init records the original scale that show
 * uses when it skips the intro animation.
 */
using UnityEngine;

public class PopupWindowBase : MonoBehaviour
{
	// Fields.
	[SerializeField] TextMesh m_display_text_textmesh;
	[SerializeField] TransitionAnimation m_transition_animation;
	/// <summary>
	/// Checked by show; when false, the popup snaps to its original scale and the parent's origin
	/// instead of growing in.
	/// </summary>
	[SerializeField] protected bool m_animate_in = true;
	[SerializeField] protected bool m_animate_out = true;


	virtual protected void validity_checks()
	{ /* Implement in each derivative. */ }

	/// <summary>
	/// Registration happens before the parameters are handled, so the manager can see the popup
	/// while parameter handling is still logging errors. A null array skips parameter handling
	/// entirely.
	/// </summary>
	public void init(PopupWindowParam[] p)
	{
		validity_checks();

		// Register with manager.
		if (State.popup_window_manager)
		{
			State.popup_window_manager.on_popup_window_created_event(this);
		}

		// Initialize transition animation.
		if (m_transition_animation)
		{
			m_transition_animation.init();
		}

		// Handle parameters.
		if (p != null)
		{
			handle_all_parameters(p);
		}
	}

	/// <summary>
	/// on_dismiss_end runs here rather than in dismiss, so it fires after every destruction: an
	/// immediate Destroy, the Destroy at the end of the out-animation, or any other teardown. The
	/// manager has already dropped this popup from its list by the time the hook runs.
	/// </summary>
	public void OnDestroy()
	{
		// Unregister from manager.
		if (State.popup_window_manager)
		{
			State.popup_window_manager.on_popup_window_destroyed_event(this);
		}

		on_dismiss_end();
	}

	/// <summary>
	/// Returning false tells the manager the touch was not consumed, so it goes on to offer the
	/// touch to the next registered popup.
	/// </summary>
	virtual public bool button_up_popup_window(GameObject touched_object)
	{
		Debug.LogError("this is a virtual function");
		return false;
	}

	public bool is_popup_animating()
	{
		if (m_transition_animation)
		{
			return m_transition_animation.is_popup_animating();
		}

		return false;
	}

	/// <summary>
	/// The object is activated before the manager is notified, because the manager's blocker update
	/// only counts popups whose gameObject is active.
	/// </summary>
	public void show()
	{
		on_show_start();

		gameObject.SetActiveRecursively(true);

		if (State.popup_window_manager)
		{
			State.popup_window_manager.on_popup_window_shown_event();
		}

		if (m_animate_in)
		{
			if (m_transition_animation)
			{
				m_transition_animation.animate_in();
			}
		}
		else if (m_transition_animation)
		{
			m_transition_animation.restore_original_size();
		}

		on_show_end();
	}

	virtual protected void on_show_start()
	{ }

	virtual protected void on_show_end()
	{ }

	/// <summary>
	/// on_dismiss_start runs on both paths; on the animated path the object lives until the
	/// coroutine finishes.
	/// </summary>
	public void dismiss()
	{
		on_dismiss_start();

		// An inactive popup cannot run coroutines, so hidden popups are destroyed directly, as are
		// popups with no TransitionAnimation to animate out.
		if (m_animate_out && gameObject.active && m_transition_animation)
		{
			if (m_transition_animation)
			{
				m_transition_animation.animate_out();
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}

	virtual protected void on_dismiss_start()
	{ }

	virtual protected void on_dismiss_end()
	{ }

	/// <summary>
	/// Unlike dismiss, the popup stays registered, so the manager's show_last_popup can bring it
	/// back later.
	/// </summary>
	public void hide()
	{
		on_hide_start();

		gameObject.SetActiveRecursively(false);

		if (State.popup_window_manager)
		{
			State.popup_window_manager.on_popup_window_hidden_event();
		}

		on_hide_end();
	}

	virtual protected void on_hide_start()
	{ }

	virtual protected void on_hide_end()
	{ }

	/// <summary>
	/// Null entries are skipped, so callers may pass sparse arrays.
	/// </summary>
	protected void handle_all_parameters(PopupWindowParam[] p)
	{
		if (p.Length <= 0)
		{
			return;
		}

		for (int n = 0; n < p.Length; ++n)
		{
			if (!p[n])
			{
				continue;
			}

			handle_parameter(p[n]);
		}
	}

	/// <summary>
	/// Parameter types not listed here, such as PuzzleBoard or ExternalUrl, fall through silently;
	/// derived overrides call this first and then handle their own types.
	/// </summary>
	virtual protected void handle_parameter(PopupWindowParam param)
	{
		switch (param.get_type())
		{
			case PopupWindowParam.Type.DisplayTexture:
				if(param.get_object() is Texture2D)
				{
					load_display_texture(param.get_object() as Texture2D);
				}
				else
				{
					DebugManager.LogError("DisplayTexture param is not a texture 2D");
				}
				break;
			case PopupWindowParam.Type.DisplayObject:
				if (param.get_object() is GameObject)
				{
					load_display_gameobject(param.get_object() as GameObject);
				}
				else
				{
					DebugManager.LogError("DisplayObject param is not a game object");
				}
				break;
			case PopupWindowParam.Type.TextMain:
				if (param.get_object() is string)
				{
					set_display_text(param.get_object() as string);
				}
				else
				{
					DebugManager.LogError("TextMain param is not a string");
				}
				break;
			case PopupWindowParam.Type.TransitionStart:
				if(param.get_object() is Transform)
				{
					// Only the transform's localPosition is copied, and TransitionAnimation later
					// assigns it as the popup's own localPosition.
					set_start_position((param.get_object() as Transform).localPosition);
				}
				else
				{
					DebugManager.LogError("TransitionStart param is not a transform");
				}
				break;
			case PopupWindowParam.Type.TransitionEnd:
				if(param.get_object() is Transform)
				{
					set_end_position((param.get_object() as Transform).localPosition);
				}
				else
				{
					DebugManager.LogError("TransitionEnd param is not a transform");
				}
				break;
			// Default is the value a PopupWindowParam keeps when its init was never called.
			case PopupWindowParam.Type.Default:
				DebugManager.LogError(gameObject.name + ": object not initialized");
				break;
		}
	}

	/// <summary>
	/// Rejects null and empty strings, so this path cannot clear the text.
	/// </summary>
	protected void set_display_text(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			Debug.LogError(gameObject.name + ": text is IsNullOrEmpty");
			return;
		}

		if (!m_display_text_textmesh)
		{
			Debug.LogError(gameObject.name + ": m_display_text_textmesh is null");
			return;
		}

		m_display_text_textmesh.text = text;
	}

	void set_start_position(Vector3 pos)
	{
		if (!m_transition_animation)
		{
			Debug.LogError(gameObject.name + ": m_transition_animation is null");
			return;
		}

		m_transition_animation.set_start_position(pos);
	}

	void set_end_position(Vector3 pos)
	{
		if (!m_transition_animation)
		{
			Debug.LogError(gameObject.name + ": m_transition_animation is null");
			return;
		}

		m_transition_animation.set_end_position(pos);
	}

	/// <summary>
	/// Uses the first DisplayTextureArea found on this object or its children.
	/// </summary>
	void load_display_texture(Texture2D texture)
	{
		if (!texture)
		{
			Debug.LogError("texture is null");
			return;
		}

		DisplayTextureArea area = GetComponentInChildren<DisplayTextureArea>();
		if (!area)
		{
			Debug.LogError(gameObject.name + ": couldn't set texture " + texture.name);
			return;
		}

		area.create_display_texture(texture);
	}

	void load_display_gameobject(GameObject game_object)
	{
		if (!game_object)
		{
			Debug.LogError("game_object is null");
			return;
		}

		RotatingObject area = GetComponentInChildren<RotatingObject>();
		if (!area)
		{
			Debug.LogError(gameObject.name + ": couldn't create object " + game_object.name);
			return;
		}

		area.create_display_object(game_object);
	}
}
