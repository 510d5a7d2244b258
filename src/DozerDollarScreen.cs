using UnityEngine;


/// <summary>
/// Premium currency purchase screen; tracks a press as touch down and up on the same button, with
/// cancel when the finger slides off.
/// </summary>
public class DozerDollarScreen : MonoBehaviour {	
	
	[SerializeField]
	private GameObject dd_5_button;
	[SerializeField]
	private GameObject dd_30_button;
	[SerializeField]
	private GameObject dd_100_button;
	[SerializeField]
	private GameObject dd_back_button;
	
	[SerializeField]
	private GameObject m_screen;
	
	private GameObject m_down_button = null;
	private bool m_original_button_cancelled = false;
	
	/// <summary>
	/// Static so the screen to return to survives across instances; it is captured on each show.
	/// </summary>
	private static ScreenType s_return_screen = ScreenType.Main;
	
	public void Awake (){
		State.dozer_dollar_screen_script = this;
		InputManager.on_game_object_touched_event += on_touched_event;
	}
	
	private void validity_checks (){
		
	}
	
	public void awake_dozer_dollar_screen (){
		validity_checks();
	}
	
	public void start_dozer_dollar_screen (){
		
	}
	
	public void show_screen (){
		// Must be read before set_screen below changes the current screen, or back would return to
		// this screen.
		s_return_screen = State.menus_script.get_screen();
		m_screen.SetActiveRecursively(true);
		State.menus_script.set_screen(ScreenType.DozerDollars, false);
	}
	
	public void Update (){
		// Deactivates itself whenever another screen becomes current, so it needs no explicit
		// close path besides back.
		if(State.menus_script.get_screen() != ScreenType.DozerDollars){
			gameObject.SetActiveRecursively(false);
			return;
		}
	}
	
	private void on_touched_event (GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase) {
		
		if(touched_object == null){
			return;
		}
			
		if(touch_phase == TouchPhase.Began){
			m_down_button = touched_object;
			//This is the touch down event.
			Button_Down(touched_object);	
		}
		else if(touch_phase == TouchPhase.Ended){
			
			//This is the touch up event.
			if(touched_object == m_down_button){
				//If the touched object is the same as the original button, then we have pressed it.
				Button_Up(touched_object);
			}
			else{
				//If the touched object is not the same as the original button, then we cancel the original button.
				Button_Cancel(m_down_button);
			}
			//Another possibility exist where we touch down on an object and the touch up on another object that we haven't touched down.
			//in that case, we do not want to send Button Down event and Button Up causing two different buttons to be pressed..
			//Therefore, for simplicity, we simply ignore the event in that case.
		}
		else{
			
			// Moved or stationary phases: sliding off the pressed button cancels it once, sliding
			// back on re-arms it.
			if(touched_object != m_down_button){
				//If the touched object is not the same as the original button,
				//and the button have not been cancelled
				if(m_original_button_cancelled == false){
					//we send a Cancel message to the button that had a touch down event.
		         	Button_Cancel(m_down_button);	
				}
			}
			else{
				//If the touched_object is the same as the down_object,
				//And the button was cancelled
				if(m_original_button_cancelled == true){ 
					
					//Then the button should get a down message again.
					Button_Down(touched_object);
				}
			}
		}
	}
	
	//This function is used to send a Button Down call.
	private void Button_Down(GameObject touched_object){
		if(touched_object == null){
			return;
		}
		
		//Status is set to false, meaning the button have not been cancelled.
		m_original_button_cancelled = false;
	}
	
	//This function is used to send the Button Canceled call.
	private void Button_Cancel(GameObject touched_object){
		if(touched_object == null){
			return;
		}
		
		//Status is set to true, meaning the button have been cancelled.
		m_original_button_cancelled = true;
	}
	
	//This function is used to send the Button Up call.
	private void Button_Up(GameObject touched_object){
		if(touched_object == null){
			return;
		}

		// Marks the press as consumed, so a further move over the same object re-sends a down.
		Button_Cancel(touched_object);
		if(touched_object == dd_back_button){
			gameObject.SetActiveRecursively(false);
			State.menus_script.set_screen(s_return_screen, false);
		}
		else if(touched_object == dd_5_button){
			// Purchases and their analytics events are skipped entirely when no purchase handler
			// is registered.
			if(State.IAP_script){
				State.IAP_script.purchase_item(PurchaseType.DozerDollarsTier1);
				// Name followed by one key and value pair, the shape the string array overload
				// expects.
				FlurryData.send_flurry_event(new string[]{"ShopButtonPressedEvent",
														"5dozerDollars",
														"5dozerDollars"});
			}
		}
		else if(touched_object == dd_30_button){
			if(State.IAP_script){
				State.IAP_script.purchase_item(PurchaseType.DozerDollarsTier2);
				FlurryData.send_flurry_event(new string[]{"ShopButtonPressedEvent",
														"30dozerDollars",
														"30dozerDollars"});
			}
		}
		else if(touched_object == dd_100_button){
			if(State.IAP_script){
				State.IAP_script.purchase_item(PurchaseType.DozerDollarsTier3);
				FlurryData.send_flurry_event(new string[]{"ShopButtonPressedEvent",
														"100dozerDollars",
														"100dozerDollars"});
			}
		}
	}
}
