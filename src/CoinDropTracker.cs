/*
 * Counts coin drops and groups them into combos, sending all counters to FlurryData after each
 * change. Each drop goes into the current or the next combo window, depending on tap depth and the
 * plow's state. register_new_combo_phase merges the next window in, and register_combos buckets
 * the current total into sizes 1 to 5-plus. Every counter except the total resets only when a
 * resume starts a new session.
 */
using UnityEngine;

public class CoinDropTracker : MonoBehaviour
{
    /// <summary>
    /// Offset from the plow's z that splits drops while the plow moves forward.
    /// </summary>
    static float PLOW_DROP_THRESHOLD_Z = -0.375f;

    private int m_total_coins_dropped   = 0;
    private int m_drop_combo_5_plus     = 0;
    private int m_drop_combo_4          = 0;
    private int m_drop_combo_3          = 0;
    private int m_drop_combo_2          = 0;
    private int m_drop_combo_1          = 0;

    private int m_coin_counter_current  = 0;
    private int m_coin_counter_next     = 0;


    [SerializeField]
    private Plow MACHINE_PLOW;

    public void Awake()
    {
        State.coin_drop_tracker_script = this;
        // Subscribed in Awake so the handlers below receive session pause, resume and quit.
        SessionManager.on_application_pause_event  += on_application_pause;
        SessionManager.on_application_resume_event += on_application_resume;
        SessionManager.on_application_quit_event += on_application_quit;
    }

    public void Start()
    {
        validity_check();
        register_flurry_data();
    }

    private void validity_check()
    {
    }

    // called when the game first starts up and on application resume
    private void reset_counters()
    {
        m_drop_combo_5_plus     = 0;
        m_drop_combo_4          = 0;
        m_drop_combo_3          = 0;
        m_drop_combo_2          = 0;
        m_drop_combo_1          = 0;

        m_coin_counter_current  = 0;
        m_coin_counter_next     = 0;

        register_flurry_data();
    }

    // called when application quits
    private void on_application_quit()
    {
        debug_session();
    }

    private void debug_session()
    {
    }

    public void register_coin_dropped(float tap_position_z)
    {
        m_total_coins_dropped++;
        register_flurry_data();

        // Taps at z 1.71 or more always count in the current window.
        if(tap_position_z >= 1.71f)
        {
            m_coin_counter_current++;
            return;
        }

        switch(MACHINE_PLOW.CurrentState)
        {
        case PlowState.Back:
            m_coin_counter_current++;
            break;
        case PlowState.Forward:
            // For example, with the plow at z 1.0 the cut is 0.625, so a tap at 0.5 joins the
            // current combo and a tap at 0.8 joins the next. Plow states other than Back and
            // Forward add to neither counter.
            if(tap_position_z < (MACHINE_PLOW.transform.position.z + PLOW_DROP_THRESHOLD_Z) )
            {
                m_coin_counter_current++;
            }
            else
            {
                m_coin_counter_next++;
            }
            break;
        }
    }

    public void register_new_combo_phase()
    {
        m_coin_counter_current += m_coin_counter_next;
        m_coin_counter_next = 0;
    }

    public void register_combos()
    {
        // this happens after ejecting coins, and after adding any coins from the next combo window into current combo.
        if(m_coin_counter_current < 1) return;

        // A window of 6 coins counts once as 5-plus.
        switch(m_coin_counter_current)
        {
        case 1:
            m_drop_combo_1++;
            break;
        case 2:
            m_drop_combo_2++;
            break;
        case 3:
            m_drop_combo_3++;
            break;
        case 4:
            m_drop_combo_4++;
            break;
        default:
            m_drop_combo_5_plus++;
            break;
        }

        // Coins already gathered for the next window carry over as the start of the new current
        // window.
        m_coin_counter_current = m_coin_counter_next;
        m_coin_counter_next = 0;

        register_flurry_data();
    }

    private void on_application_pause(bool session_ending)
    {
        debug_session();
    }

    private void on_application_resume(bool start_new_session)
    {
        if(start_new_session)
        {
            reset_counters();
        }
    }

    private void register_flurry_data()
    {
        FlurryData.register_coin_drops(m_total_coins_dropped, m_drop_combo_1, m_drop_combo_2, m_drop_combo_3, m_drop_combo_4, m_drop_combo_5_plus);
    }
}
