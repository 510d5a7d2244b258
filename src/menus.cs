/*
 * Drives the game's menu layer: it turns touch events into button presses, moves between screens,
 * and handles the back and menu hardware keys and the quit flow. InputManager touch events go to
 * on_touched_event, which tracks one pressed object and routes to Button_Down, Button_Cancel or
 * Button_Up. Button_Up dispatches each known button to shop purchases, screen changes, puzzle and
 * prize screens or popups. set_screen slides the TRANS_MENUS root to a fixed x for each screen and
 * raises on_screen_change_event. Other scripts reach this instance through State.menus_script, and
 * awake_menus and start_menus are called from outside after Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

// keep track of what on screen when
public enum ScreenType                      { Main, Puzzle, Prize, Welcome, Shop, Menu, Info, Quit, DozerDollars, MoreGames, None }

public class Menus : MonoBehaviour
{
    /// <summary>
    /// Raised by set_screen with the previous screen, the new screen and the forced flag, before
    /// m_current_screen is updated.
    /// </summary>
    public static event Action<ScreenType, ScreenType, bool> on_screen_change_event;

    /// <summary>
    /// Used only on iOS by reposition_coin_shop_buttons: these are the x positions used when both
    /// buttons are placed side by side.
    /// </summary>
    private const float REMOVE_ADS_BUTTON_OFFSET_X    = 0.06496569f;
    private const float DOZER_DOLLAR_BUTTON_OFFSET_X  = -0.07005899f;
    /// <summary>
    /// The puzzle screen opens from the Prize screen only at this progression level or above,
    /// unless PuzzleManager.m_ignore_requirements is set.
    /// </summary>
    private const int PUZZLE_UNLOCK_LEVEL             = 5;
    /// <summary>
    /// When false, Update never shows the idle interstitial; toggled through
    /// enable_idle_interstitial.
    /// </summary>
    private bool m_idle_interstitial_enabled          = true;

    // screen positions
    private static float POS_X_MAIN                     = 0.0f;
    /// <summary>
    /// Each screen has its own x position, and set_screen moves TRANS_MENUS so that screen's panel
    /// sits at the shown spot; Main sits at 0.
    /// </summary>
    private static float POS_X_PUZZLE                   = -10.0f;
    private static float POS_X_PRIZE                    = -5.0f;
    private static float POS_X_WELCOME                  = 5.0f;
    private static float POS_X_SHOP                     = 10.0f;
    private static float POS_X_MENU                     = 15.0f;
    private static float POS_X_INFO                     = 20.0f;
    private static float POS_X_QUIT                     = 25.0f;
    private static float POS_X_DOZER_DOLLARS            = 30.0f;
    private static float POS_X_MORE_GAMES               = 35.0f;

    [SerializeField] public GameObject OBJ_B_SHAKE;
    [SerializeField] public GameObject OBJ_B_SHAKE_COLLIDER;
    [SerializeField] public GameObject OBJ_B_MENU;
    [SerializeField] public Transform  TRANS_CAMERA;
    [SerializeField] public Transform  TRANS_MENUS;
    [SerializeField] public GameObject OBJ_FREE_COINS;
    [SerializeField] public GameObject OBJ_B_IAP_OPEN_SHOP;
    [SerializeField] public GameObject OBJ_B_IAP_TIER_01_COINS;
    [SerializeField] public GameObject OBJ_B_IAP_TIER_02_COINS;
    [SerializeField] public GameObject OBJ_B_IAP_TIER_03_COINS;
    [SerializeField] public GameObject OBJ_B_IAP_TIER_04_COINS;
    [SerializeField] private GameObject m_iap_remove_ads_button;
    [SerializeField] public GameObject OBJ_B_PRIVACY_POLICY;
    [SerializeField] public GameObject OBJ_B_GET_DD;
    [SerializeField] public GameObject OBJ_B_IAP_BACK;
    [SerializeField] public GameObject OBJ_B_PRIZES;
    [SerializeField] public GameObject OBJ_B_GO_TO_PRIZE_SCREEN;
    [SerializeField] public GameObject OBJ_B_PRIZES_SCREEN_BACK;
    [SerializeField] public GameObject OBJ_B_GO_TO_PUZZLE_SCREEN;
    [SerializeField] public GameObject OBJ_B_PUZZLE_SCREEN_BACK;
    /// <summary>
    /// True while the quit popup is up; Button_Up and hardware_menu_button ignore input then, and
    /// the quit coroutine quits unless this is cleared within five seconds.
    /// </summary>
    private bool m_quitting_popup                   = false;
    /// <summary>
    /// Stops a second quit countdown from starting while one is already running.
    /// </summary>
    private bool m_quitting_timer_running           = false;
    [SerializeField] private GameObject OBJ_DARKENED_EXIT;
    [SerializeField] public GameObject OBJ_B_EXIT_NO;
    [SerializeField] public Renderer   OBJ_B_EXIT_NO_RENDERER;
    [SerializeField] public GameObject OBJ_B_EXIT_YES;
    [SerializeField] public Renderer   OBJ_B_EXIT_YES_RENDERER;
    [SerializeField] public TextMesh   TEXT_FULL_REGEN;
    [SerializeField] public GameObject OBJ_TUTORIAL_COIN_PROMPT;

    /// <summary>
    /// Set by Button_Cancel and cleared by Button_Down, so a finger that slides off a button
    /// cancels it once and re-presses it if it slides back on.
    /// </summary>
    private bool       m_original_button_cancelled = false;
    /// <summary>
    /// The object that received the most recent TouchPhase.Began; later phases compare against it
    /// to decide between release and cancel.
    /// </summary>
    private GameObject m_down_button               = null;

    [SerializeField] private GameObject m_iap_sale_popup_window;
    [SerializeField] private GameObject m_puzzle_screen_locked_popup_window;

    private ScreenType m_current_screen   = ScreenType.Main;
    /// <summary>
    /// Holds the time of the latest user_is_quitting call; until then it is the time this component
    /// was created.
    /// </summary>
    private DateTime   m_quit_time        = DateTime.Now;
    [SerializeField] private SocialScreen m_social_screen;
    /// <summary>
    /// Time.time of the last touch or explicit reset; Update compares against it to detect idling.
    /// </summary>
    private float      m_last_input_time  = 0;
    
    public void Awake()
    {
        // Registers this instance globally so other scripts can call it before or after it
        // subscribes below.
        State.menus_script = this;
        AdSystem.remove_ads_purchased_event += on_remove_ads_purchased_event;
        InputManager.on_game_object_touched_event += on_touched_event;
    }

    private void validity_checks()
    {
    }

    public void awake_menus()
    {
        validity_checks();

        // Picks a game speed and physics step per platform and device generation; generations not
        // listed keep the current Time.fixedDeltaTime.
        int device_generation = Utility.device_generation;

        if(Platforms.platform == Platform.iOS)
        {
            // On iOS only generation 2 runs at 0.85; every other generation runs at 0.90.
            if(device_generation == 2)
            {
                State.unpaused_game_speed = 0.85f;
            }
            else
            {
                State.unpaused_game_speed = 0.90f;
            }
            // Time.timeScale is applied here on iOS and on Windows only; Android keeps whatever
            // speed was already set.
            Time.timeScale = State.unpaused_game_speed;
            
            if(device_generation == 1)
            {
                Time.fixedDeltaTime = 0.031f;
            }
            else if(device_generation == 2)
            {
                Time.fixedDeltaTime = 0.030f;
            }
            else if(device_generation == 3)
            {
                Time.fixedDeltaTime = 0.027f;
            }
            else if(device_generation == 4)
            {
                Time.fixedDeltaTime = 0.025f;
            }
        }
        else if(Platforms.platform == Platform.Android)
        {
            // Android changes only the physics step: 0.026 for generation 3 and 0.024 for every
            // other generation.
            if(device_generation == 3)
            {
                Time.fixedDeltaTime = 0.026f;
            }
            else
            {
                Time.fixedDeltaTime = 0.024f;
            }
        }
        else if(Platforms.platform == Platform.Windows)
        {
            // On Windows, generation 1 gets 0.74, generation 2 gets 0.81 and anything else gets
            // 0.9; the step then falls from 0.030 to 0.024 as the generation rises.
            if(device_generation == 1)
            {
                State.unpaused_game_speed = 0.74f;
            }
            else if(device_generation == 2)
            {
                State.unpaused_game_speed = 0.81f;
            }
            else
            {
                State.unpaused_game_speed = 0.9f;
            }
            Time.timeScale = State.unpaused_game_speed;

            if(device_generation == 1)
            {
                Time.fixedDeltaTime = 0.030f;
            }
            else if(device_generation == 2)
            {
                Time.fixedDeltaTime = 0.029f;
            }
            else if(device_generation == 3)
            {
                Time.fixedDeltaTime = 0.028f;
            }
            else if(device_generation >= 4)
            {
                Time.fixedDeltaTime = 0.024f;
            }
        }

        // Starts the idle timer from now, so the idle interstitial is not due right after setup.
        touch_last_input_time();
    }

    public DateTime get_quit_time()
    {
        return m_quit_time;
    }

    public void touch_last_input_time()
    {
        m_last_input_time = Time.time;
    }

    public float get_last_input_time()
    {
        return m_last_input_time;
    }

    public void start_menus()
    {
        // A higher renderQueue draws later, so the shake button at 12000 draws over the two back
        // buttons at 9000.
        OBJ_B_PUZZLE_SCREEN_BACK.renderer.material.renderQueue = 9000;
        OBJ_B_PRIZES_SCREEN_BACK.renderer.material.renderQueue = 9000;
        OBJ_B_SHAKE.renderer.material.renderQueue = 12000;

        if(Platforms.platform == Platform.iOS)
        {
            // On iOS the Dozer Dollars button is shown only once it is unlocked, and the call also
            // lays out the coin shop buttons.
            activate_DD_button(State.is_dozer_dollars_unlocked());
            
            if(Platforms.isAmazon)
            {
                // When Platforms.isAmazon is set, the free coins button is destroyed, so later
                // comparisons against OBJ_FREE_COINS cannot match.
                Destroy(OBJ_FREE_COINS);
            }
        }
        else
        {
            // Off iOS the Dozer Dollars button is centred at x 0, and reposition_coin_shop_buttons
            // does nothing there.
            TransformUtil.set_x_pos(OBJ_B_GET_DD.transform, 0.0f);
        }
    }

    public void Offline_Multasking_Coin_Regeneration()
    {
        // Awards coins for time spent away: elapsed minutes since the saved "logoff_time" are
        // divided by the minutes-per-coin rate and truncated; a missing key falls back to now,
        // giving zero.
        DateTime time = TimeUtility.get_date_from_key("logoff_time", DateTime.Now);

        TimeSpan span = DateTime.Now.Subtract(time);

        int regen_coins = (int)(span.TotalMinutes / State.get_bonus_offline_minutes_per_coin());

        int regen_limit = State.state_script.get_regen_limit();

        // A negative span, such as after the device clock moved back, is clamped so no coins are
        // removed.
        if (regen_coins < 0)
        {
            regen_coins = 0;
        }

        // Captured before any coins are added, so the welcome screen can tell that the player was
        // already at or above the limit.
        bool full = (State.player_coins >= regen_limit);

        if (regen_coins > 0 && State.player_coins < regen_limit)
        {
            // Caps the award at the limit; for example 95 minutes at 10 minutes per coin gives 9
            // coins, but with 45 coins and a limit of 50 only 5 are added.
            if (State.player_coins + regen_coins > regen_limit)
            {
                regen_coins = regen_limit - State.player_coins;
            }

            State.pan_player_script.add_coin_to_player(regen_coins, true);
        }

        if (regen_coins > 0)
        {
            // Runs even when nothing was added because the player was full; the screen then gets
            // the uncapped count together with full set to true.
            State.welcome_screen_script.Show_Welcome_Screen(regen_coins, full);
        }
    }

    public void Update()
    {
        float time_since_last_touch = Time.time - get_last_input_time();

        // Checked every frame, so after IDLE_INTERSTITIAL_TIME seconds without touches the
        // condition holds on each frame until a touch or enable_idle_interstitial resets the
        // timer.
        if(m_idle_interstitial_enabled && time_since_last_touch >= AdSystem.IDLE_INTERSTITIAL_TIME && State.ad_system_script)
        {
            State.ad_system_script.show_idle_interstitial();
        }
    }

    private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
    {
        // A touch begins on one object; that object is remembered and shown pressed.
        if(touch_phase == TouchPhase.Began)
        {
            m_down_button = touched_object;
            Button_Down(touched_object);
        }
        else if(touch_phase == TouchPhase.Ended)
        {
            // A release counts as a tap only on the same object it began on; releasing elsewhere
            // cancels the original press instead.
            if(touched_object == m_down_button)
            {
                Button_Up(touched_object);
            }
            else
            {
                Button_Cancel(m_down_button);
            }
        }
        else
        {
            // For moves and holds, leaving the pressed object cancels it once, and returning to it
            // after a cancel presses it again, so the visual state follows the finger.
            if(touched_object != m_down_button)
            {
                if(!m_original_button_cancelled)
                {
                    Button_Cancel(m_down_button);
                }
            }
            else if(m_original_button_cancelled)
            {
                Button_Down(touched_object);
            }
        }
        
        // Every touch phase resets the idle timer, including cancels and releases.
        touch_last_input_time();
    }

    public void enable_idle_interstitial(bool flag)
    {
        m_idle_interstitial_enabled = flag;
        // Also resets the idle timer, so turning the idle ad back on does not fire it immediately.
        touch_last_input_time();
    }

    public void Button_Down(GameObject touched_object)
    {
        if (touched_object == null)
        {
            return;
        }

        // A fresh press clears the cancel flag that on_touched_event uses for slide-off handling.
        m_original_button_cancelled = false;

        // Each coin tier darkens and sends a press event only when the IAP script allows
        // purchases; Button_Cancel restores white under the same check.
        if (touched_object == OBJ_B_IAP_TIER_01_COINS)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.black;

                FlurryData.send_flurry_event(new string[] {
                    FlurryData.SHOP_BUTTON_PRESSED_EVENT,
                    "50coins",
                    "50coins"
                });
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_02_COINS)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.black;

                FlurryData.send_flurry_event(new string[] {
                    FlurryData.SHOP_BUTTON_PRESSED_EVENT,
                    "300coins",
                    "300coins"
                });
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_03_COINS)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.black;

                FlurryData.send_flurry_event(new string[] {
                    FlurryData.SHOP_BUTTON_PRESSED_EVENT,
                    "750coins",
                    "750coins"
                });
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_04_COINS)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.black;

                FlurryData.send_flurry_event(new string[] {
                    FlurryData.SHOP_BUTTON_PRESSED_EVENT,
                    "2000coins",
                    "2000coins"
                });
            }
        }
        else if (Platforms.platform == Platform.iOS && touched_object == m_iap_remove_ads_button)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.black;

                FlurryData.send_flurry_event(new string[] {
                    FlurryData.SHOP_BUTTON_PRESSED_EVENT,
                    "RemoveAds",
                    "RemoveAds"
                });
            }
        }
        else if (touched_object == OBJ_B_EXIT_YES)
        {
            // The exit buttons invert the shop colours: they turn white when pressed and go back
            // to black in Button_Cancel.
            OBJ_B_EXIT_YES_RENDERER.material.color = Color.white;
        }
        else if (touched_object == OBJ_B_EXIT_NO)
        {
            OBJ_B_EXIT_NO_RENDERER.material.color = Color.white;
        }
    }

    public void GoToMenuScreen()
    {
        if (State.options_script)
        {
            State.options_script.Open_Menu();
        }
    }

    public void hardware_back_button()
    {
        // An open popup takes priority: the key closes every popup and returns before the
        // collections manager is disabled at the end.
        if(State.popup_window_manager.is_popup_window_showing())
        {
            State.popup_window_manager.dismiss_all_popup_windows();
            return;
        }
        else if(get_screen() == ScreenType.Puzzle)
        {
            // Closes any open sub-puzzle without the flag used by puzzle_back_button, then leaves
            // the puzzle screen through the same back path.
            PuzzleScreen.close_sub_puzzle(false);
            puzzle_back_button();
        }
        else if(get_screen() == ScreenType.Prize)
        {
            puzzle_back_button();
        }
        else if(get_screen() == ScreenType.Info)
        {
            GoToMenuScreen();
        }
        else if(get_screen() == ScreenType.Main)
        {
            // Back on the main screen opens the quit screen and fills in the full-regeneration
            // message; a second back press from Quit starts the actual quit.
            set_screen(ScreenType.Quit);
            Full_Regen_Message(false);
        }
        else if(get_screen() == ScreenType.MoreGames)
        {
            MoreGamesScreenBehavior.go_back_to_previous_screen();
        }
        else if(get_screen() == ScreenType.Quit)
        {
            user_is_quitting();
        }
        else
        {
            // Any screen not listed above, such as Shop or Welcome, returns straight to Main.
            set_screen(ScreenType.Main);
        }

        // Runs after every branch except the popup dismissal, so the collections manager is off
        // after leaving the prize screen.
        State.collections_manager_script.enabled = false;
    }

    public void stop_quitting()
    {
        set_screen(ScreenType.Main);
        set_quitting_popup(false);

        // Hides the darkened overlay that user_is_quitting shows; clearing the popup flag lets the
        // quit coroutine stop within a second.
        OBJ_DARKENED_EXIT.active = false;
    }

    public void user_is_quitting()
    {
        // Updated on every call, even when the popup is already showing and nothing else happens.
        m_quit_time = DateTime.Now;

        if (!m_quitting_popup)
        {
            // Without a network connection, or when PlayHavenScript.playhaven_supported is false,
            // the app quits at once without an interstitial.
            if (Application.internetReachability == NetworkReachability.NotReachable || !PlayHavenScript.playhaven_supported)
            {
                Application.Quit();
            }
            else
            {
                m_quitting_popup = true;

                OBJ_DARKENED_EXIT.active = true;

                State.ad_system_script.show_quit_game_interstitial();

                // Starts the five-second countdown that quits the app unless stop_quitting clears
                // the popup flag first.
                quitting_timeout();
            }
        }
    }

    public void hardware_menu_button()
    {
        // While the quit popup is showing the menu key does nothing, not even popup dismissal.
        if(m_quitting_popup)
        {
            return;
        }

        if(State.popup_window_manager.is_popup_window_showing())
        {
            State.popup_window_manager.dismiss_all_popup_windows();
            return;
        }
        else if(get_screen() == ScreenType.Puzzle)
        {
            // From the puzzle screen the key leaves the puzzle and then opens the menu screen in
            // one press.
            PuzzleScreen.close_sub_puzzle(false);
            puzzle_back_button();
            GoToMenuScreen();
        }
        else if (get_screen() == ScreenType.Info)
        {
            set_screen(ScreenType.Main);
        }
        else
        {
            GoToMenuScreen();
        }

        State.collections_manager_script.enabled = false;
    }
    
    public void Full_Regen_Message(bool blank_string)
    {
        // Shows when coins will reach the regeneration limit as a 12-hour clock time; it is blank
        // when already at or above the limit or when blank_string is true.
        int energy_units_difference = State.state_script.get_regen_limit() - State.player_coins;

        if (energy_units_difference < 1 || blank_string == true)
        {
            TEXT_FULL_REGEN.text = string.Empty;
            return;
        }

        // The float product is truncated; for example a rate of 2 minutes per coin with 50 missing
        // coins gives 100 minutes, split into 1 hour and 40 minutes.
        int minutes_until_full = (int)(State.get_bonus_offline_minutes_per_coin() * energy_units_difference);

        int time_min_as_hours = minutes_until_full / 60;
        minutes_until_full -= time_min_as_hours * 60;

        int current_hours = DateTime.Now.Hour;
        int current_minutes = DateTime.Now.Minute;

        // Continuing the example at 14:35: 35 plus 40 is 75, which carries to 15 minutes and 2
        // hours, so total_hours becomes 16.
        int total_minutes = minutes_until_full + current_minutes;
        if (total_minutes >= 60)
        {
            total_minutes -= 60;
            time_min_as_hours++;
        }

        int total_hours = time_min_as_hours + current_hours;
        // Only one day wraps are handled, since each step adds less than a full day only when the
        // wait is under 24 hours.
        if (total_hours > 23)
        {
            total_hours -= 24;
        }

        string am_pm = "AM";
        // Converts to 12-hour form: 16 becomes 4 PM and hour 0 becomes 12 AM, so the example shows
        // "4:15 PM".
        if (total_hours > 11)
        {
            total_hours -= 12;
            am_pm = "PM";
        }

        if (total_hours == 0)
        {
            total_hours = 12;
        }

        string total_minutes_string;
        if (total_minutes < 10)
        {
            // Pads single-digit minutes so 5 minutes shows as "05".
            total_minutes_string = "0" + total_minutes.ToString();
        }
        else
        {
            total_minutes_string = string.Empty + total_minutes.ToString();
        }

        TEXT_FULL_REGEN.text = "You will have " + State.state_script.get_regen_limit().ToString() + " Coins at\n" + total_hours.ToString() + ":" + total_minutes_string + " " + am_pm;
    }

    public void puzzle_back_button()
    {
        // An open sub-puzzle is closed first; only a back press with no sub-puzzle open leaves the
        // puzzle or prize screen for Main.
        if(PuzzleScreen.get_is_sub_puzzle_open())
        {
            PuzzleScreen.close_sub_puzzle(true);
        }
        else
        {
            State.puzzle_screen_script.close_puzzle_screen();
            State.collections_manager_script.Close_Collections_Menu();
            set_screen(ScreenType.Main);

            // A pending back-button interstitial is shown once; the flag is cleared before showing
            // so it does not repeat.
            if (State.ad_system_script.m_show_interstitial_on_back_button_press)
            {
                State.ad_system_script.m_show_interstitial_on_back_button_press = false;
                State.ad_system_script.show_interstitial();
            }
        }
    }

    public void OpenCollectionsPrizesScreen()
    {
        // The collections manager is turned on and its counts refreshed before the prize screen is
        // shown.
        State.collections_manager_script.enabled = true;
        State.collections_manager_script.Set_Collectable_Counts_Display();
        set_screen(ScreenType.Prize);
    }

    public void Button_Up(GameObject touched_object)
    {
        // The press visual is always undone first, even when the paused or quit-popup checks below
        // drop the tap.
        Button_Cancel(touched_object);

        if(State.paused)
        {
            return;
        }

        if(m_quitting_popup)
        {
            return;
        }

        // The prizes, menu and free coins buttons return here; the open shop button changes screen
        // and then continues into the chain below.
        if(touched_object == OBJ_B_PRIZES)
        {
            OpenCollectionsPrizesScreen();
            return;
        }
        else if(touched_object == OBJ_B_MENU)
        {
            if(State.progression_script)
            {
                // The press counter is saved in PlayerPrefs before it is read back into the event,
                // so the sent total includes this press.
                Utility.increment_pref("menu_button_press_count", 1);
                FlurryData.send_flurry_event(new string[] {
                    FlurryData.MENU_BUTTON_BUTTON_PRESSED_EVENT,
                    FlurryData.TOTAL_TIMES_PRESSED, PlayerPrefs.GetInt("menu_button_press_count", 0).ToString(),
                    FlurryData.LEVEL_WHEN_PRESSED, State.progression_script.get_current_level().ToString(),
                    FlurryData.PRESSED_WITHIN_FIRST_10_MINUTES, (Time.time < 600.0f) ? FlurryData.TRUE : FlurryData.FALSE
                });
            }

            GoToMenuScreen();
            return;
        }
        else if (touched_object == OBJ_FREE_COINS)
        {
            // On Windows and Android the free coins button is ignored while an interstitial or the
            // offer wall is already open.
            if (Platforms.platform == Platform.Windows || Platforms.platform == Platform.Android)
            {
                if (AdSystem.is_interstitial_active())
                {
                    return;
                }

                if (TapjoyScript.is_tj_offerwall_active())
                {
                    return;
                }
            }

            if (State.progression_script)
            {
                Utility.increment_pref("free_coins_button_press_count", 1);
                FlurryData.send_flurry_event(new string[] {
                    FlurryData.FREE_COINS_BUTTON_PRESSED_EVENT,
                    FlurryData.TOTAL_TIMES_PRESSED, PlayerPrefs.GetInt("free_coins_button_press_count", 0).ToString(),
                    FlurryData.LEVEL_WHEN_PRESSED, State.progression_script.get_current_level().ToString(),
                    FlurryData.PRESSED_WITHIN_FIRST_10_MINUTES, (Time.time < 600.0f) ? FlurryData.TRUE : FlurryData.FALSE
                });
            }

            State.tapjoy_script.show_offers();
            return;
        }
        else if(touched_object == OBJ_B_IAP_OPEN_SHOP)
        {
            set_screen(ScreenType.Shop);
        }

        if (touched_object == OBJ_B_IAP_TIER_01_COINS)
        {
            if (State.IAP_script)
            {
                State.IAP_script.purchase_item(PurchaseType.CoinsTier1);
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_02_COINS)
        {
            if (State.IAP_script)
            {
                State.IAP_script.purchase_item(PurchaseType.CoinsTier2);
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_03_COINS)
        {
            if (State.IAP_script)
            {
                State.IAP_script.purchase_item(PurchaseType.CoinsTier3);
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_04_COINS)
        {
            if (State.IAP_script)
            {
                State.IAP_script.purchase_item(PurchaseType.CoinsTier4);
            }
        }
        else if (Platforms.platform == Platform.iOS && touched_object == m_iap_remove_ads_button)
        {
            if (State.IAP_script)
            {
                State.IAP_script.purchase_item(PurchaseType.RemoveAds);
            }
        }
        else if (touched_object == OBJ_B_PRIVACY_POLICY)
        {
            // An empty privacy policy URL only logs an error; with no network the IAP script shows
            // its no-internet message instead.
            if (string.IsNullOrEmpty(URLData.PrivacyPolicyURL))
            {
                Debug.LogError("Policy URL not hooked up.");
            }
            else
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    if (State.IAP_script)
                    {
                        State.IAP_script.show_no_internet_message();
                    }
                }
                else
                {
                    // Flags the session manager before leaving the app for the browser, so the
                    // return starts a new session.
                    SessionManager.set_start_new_session_on_resume(true);
                    Application.OpenURL(URLData.PrivacyPolicyURL);
                }
            }
        }
        else if (touched_object == OBJ_B_IAP_BACK)
        {
            set_screen(ScreenType.Main);
        }
        else if (touched_object == OBJ_B_EXIT_NO)
        {
            set_screen(ScreenType.Main);
        }
        else if (touched_object == OBJ_B_EXIT_YES)
        {
            user_is_quitting();
        }
        else if(touched_object == OBJ_B_SHAKE_COLLIDER)
        {
            // A shake happens only when the spawner reports enough points; otherwise the tap has
            // no effect.
            if(State.spawner_script.has_enough_points_to_shake())
            {
                State.spawner_script.do_shake();
            }
        }
        else if(touched_object == OBJ_B_PRIZES_SCREEN_BACK ||
                touched_object == OBJ_B_PUZZLE_SCREEN_BACK)
        {
            puzzle_back_button();
        }
        else if(touched_object == OBJ_B_GO_TO_PUZZLE_SCREEN)
        {
            // The puzzle screen needs the pan player, popup manager and puzzle manager to exist;
            // without any of them the tap is dropped.
            if(!State.pan_player_script || !State.popup_window_manager || !State.puzzle_manager_script)
            {
                return;
            }

            if(State.progression_script)
            {
                Utility.increment_pref("puzzle_screen_button_press_count", 1);
                FlurryData.send_flurry_event(new string[] {
                    FlurryData.PUZZLE_SCREEN_BUTTON_PRESSED_EVENT,
                    FlurryData.TOTAL_TIMES_PRESSED, PlayerPrefs.GetInt("puzzle_screen_button_press_count", 0).ToString(),
                    FlurryData.LEVEL_WHEN_PRESSED, State.progression_script.get_current_level().ToString(),
                    FlurryData.PRESSED_WITHIN_FIRST_10_MINUTES, (Time.time < 600.0f) ? FlurryData.TRUE : FlurryData.FALSE
                });
            }
            
            // open it if requirements are ignored, the unlock level is reached, or we're not on the prize screen
            if(PuzzleManager.m_ignore_requirements ||
               State.progression_script.get_current_level() >= PUZZLE_UNLOCK_LEVEL || 
               get_screen() != ScreenType.Prize)
            {
                set_screen(ScreenType.Puzzle);
                State.collections_manager_script.enabled = false;
                State.puzzle_screen_script.opened_puzzle_screen();
            }
            else
            {
                State.popup_window_manager.show_popup_window(m_puzzle_screen_locked_popup_window);
            }
        }
        else if(touched_object == OBJ_B_GO_TO_PRIZE_SCREEN)
        {
            // Switching to the prize screen is blocked while a sub-puzzle is open, so the
            // sub-puzzle must be closed first.
            if(!PuzzleScreen.get_is_sub_puzzle_open())
            {
                set_screen(ScreenType.Prize);
                State.collections_manager_script.enabled = true;
                State.puzzle_screen_script.close_puzzle_screen();
            }
        }
        else if(touched_object == OBJ_B_GET_DD)
        {
            if(State.dozer_dollar_screen_script)
            {
                State.dozer_dollar_screen_script.show_screen();
            }
        }
        else if (touched_object == OBJ_TUTORIAL_COIN_PROMPT)
        {
            if (OBJ_TUTORIAL_COIN_PROMPT)
            {
                // The prompt is hidden first; then a running sale takes priority over checking for
                // gifts on the social screen.
                OBJ_TUTORIAL_COIN_PROMPT.SendMessage("hide", true);
            }

            if (State.popup_window_manager)
            {
                if (InAppPurchasing.get_sale_active())
                {
                    State.popup_window_manager.show_popup_window(m_iap_sale_popup_window);
                }
                else
                {
                    State.menus_script.show_social_screen_on_has_gifts();
                }
            }
        }
        else if(State.popup_window_manager && State.popup_window_manager.button_up_popup_window_manager(touched_object))
        {
            // an active popup window handled the touch
        }
        else if(State.puzzle_screen_script && State.puzzle_manager_script)
        {
            // The puzzle manager only gets the tap within the puzzle screen's button-up limit or
            // while a sub-puzzle is open.
            if (State.puzzle_screen_script.is_input_within_button_up_limit() || PuzzleScreen.get_is_sub_puzzle_open())
            {
                if (State.puzzle_manager_script.Button_Up(touched_object))
                {
                    // puzzle manager took care of it
                }
            }
        }
    }

    public void Button_Cancel(GameObject touched_object)
    {
        if (touched_object == null)
        {
            return;
        }

        // Marks the press as cancelled so on_touched_event cancels only once while the finger is
        // off the button.
        m_original_button_cancelled = true;

        if (touched_object == OBJ_B_IAP_TIER_01_COINS)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.white;
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_02_COINS)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.white;
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_03_COINS)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.white;
            }
        }
        else if (touched_object == OBJ_B_IAP_TIER_04_COINS)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.white;
            }
        }
        else if (Platforms.platform == Platform.iOS && touched_object == m_iap_remove_ads_button)
        {
            if (State.IAP_script.can_press_purchase_button())
            {
                touched_object.renderer.material.color = Color.white;
            }
        }
        else if (touched_object == OBJ_B_EXIT_YES)
        {
            OBJ_B_EXIT_YES_RENDERER.material.color = Color.black;
        }
        else if (touched_object == OBJ_B_EXIT_NO)
        {
            OBJ_B_EXIT_NO_RENDERER.material.color = Color.black;
        }
    }

    public string get_screen_name()
    {
        return m_current_screen.ToString();
    }

    public ScreenType get_screen()
    {
        return m_current_screen;
    }

    /// <summary>
    /// Positions the menus root for the new screen, then notifies listeners; handlers that call
    /// get_screen still see the old screen because the field is set last.
    /// </summary>
    public void set_screen(ScreenType new_screen, bool screen_was_forced_to_changed = false)
    {
        float screen_offset = 0.0f;

        switch(new_screen)
        {
        case ScreenType.Main:         screen_offset = POS_X_MAIN; break;
        case ScreenType.Puzzle:       screen_offset = POS_X_PUZZLE; break;
        case ScreenType.Prize:        screen_offset = POS_X_PRIZE; break;
        case ScreenType.Welcome:      screen_offset = POS_X_WELCOME; break;
        case ScreenType.Shop:         screen_offset = POS_X_SHOP; break;
        case ScreenType.Menu:         screen_offset = POS_X_MENU; break;
        case ScreenType.Info:         screen_offset = POS_X_INFO; break;
        case ScreenType.Quit:         screen_offset = POS_X_QUIT; break;
        case ScreenType.DozerDollars: screen_offset = POS_X_DOZER_DOLLARS; break;
        case ScreenType.MoreGames:    screen_offset = POS_X_MORE_GAMES; break;
        default:
            // An unknown screen such as None logs an error and returns without moving, raising the
            // event or changing the current screen.
            Debug.LogError("no screen position setup for " + new_screen);
            return;
        }

        Vector3 pos = TRANS_MENUS.position;
        pos.x = screen_offset;
        TRANS_MENUS.position = pos;
        
        if (on_screen_change_event != null)
        {
            on_screen_change_event(m_current_screen, new_screen, screen_was_forced_to_changed);
        }

        m_current_screen = new_screen;
    }

    public void quitting_timeout()
    {
        StartCoroutine(quitting_timeout_coroutine());
    }

    /// <summary>
    /// Waits in one-second steps for five seconds and quits the app unless m_quitting_popup was
    /// cleared, which ends the loop within about a second; a second call while running does
    /// nothing.
    /// </summary>
    IEnumerator quitting_timeout_coroutine()
    {
        if (!m_quitting_timer_running)
        {
            m_quitting_timer_running = true;

            int quitting_popup_timer = 0;
            while (quitting_popup_timer < 5)
            {
                yield return new WaitForSeconds(1.0f);

                if (!m_quitting_popup)
                {
                    m_quitting_timer_running = false;
                    yield break;
                }

                quitting_popup_timer++;
            }

            m_quitting_timer_running = false;

            Application.Quit();
        }
    }

    public bool get_quitting_popup()
    {
        return m_quitting_popup;
    }

    public void set_quitting_popup(bool flag)
    {
        m_quitting_popup = flag;
    }

    /// <summary>
    /// Showing or hiding the Dozer Dollars button always relays out the coin shop row so the two
    /// buttons do not leave a gap.
    /// </summary>
    public void activate_DD_button(bool on_off)
    {
        OBJ_B_GET_DD.active = on_off;
        reposition_coin_shop_buttons();
    }

    public void reposition_coin_shop_buttons()
    {
        // iOS only: the remove ads button stays visible until the "remove_ads_purchased"
        // PlayerPrefs key exists.
        if (Platforms.platform != Platform.iOS) return;

        m_iap_remove_ads_button.active = !PlayerPrefs.HasKey("remove_ads_purchased");

        // A single visible button is centred at x 0; the else branch covers both visible and both
        // hidden, placing them at their side-by-side offsets.
        if (OBJ_B_GET_DD.active && !m_iap_remove_ads_button.active)
        {
            TransformUtil.set_x_pos(OBJ_B_GET_DD.transform, 0.0f);
        }
        else if (!OBJ_B_GET_DD.active && m_iap_remove_ads_button.active)
        {
            TransformUtil.set_x_pos(m_iap_remove_ads_button.transform, 0.0f);
        }
        else
        {
            TransformUtil.set_x_pos(m_iap_remove_ads_button.transform, REMOVE_ADS_BUTTON_OFFSET_X);
            TransformUtil.set_x_pos(OBJ_B_GET_DD.transform, DOZER_DOLLAR_BUTTON_OFFSET_X);
        }
    }

    public void show_social_screen_on_has_gifts()
    {
        // The social screen is forced open only with a network connection, a valid WelveRio
        // session, an existing GiftManager and at least one item in its inbox.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        if(!WelveRio.is_session_valid())
        {
            return;
        }

        GiftManager gift_manager = GiftManager.get_instance();

        if (gift_manager == null)
        {
            Debug.LogError("GiftManager is null");
            return;
        }

        if(gift_manager.get_inbox().Count > 0)
        {
            m_social_screen.show_panel_forced();
        }
    }

    private void on_remove_ads_purchased_event()
    {
        // After a remove ads purchase the layout is rebuilt, which hides that button once the
        // purchase key has been saved.
        reposition_coin_shop_buttons();
    }
}
