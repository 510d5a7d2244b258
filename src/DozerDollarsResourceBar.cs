/*
 * Shows or hides the coin and dozer-dollar counters depending on the current menu screen, and
 * shrinks each number's text as the value gets longer. Awake registers the script in State.
 * awake_dozer_dollar_resource_bar must run before any show or hide, because it records the
 * starting height and the coin text's scale and subscribes to Menus screen changes. Each screen
 * change then passes through set_resource_bar_for_screen to either show_resource_bar, which
 * refreshes both numbers from State, or hide_resource_bar.
 */
using UnityEngine;

public class DozerDollarsResourceBar : MonoBehaviour {
	[SerializeField]
	private TextMesh coin_amount_text;

	[SerializeField]
	private TextMesh dozer_dollars_amount_text;

	[SerializeField]
	private GameObject resource_bar;

	private float y_pos;
	private Vector3 m_original_coin_text_scale;
	
	public void Awake (){
		State.dozer_dollar_resource_bar_script = this;
	}

	/// <summary>
	/// hide_resource_bar moves the bar back to y_pos, and both text setters scale from
	/// m_original_coin_text_scale; until this method runs, both fields still hold zero values.
	/// </summary>
	public void awake_dozer_dollar_resource_bar (){
		y_pos = gameObject.transform.localPosition.y;
		m_original_coin_text_scale = coin_amount_text.transform.localScale;
		Menus.on_screen_change_event += on_screen_change_event;
	}
	
	public void start_dozer_dollar_resource_bar () {
	}

	public void show_resource_bar(){
		coin_amount_text.gameObject.active = true;
		dozer_dollars_amount_text.gameObject.active = true;
		resource_bar.active = true;
		
		update_resource_bar();
	}
	
	/// <summary>
	/// Does nothing while State.menus_script is unset; otherwise it reapplies the show or hide rule
	/// for the screen that is current now.
	/// </summary>
	public void refresh_resource_bar(){
		if(State.menus_script){
			set_resource_bar_for_screen(State.menus_script.get_screen());
		}
	}
	
	private void set_resource_bar_for_screen (ScreenType screen){
		
		if(should_show_resource_bar(screen)){
			show_resource_bar();
		}
		else {
			hide_resource_bar();
		}
	}
		
	private bool should_show_resource_bar(ScreenType screen){
		
		// Welcome and Shop show the bar only after dozer dollars are unlocked, the DozerDollars
		// screen always shows it, and every other screen hides it.
		if(State.is_dozer_dollars_unlocked()){
			if(screen == ScreenType.Welcome || screen == ScreenType.Shop){
				return true;
			}
		}
		
		if(screen == ScreenType.DozerDollars){
			return true;
			
		}
		return false;
	}
	
	public void hide_resource_bar(){
		
		// Puts the bar back at the height recorded in awake_dozer_dollar_resource_bar each time it
		// is hidden.
		TransformUtil.set_y_pos(gameObject.transform, y_pos);
		
		coin_amount_text.gameObject.active = false;
		
		dozer_dollars_amount_text.gameObject.active = false;
		
		resource_bar.active = false;
		

	}
	public void update_resource_bar(){
		set_coin_text(State.player_coins.ToString());
		set_DD_text(State.get_dozer_dollars().ToString());
	}
	
	private void set_coin_text(string text){
		
		// Four or fewer characters use the original scale.
		if(text.Length <= 4){
			coin_amount_text.transform.localScale = m_original_coin_text_scale;
		}
		else if(text.Length == 5){
			coin_amount_text.transform.localScale = m_original_coin_text_scale * 0.8f;
		}
		else if(text.Length == 6){
			coin_amount_text.transform.localScale = m_original_coin_text_scale * 0.7f;
		}
		else if(text.Length == 7){
			coin_amount_text.transform.localScale = m_original_coin_text_scale * 0.6f;
		}
		else if(text.Length > 7){
			coin_amount_text.transform.localScale = m_original_coin_text_scale * 0.5f;
		}
		
		coin_amount_text.text = text;
	}
	
	private void set_DD_text(string text){
		
		// Scales from the coin text's original scale, so both texts share one base size; e.g. 1234
		// gives 0.7 of it, and one or two digits all of it.
		if(text.Length <= 2){
			dozer_dollars_amount_text.transform.localScale = m_original_coin_text_scale;
		}
		else if(text.Length == 3){
			dozer_dollars_amount_text.transform.localScale = m_original_coin_text_scale * 0.9f;
		}
		else if(text.Length == 4){
			dozer_dollars_amount_text.transform.localScale = m_original_coin_text_scale * 0.7f;
		}
		else if(text.Length > 4){
			dozer_dollars_amount_text.transform.localScale = m_original_coin_text_scale * 0.45f;
		}
		
		dozer_dollars_amount_text.text = text;
	}
	
	private void on_screen_change_event(ScreenType screen_before_change, ScreenType screen_after_change, bool forced_transition){
		set_resource_bar_for_screen(screen_after_change);			
	}
	
}
