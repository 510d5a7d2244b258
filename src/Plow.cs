/*
 * Moves the plow along z each physics step with MovePosition, keeping x and y at their starting
 * values. Reaching the front limit starts a new combo phase and turns the plow back. Reaching the
 * back limit scores combos, turns it forward, and saves trinkets, special coins and puzzles on the
 * field.
 */
using UnityEngine;

public enum PlowState
{
    Back,
    Forward
};

public class Plow : MonoBehaviour
{
    /// <summary>
    /// Forward travel lowers z down to 0.43; back travel raises it up to 1.48.
    /// </summary>
    private const float MAX_FOWARD = 0.43f;
    private const float MAX_BACK = 1.48f;
    private Transform m_cached_transform;
    private Rigidbody m_cached_rigidbody;
    private float m_starting_global_x_pos;
    private float m_starting_global_y_pos;
    /// <summary>
    /// Divided by State.unpaused_game_speed at Start; example: 0.55 with speed 2 gives 0.275 units
    /// per second.
    /// </summary>
    private float m_speed = 0.55f;

    /// <summary>
    /// Defaults to Back, so the plow first moves toward larger z.
    /// </summary>
    private PlowState m_current_state;

    public PlowState CurrentState
    {
        get { return m_current_state; }
    }

    public void Start()
    {
        m_cached_rigidbody = rigidbody;
        m_cached_transform = transform;

        m_cached_rigidbody.useConeFriction = false;
        // Local x and y are stored and later passed to MovePosition, which takes a world position.
        m_starting_global_x_pos = m_cached_transform.localPosition.x;
        m_starting_global_y_pos = m_cached_transform.localPosition.y;

        m_speed = m_speed / State.unpaused_game_speed;
    }

    public void FixedUpdate()
    {
        // Forward means decreasing z. Inside FixedUpdate, Time.deltaTime is the fixed step.
        Vector3 new_position = new Vector3(m_starting_global_x_pos, m_starting_global_y_pos, m_cached_transform.position.z + Time.deltaTime * m_speed * (CurrentState == PlowState.Forward ? -1 : 1));
        m_cached_rigidbody.MovePosition(new_position);

        // Each limit acts only while the plow is moving toward it, so its actions run once per
        // pass.
        if (m_cached_transform.position.z <= MAX_FOWARD && CurrentState == PlowState.Forward)
        {
            State.coin_drop_tracker_script.register_new_combo_phase();
            m_current_state = PlowState.Back;
        }
        else if (m_cached_transform.position.z >= MAX_BACK && CurrentState == PlowState.Back)
        {
            State.coin_drop_tracker_script.register_combos();
            m_current_state = PlowState.Forward;
            State.collections_manager_script.save_trinkets();
            State.spawner_script.save_special_coins_in_game();
            State.puzzle_manager_script.save_puzzles_on_field();
        }
    }
}
