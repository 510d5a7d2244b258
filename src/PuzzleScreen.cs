/*
 * Scrolls the puzzle list vertically from touch input and eases it back inside its limits.
 * on_touched_event, subscribed in awake_puzzle_screen and ignored while the component is disabled,
 * moves the screen by touch deltas within a clamped overscroll band and sets a momentum on
 * release. Update then either coasts on decaying momentum or pulls the screen back inside the
 * minimum and maximum at m_return_speed. The limits come from per-platform and per-aspect tables
 * when start_puzzle_screen runs, and static fields hold which sub-puzzle board is open.
 */
using UnityEngine;

public class PuzzleScreen : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; written only through set_is_puzzle_open.
    /// </summary>
    private static bool m_sub_puzzle_is_open = false;
    
    [SerializeField] private Transform m_puzzle_screen_trans;
    [SerializeField] public Transform m_sub_puzzle_parent;
    /// <summary>
    /// Index 0 is used while internal banner ads show and index 1 otherwise (see
    /// get_scrolling_max_y).
    /// </summary>
    private float[] m_scrolling_max_y = new float[]{ 0.5f, 0.5f };
    private float m_scrolling_min_y = -2.7f, m_scrolling_momentum;
    /// <summary>
    /// Units per second. At 60 fps this is about 0.075 units per frame.
    /// </summary>
    private float m_return_speed = 4.5f;
    private bool m_scrolling;
    /// <summary>
    /// Sum of absolute x and y deltas since the touch began; reset to zero on Began and Ended.
    /// </summary>
    private Vector2 m_delta_input_total_this_touch = Vector2.zero;
    /// <summary>
    /// A touch still counts as a tap while each axis of the accumulated movement stays at or below
    /// this value.
    /// </summary>
    private float MAX_DELTA_FOR_TAP = 60f;
    /// <summary>
    /// A single sample whose y delta exceeds this value starts scrolling.
    /// </summary>
    private float MAX_DELTA_Y_FOR_SCROLLING = 11f;

    [SerializeField]
    private PlatformSpecificValueFloat[] m_scrolling_min_y_by_platform;

    [SerializeField]
    private AspectSpecificValueFloat[] m_scrolling_min_y_by_aspect;
    
    [SerializeField]
    private PlatformSpecificValueVector2[] m_scrolling_max_y_by_platform;
    
    [SerializeField]
    private AspectSpecificValueVector2[] m_scrolling_max_y_by_aspect;
    
    [SerializeField]
    private PlatformSpecificValueFloat[] m_sub_puzzle_y_by_platform;
    
    [SerializeField]
    private AspectSpecificValueFloat[] m_sub_puzzle_y_by_aspect;
    
    [SerializeField] private GameObject menu_puzzle_non_scrolling;
    /// <summary>
    /// These three arrays are indexed per border. Their adjustments take effect only when their
    /// length matches m_scrolling_borders_enabled.
    /// </summary>
    [SerializeField] private float[] m_scrolling_min_adjust = null;
    [SerializeField] private float[] m_scrolling_min_overscroll_adjust = null;
    [SerializeField] private bool[] m_scrolling_borders_enabled = null;
    [SerializeField] private GenericCallback[] m_overscroll_callbacks = null;
    
    /// <summary>
    /// Three touch samples are kept because the delta is measured from the sample before last,
    /// which spans two touch events.
    /// </summary>
    private Vector2 m_position_frame_before_last = Vector2.zero;
    private Vector2 m_position_last_frame = Vector2.zero;
    private Vector2 m_position_this_frame = Vector2.zero;
    
    /// <summary>
    /// How far past each limit a drag may go before it is clamped.
    /// </summary>
    [SerializeField] private float m_scrolling_min_overscroll = 0.6f;
    [SerializeField] private float m_scrolling_max_overscroll = 0.6f;

    private static PuzzleBoard m_puzzle_board_opened = null;

    public void awake_puzzle_screen()
    {
        validity_checks();
        // Starts disabled so touches are ignored until opened_puzzle_screen enables it.
        this.enabled = false;
        InputManager.on_game_object_touched_event += on_touched_event;
    }

    private void validity_checks()
    {
    }

    public void start_puzzle_screen()
    {
        // Positions the sub-puzzle parent and then resets the limits, which places the screen at
        // its maximum y.
        set_sub_puzzle_y();
        set_scroll_positions();
    }
    
    public void Awake()
    {
        State.puzzle_screen_script = this;
        m_puzzle_screen_trans = transform;
    }
    
    public static void set_puzzle_board_opened(PuzzleBoard puzzle_board)
    {
        m_puzzle_board_opened = puzzle_board;
    }

    public static void set_is_puzzle_open(bool flag)
    {
        m_sub_puzzle_is_open = flag;
    }
    
    public static bool get_is_sub_puzzle_open()
    {
        return m_sub_puzzle_is_open;
    }
    
    public static void close_sub_puzzle(bool show_popup)
    {
        // Unity's object truth test, so a null or destroyed board is skipped.
        if (m_puzzle_board_opened)
        {
            m_puzzle_board_opened.close_sub_puzzle(show_popup);
        }
    }
    
    public bool is_input_within_button_up_limit()
    {
        // A drag that turned into a scroll is never a tap; otherwise both axes must stay within
        // 60. For example, x 10 and y 70 is not a tap.
        if (m_scrolling) { return false; }
        return ( m_delta_input_total_this_touch.x <= MAX_DELTA_FOR_TAP && m_delta_input_total_this_touch.y <= MAX_DELTA_FOR_TAP );
    }
    
    public void set_scroll_positions()
    {
        set_scrolling_min();
        set_scrolling_max();
        // The screen starts at the top of its range.
        TransformUtil.set_y_pos( m_puzzle_screen_trans, get_scrolling_max_y() );
    }
    
    private void enable_shine_components( bool enableFlag ){
        Component[] scs = menu_puzzle_non_scrolling.GetComponentsInChildren<LockedShine>();
        foreach(LockedShine sc in scs){
            sc.enabled = enableFlag;
        }
    }

    public void opened_puzzle_screen()
    {
        this.enabled = true;
        enable_shine_components(true);
    }

    public void close_puzzle_screen()
    {
        // Closes any open sub-puzzle without its popup before the screen is disabled.
        close_sub_puzzle(false);
        if (this.enabled) 
        { 
            this.enabled = false;
        }
        enable_shine_components(false);
    }
    
    public void Update()
    {
        update_scrolling_position();
    }
    
    private void on_touched_event(GameObject touched_object, Vector3 intersection_point, Vector2 touch_position, TouchPhase touch_phase)
    {
        // Touches on other screens leave the closed puzzle list alone.
        if (!this.enabled)
        {
            return;
        }

        // sample positions to determine speed:
        m_position_frame_before_last = m_position_last_frame;
        m_position_last_frame = m_position_this_frame;
        m_position_this_frame = touch_position;

        // Sets the last-frame sample to the touch-down point, so the next sample's delta spans
        // from this touch's start rather than from the previous touch.
        if (touch_phase == TouchPhase.Began )
        {
            m_position_frame_before_last = m_position_last_frame;
            m_position_last_frame = m_position_this_frame;
        }

        Vector2 delta = m_position_this_frame - m_position_frame_before_last;

        // Momentum is cleared on every touch event; only a fast release below sets it again, so a
        // held finger stops coasting.
        m_scrolling_momentum = 0f;
        if (touch_phase != TouchPhase.Began )
        {
            // Once scrolling has started it continues even for small deltas.
            if ( Mathf.Abs(delta.y) > MAX_DELTA_Y_FOR_SCROLLING || m_scrolling)
            {
                // A delta of 50 moves 0.2 units, or 0.02 units while already outside the limits.
                float delta_velocity = 0.004f;
                float current_y = m_puzzle_screen_trans.localPosition.y;
                if (current_y > get_scrolling_max_y() ||	// if scrolling up too much
                    current_y < get_scrolling_min_y())		// if scrolling down too much
                {
                    delta_velocity *= 0.1f;		// scroll slowly if out of range
                }
                // With a minimum of -2.7, a maximum of 0.5, overscroll of 0.6 and no borders
                // enabled, the drag stays within -3.3 to 1.1.
                float new_y = Mathf.Clamp( m_puzzle_screen_trans.localPosition.y + delta.y * delta_velocity, 
                    get_scrolling_min_y() - get_overscroll_min(), 
                    get_scrolling_max_y() + get_overscroll_max());
                
                TransformUtil.set_y_pos( m_puzzle_screen_trans, new_y );

                m_scrolling = true;
            }

        }
        if (touch_phase == TouchPhase.Ended )
        {
            // A flick sets momentum to the last y delta clamped to ±10. A delta of 25 gives 10,
            // while a delta of 8 is too small and gives none.
            if ( Mathf.Abs(delta.y) > MAX_DELTA_Y_FOR_SCROLLING )
            {
                float momentum_cap = 10f;
                m_scrolling_momentum = Mathf.Clamp( delta.y, -momentum_cap, momentum_cap );
            }

            m_scrolling = false;
        }


        if (touch_phase == TouchPhase.Began || touch_phase == TouchPhase.Ended)
        {
            m_delta_input_total_this_touch = Vector2.zero;
        }
        else
        {
            m_delta_input_total_this_touch += new Vector2(Mathf.Abs(delta.x), Mathf.Abs(delta.y));
            // Overscroll callbacks are checked only on samples between Began and Ended.
            check_overscroll_callbacks();
        }
    }
    
    private void update_scrolling_position()
    {
        float current_y = m_puzzle_screen_trans.localPosition.y;

        // Momentum decays every frame: by 0.6 when within the slowdown threshold of a limit (0.3,
        // or 0.15 on iOS), by 0.15 once past it, and by 0.92 elsewhere. For example, momentum 10
        // mid-range becomes 9.2 and moves 9.2 × deltaTime.
        if (Mathf.Abs(m_scrolling_momentum) > 0.025f)
        {
            float slowdown_threshold = 0.3f;
            if (Platforms.platform == Platform.IOS)
            {
                slowdown_threshold = 0.15f;
            }

            if (current_y > (get_scrolling_max_y() - slowdown_threshold))
            {
                if (current_y > get_scrolling_max_y())
                {
                    m_scrolling_momentum *= 0.15f;		// past max limit
                }
                else
                {
                    m_scrolling_momentum *= 0.6f;	// towards max limit
                }

            } else if (current_y < (get_scrolling_min_y() + slowdown_threshold))
            {
                if (current_y < get_scrolling_min_y())
                {
                    m_scrolling_momentum *= 0.15f;		// past min limit
                }
                else
                {
                    m_scrolling_momentum *= 0.6f;	// towards min limit
                }

            }
            else
            {
                m_scrolling_momentum *= 0.92f;
            }
            TransformUtil.translate_y( m_puzzle_screen_trans, m_scrolling_momentum * Time.deltaTime );

        }
        else if ( current_y > get_scrolling_max_y() )
        {
            // Without momentum the screen eases back. At y 1.0 with a maximum of 0.5 and a frame
            // time of 0.016, it moves to 0.928; Mathf.Max stops it exactly at the maximum instead
            // of passing it.
            TransformUtil.set_y_pos( m_puzzle_screen_trans, Mathf.Max(get_scrolling_max_y(), current_y-(m_return_speed*Time.deltaTime) ) );
        }
        else if ( current_y < get_scrolling_min_y() )
        {
            TransformUtil.set_y_pos( m_puzzle_screen_trans, Mathf.Min(get_scrolling_min_y(), current_y+(m_return_speed*Time.deltaTime) ) );
        }
    }

    public void set_scrolling_min()
    {
        // -2.7 is passed as the fallback value.
        m_scrolling_min_y = PlatformValue.get_platform_float(m_scrolling_min_y_by_platform, m_scrolling_min_y_by_aspect, -2.7f);
    }
    
    public void set_scrolling_max()
    {
        Vector2 screen_defaults = new Vector2(0.5f, 0.5f);
        
        Vector2 new_value = PlatformValue.get_platform_vector2(m_scrolling_max_y_by_platform, m_scrolling_max_y_by_aspect, screen_defaults);
        
        m_scrolling_max_y[0] = new_value.x;
        m_scrolling_max_y[1] = new_value.y;
    }
    
    public void set_sub_puzzle_y()
    {
        // While internal banner ads show, the sub-puzzle parent keeps its current y.
        if (AdSystem.should_show_internal_banner_ads()) 
        { 
            return; 
        }
        
        // The parent's current y is passed as the fallback, so without a table match it does not
        // move.
        float y_value = PlatformValue.get_platform_float(m_sub_puzzle_y_by_platform, m_sub_puzzle_y_by_aspect, m_sub_puzzle_parent.localPosition.y);
        
        TransformUtil.set_y_pos(m_sub_puzzle_parent, y_value);
    }

    public float get_scrolling_min_y()
    {
        float y_result = m_scrolling_min_y;
        // Only enabled borders extend the minimum. With a base of -2.7, adjustments [-1, -0.5] and
        // enabled [true, false], the result is -3.7. If the array lengths differ, the adjustments
        // are ignored.
        if (m_scrolling_min_adjust.Length == m_scrolling_borders_enabled.Length)
        {
            for (int i = 0; i < m_scrolling_min_adjust.Length; i++)
            {
                if (m_scrolling_borders_enabled[i])
                {
                    y_result += m_scrolling_min_adjust[i];
                }
            }
        }

        return y_result;
    }
    
    public float get_scrolling_max_y()
    {
	    return m_scrolling_max_y[AdSystem.should_show_internal_banner_ads() ? 0 : 1];
    }

    public float get_overscroll_min()
    {
        float y_result = m_scrolling_min_overscroll;
        // Overscroll below the minimum grows the same way, using the overscroll adjustments of
        // enabled borders.
        if (m_scrolling_min_overscroll_adjust.Length == m_scrolling_borders_enabled.Length)
        {
            for (int i = 0; i < m_scrolling_min_overscroll_adjust.Length; i++)
            {
                if (m_scrolling_borders_enabled[i])
                {
                    y_result += m_scrolling_min_overscroll_adjust[i];
                }
            }
        }

        return y_result;
    }

    public float get_overscroll_max()
    {
        return m_scrolling_max_overscroll;
    }
    
    public void set_scrolling_borders_enabled(int index, bool status)
    {
        // A null array or an out-of-range index is ignored.
        if (m_scrolling_borders_enabled != null)
        {
            if (index >= 0 && index < m_scrolling_borders_enabled.Length)
            {
                m_scrolling_borders_enabled[index] = status;
            }
        }
    }

    public void check_overscroll_callbacks()
    {
        float current_y = m_puzzle_screen_trans.localPosition.y;
        float y_limit = m_scrolling_min_y;


        // Nothing fires while y is at or above the unadjusted minimum.
        if (current_y >= y_limit)
        {
            return;
        }

        if (m_scrolling_min_overscroll_adjust.Length != m_scrolling_borders_enabled.Length)
        {
            return;
        }

        // Walks the cumulative limits of every adjustment, enabled or not, and calls each callback
        // whose limit lies at or below the current y. With a base of -2.7, adjustments [-1, -1]
        // and y at -3.2, callback 0 runs (limit -3.7) and callback 1 does not (limit -4.7).
        // Because this check runs on each move sample, a callback can run many times during one
        // drag.
        for (int i = 0; i < m_scrolling_min_adjust.Length; i++)
        {
            y_limit += m_scrolling_min_adjust[i];
            if (current_y >= y_limit && m_overscroll_callbacks.Length > i)
            {
                if (m_overscroll_callbacks[i] != null)
                {
                    m_overscroll_callbacks[i].call();
                }
            }
        }
    }
}
