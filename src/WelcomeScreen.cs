using UnityEngine;

/// <summary>
/// Greets the player who comes back with the coins that regenerated while the game was away.
/// Leaving it goes back to the main screen, where the screen change shows a running sale or the
/// social screen.
/// </summary>
public class WelcomeScreen : MonoBehaviour
{
	[SerializeField] private TextMesh m_title_text;
	[SerializeField] private TextMesh m_coins_text;
	[SerializeField] private GameObject m_continue_button;

	private GameObject m_down_button = null;

	public void Awake()
	{
		State.welcome_screen_script = this;
		InputManager.on_game_object_touched_event += on_touched_event;
	}

	void OnDestroy()
	{
		InputManager.on_game_object_touched_event -= on_touched_event;
	}

	/// <summary>
	/// Runs after State's awake step, which decides whether this is a new player: a new player is
	/// welcomed, anyone else welcomed back.
	/// </summary>
	public void awake_welcome_screen()
	{
		m_title_text.text = State.is_new_player ? "Welcome!" : "Welcome Back!";
		gameObject.SetActiveRecursively(false);
	}

	public void start_welcome_screen()
	{
	}

	/// <summary>
	/// coins is what regenerated while away; full means the player was already at the regen limit,
	/// so none of them were added.
	/// </summary>
	public void Show_Welcome_Screen(int coins, bool full)
	{
		if (full)
		{
			m_coins_text.text = coins.ToString() + " Coins came in while you were away,\nbut your coins were already full.";
		}
		else
		{
			m_coins_text.text = "You got " + coins.ToString() + " Coins\nwhile you were away!";
		}
		gameObject.SetActiveRecursively(true);
		State.menus_script.set_screen(ScreenType.Welcome, false);
	}

	public void Update()
	{
		// Hides itself once another screen is current, for example after the hardware back button.
		if (State.menus_script.get_screen() != ScreenType.Welcome)
		{
			gameObject.SetActiveRecursively(false);
		}
	}

	private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
	{
		// A press is a touch that begins and ends on the continue button.
		if (touch_phase == TouchPhase.Began)
		{
			m_down_button = touched_object;
		}
		else if (touch_phase == TouchPhase.Ended && m_continue_button && touched_object == m_continue_button && m_down_button == m_continue_button)
		{
			gameObject.SetActiveRecursively(false);
			State.menus_script.set_screen(ScreenType.Main, false);
		}
	}
}
