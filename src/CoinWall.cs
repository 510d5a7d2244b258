/*
 * Moves the bonus coin walls along local z between an inactive and an active position, and keeps
 * them up for a timed bonus. activate shows both walls, starts the clock and sets Rising. Update
 * steps the position at one unit per second and snaps it to the target. Once the walls are Active,
 * Update lowers them after State.BONUS_BARRIER_DURATION at the current bonus index has passed, and
 * reaching the inactive position hides them again.
 */
using UnityEngine;
using System.Collections;

public class CoinWall : MonoBehaviour
{
    public enum WallState
    {
        Rising,
        Lowering,
        Active,
        Inactive
    };

    public static string COIN_WALL_ID = "/Machine/Coin_Walls";

    [SerializeField]
    private GameObject m_coin_wall_left;

    [SerializeField]
    private GameObject m_coin_wall_right;

    private WallState m_state = WallState.Inactive;

    [SerializeField]
    private PlatformFloat m_active_position_z;

    [SerializeField]
    private PlatformFloat m_inactive_position_z;

    /// <summary>
    /// Static, so the last-frame time and the pause flag are shared by every CoinWall.
    /// </summary>
    private static float s_last_frame_time;
    private static bool s_paused_timer = false;

    private float m_delta_accumulator = 0.0f;
    private float WALL_MOVE_SPEED = 1.0f;

    private float ACTIVATION_SOUND_DELAY = 0.5f;

    public void Start()
    {
        Vector3 pos = transform.localPosition;
        pos.z = m_inactive_position_z.Value;
        transform.localPosition = pos;

        m_coin_wall_left.active = false;
        m_coin_wall_right.active = false;
    }

    public void activate()
    {
        StartCoroutine(activate_coroutine());
    }

    IEnumerator activate_coroutine()
    {
        m_state = WallState.Rising;

        m_coin_wall_left.active = true;
        m_coin_wall_right.active = true;

        s_last_frame_time = Time.time;
        m_delta_accumulator = 0.0f;

        // The barrier sound plays half a second after the walls start rising.
        yield return new WaitForSeconds(ACTIVATION_SOUND_DELAY);

        State.sound_script.play_character_sfx("barriers");
    }

    public void deactivate()
    {
        m_state = WallState.Lowering;
        State.sound_script.play_character_sfx("barriers");
    }

    public void Update()
    {
        if(m_state == WallState.Inactive) return;

        // While paused, neither the timer nor the movement advances.
        if(s_paused_timer) return;

        // The accumulator starts at activation, so rising time counts toward the bonus duration.
        m_delta_accumulator += Time.time - s_last_frame_time;

        Vector3 pos = transform.localPosition;

        switch(m_state)
        {
        case WallState.Rising:
            float speed_step   = Time.deltaTime * WALL_MOVE_SPEED;
            // Rising moves toward smaller z; for example, going from 2.0 to an active z of 1.0
            // takes about one second, with the last step clamped to 1.0.
            float step_prospect = transform.localPosition.z - speed_step;

            if(step_prospect <= m_active_position_z.Value)
            {
                pos.z = m_active_position_z.Value;
                transform.localPosition = pos;
                m_state = WallState.Active;
            }
            else
            {
                pos.z = step_prospect;
                transform.localPosition = pos;
            }
            break;
        case WallState.Lowering:
            speed_step     = Time.deltaTime * WALL_MOVE_SPEED;
            step_prospect  = transform.localPosition.z + speed_step;

            if(step_prospect >= m_inactive_position_z.Value)
            {
                pos.z = m_inactive_position_z.Value;
                transform.localPosition = pos;
                m_state = WallState.Inactive;

                m_coin_wall_left.active = false;
                m_coin_wall_right.active = false;
            }
            else
            {
                pos.z = step_prospect;
                transform.localPosition = pos;
            }
            break;
        case WallState.Active:
            if(m_delta_accumulator > State.BONUS_BARRIER_DURATION[State.coin_walls_bonus_index])
            {
                deactivate();
            }
            break;
        }

        s_last_frame_time = Time.time;
    }

    public static void pause_timer(bool on_off)
    {
        s_paused_timer = on_off;

        // Resetting the reference time on unpause keeps the paused span out of every wall's
        // accumulator.
        if(!s_paused_timer)
            s_last_frame_time = Time.time;
    }
}
