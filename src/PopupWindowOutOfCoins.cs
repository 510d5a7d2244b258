/*
 * Runs a popup shown when the player is out of coins. Its close button dismisses it, the free
 * button opens an offers screen, and the buy button hides it and opens the Shop. Awake subscribes
 * to regen-timer and coin events and sends an analytics event; on_dismiss_end unsubscribes. The
 * timer text feeds the display text, and any positive coin amount dismisses the popup.
 */
using UnityEngine;

public class PopupWindowOutOfCoins : PopupWindowBase
{
	// Fields.
	[SerializeField] GameObject m_close_button;
	[SerializeField] GameObject m_free_button;
	[SerializeField] GameObject m_buy_button;

	// member variables.
	static int 	s_flurry_stat_num_times_popup_opened_this_session = 0;
	/// <summary>
	/// These statics persist across instances for the session; a zero timestamp means no earlier
	/// open, so the first open reports an elapsed time of 0. Example: opens at 30 s and 75 s report
	/// counts 1 and 2, and elapsed times 0 and 45.
	/// </summary>
	static float	s_flurry_stat_time_since_last_popup = 0.0f;

	static string DISPLAY_TIMER_PREFIX  = "00: ";


	public PopupWindowOutOfCoins()
	{ }

	public void Awake()
	{
		sGame.regen_timer_update_event += on_regen_timer_text_update;
		Pan_Player.on_coin_updated_event += on_gold_coin_amount_update;

		float elapsed_time = 0.0f;
		if (!MathHelper.is_zero(s_flurry_stat_time_since_last_popup))
		{
			elapsed_time = Time.time - s_flurry_stat_time_since_last_popup;
		}
		s_flurry_stat_num_times_popup_opened_this_session++;
		FlurryData.send_flurry_event("OutOfCoinsPopup::Opened",
									 "NumberOfTimesOpenedThisSession", s_flurry_stat_num_times_popup_opened_this_session.ToString(),
									 "ElapsedTimeSinceLastOpenedThisSession", elapsed_time.ToString());
		s_flurry_stat_time_since_last_popup = Time.time;
	}

	/// <summary>
	/// Unsubscribing here, from OnDestroy, stops the destroyed popup from receiving timer and coin
	/// callbacks.
	/// </summary>
	protected override void on_dismiss_end()
	{
		sGame.regen_timer_update_event -= on_regen_timer_text_update;
		Pan_Player.on_coin_updated_event -= on_gold_coin_amount_update;
	}

	public override bool button_up_popup_window(GameObject touched_object)
	{
		if (touched_object == m_close_button)
		{
			close_button_hit();
			return true;
		}

		if (touched_object == m_free_button)
		{
			free_button_hit();
			return true;
		}

		if (touched_object == m_buy_button)
		{
			buy_button_hit();
			return true;
		}

		return false;
	}

	protected override void validity_checks()
	{ /* Implemented in derived class. */ }

	void close_button_hit()
	{
        FlurryData.send_flurry_event("OutOfCoinsPopup::ClosedButtonPressed",
                                     "ClosedButtonPressed", "ClosedButtonPressed");
        dismiss();
	}

	void buy_button_hit()
	{
        FlurryData.send_flurry_event("OutOfCoinsPopup::BuyCoinsButtonPressed",
                                     "BuyCoinsButtonPressed", "BuyCoinsButtonPressed");
        m_animate_out = false;
		// hide keeps the popup registered, so the manager re-shows it when the screen goes from
		// Shop back to Main.
		hide();
		State.menus_script.set_screen(ScreenType.Shop, false);
		m_animate_out = true;
	}

	void free_button_hit()
	{
        FlurryData.send_flurry_event("OutOfCoinsPopup::FreeCoinsButtonPressed",
                                     "FreeCoinsButtonPressed", "FreeCoinsButtonPressed");
        State.tapjoy_script.show_offers();
	}

	void on_regen_timer_text_update(string text)
	{
		set_display_text(DISPLAY_TIMER_PREFIX + text);
	}

	/// <summary>
	/// Zero or negative amounts leave the popup open.
	/// </summary>
	void on_gold_coin_amount_update(int new_amount)
	{
		if (new_amount > 0)
		{
			dismiss();
		}
	}
}
