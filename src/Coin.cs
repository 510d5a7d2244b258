/*
 * Per-coin behaviour on the pusher bed: type and category tests, plus short timed physics and
 * particle tweaks that other scripts trigger. Each tweak runs as a coroutine that changes a value,
 * waits, then restores it. Start resizes gold coins on older iPhones and disables the component on
 * every coin except Giant. CoinLandingTrigger reads IsDown and calls set_down so each landing is
 * handled once, while giant landings run their own sound and velocity nudge here.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Rigidbody))]
public class Coin : MonoBehaviour
{
    /// <summary>
    /// The numeric values double as indices through type_to_index and index_to_type, so renumbering
    /// members changes those indices.
    /// </summary>
    public enum Type
    {
        Gold = 0,
        Blue = 1,
        Red = 2,
        Teal = 3,
        Silver = 4,
        Orange = 5,
        GameCenter = 6,
        XP15 = 7,
        XP30 = 8,
        XP50 = 9,
        XP75 = 10,
        XP100 = 11,
        Giant = 12
    };

    /// <summary>
    /// An absolute z scale written to gold coins on older iPhones, not a multiplier.
    /// </summary>
    static float LOW_END_DEVICE_GOLD_COIN_SCALE = 1.15f;

    [SerializeField]
    private Type m_coin_type;

    [SerializeField]
    private ParticleEmitter m_emitter_fx;

    [SerializeField]
    private Collider m_collider;

    [SerializeField]
    private PlatformInt m_shake_points;

    /// <summary>
    /// Set once the coin's landing has been handled; the landing trigger ignores coins with this
    /// set.
    /// </summary>
    private bool m_touched_down = false;

    [SerializeField]
    private float m_temporary_friction_decrease_amount = 0.1f;
    [SerializeField]
    private float m_giant_coin_landing_velocity_iphone_tweak = 0.3f;

    /// <summary>
    /// These amounts are added to drag and later subtracted, so they stack on whatever drag the
    /// rigidbody already has.
    /// </summary>
    private int COIN_SHOWER_DRAG_INCREASE = 2;
    private int COIN_SHOWER_DRAG_INCREASE_BONUS_COIN = 1;
    private int COIN_SHOWER_EMITTER_NUM_EMISSIONS = 30;

    public void Awake()
    {
    }

    public void Start()
    {
        rigidbody.useConeFriction = false;

        if(!is_coin_type(Type.Giant))
        {
            // gold coin shape is reduced for low end devices
            if(Platforms.platform == Platform.iPhone && Utility.device_generation <= 2 && is_coin_type(Type.Gold))
            {
                // Only the z component is overwritten; x and y keep their existing values.
                Vector3 new_scale = transform.localScale;
                new_scale.z = LOW_END_DEVICE_GOLD_COIN_SCALE;
                transform.localScale = new_scale;
            }

            // After Start, only Giant coins keep this component enabled.
            enabled = false;
        }
    }

    public int ShakePoints
    {
        get{return m_shake_points.Value;}
    }

    public Type CoinType
    {
        get {return m_coin_type;}
        set {m_coin_type = value;}
    }

    public bool is_coin_type(Type type_in)
    {
        return (m_coin_type == type_in);
    }

    public void set_coin_dynamic_friction(float dynamic_friction)
    {
        m_collider.material.dynamicFriction = dynamic_friction;
    }

    public void temporarily_decrease_friction(float duration_in_seconds)
    {
        StartCoroutine(temporarily_decrease_friction_coroutine(duration_in_seconds));
    }

    IEnumerator temporarily_decrease_friction_coroutine(float duration_in_seconds)
    {
        // Without a collider and physics material there is nothing to change or restore.
        if( m_collider && m_collider.material)
        {
            float original_friction = m_collider.material.dynamicFriction;

            set_coin_dynamic_friction(m_temporary_friction_decrease_amount);

            yield return new WaitForSeconds(duration_in_seconds);

            // The coin may be destroyed during the wait, in which case the restore is skipped.
            if( m_collider == null || m_collider.material == null ) yield break;

            set_coin_dynamic_friction(original_friction);
        }
    }

    public void arrive_from_shower(bool bonus_coin)
    {
        StartCoroutine(arrive_from_shower_coroutine(bonus_coin));
    }

    IEnumerator arrive_from_shower_coroutine(bool bonus_coin)
    {
        Rigidbody my_rigid = rigidbody;

        float previous_minEmissions = 0;
        float previous_maxEmissions = 0;

        // For example, a bonus coin with drag 0.5 has drag 3.5 for one second, then returns to
        // 0.5.
        my_rigid.drag += COIN_SHOWER_DRAG_INCREASE;
        if (bonus_coin)
            my_rigid.drag += COIN_SHOWER_DRAG_INCREASE_BONUS_COIN;

        if(m_emitter_fx)
        {
            m_emitter_fx.emit = true;
            m_emitter_fx.useWorldSpace = true;

            // The previous emission rates are kept so the fixed burst of 30 can be undone at the
            // end.
            previous_minEmissions = m_emitter_fx.minEmission;
            previous_maxEmissions = m_emitter_fx.maxEmission;

            m_emitter_fx.minEmission = COIN_SHOWER_EMITTER_NUM_EMISSIONS;
            m_emitter_fx.maxEmission = COIN_SHOWER_EMITTER_NUM_EMISSIONS;
        }

        yield return new WaitForSeconds(1);

        // Stops here if the coin was destroyed during the first wait.
        if(my_rigid == null) yield break;


        if(m_emitter_fx)
            m_emitter_fx.emit = false;

        my_rigid.drag -= COIN_SHOWER_DRAG_INCREASE;
        if (bonus_coin)
            my_rigid.drag -= COIN_SHOWER_DRAG_INCREASE_BONUS_COIN;

        yield return new WaitForSeconds(0.4f);

        if(m_emitter_fx)
        {
            m_emitter_fx.useWorldSpace = false;
            m_emitter_fx.minEmission = previous_minEmissions;
            m_emitter_fx.maxEmission = previous_maxEmissions;
        }
    }

    public void temporarily_increase_drag(float duration_in_seconds)
    {
        StartCoroutine(temporarily_increase_drag_coroutine(duration_in_seconds));
    }

    IEnumerator temporarily_increase_drag_coroutine(float duration_in_seconds)
    {
        float original_drag = rigidbody.drag;
        // Drag is set to a fixed 15 rather than added to, and the value captured just before is
        // written back afterwards.
        rigidbody.drag = 15;

        yield return new WaitForSeconds(duration_in_seconds);

        rigidbody.drag = original_drag;
    }

    public void sparkle()
    {
        StartCoroutine(sparkle_coroutine());
    }

    IEnumerator sparkle_coroutine()
    {
       if(m_emitter_fx)
       {
           m_emitter_fx.emit = true;

           yield return new WaitForSeconds(2);

           if(m_emitter_fx)
               m_emitter_fx.emit = false;

           yield return new WaitForSeconds(2);

           // Destroying the emitter object makes m_emitter_fx compare as null in Unity, so later
           // sparkle and shower calls skip their particle parts.
           if(m_emitter_fx)
               Destroy(m_emitter_fx.gameObject);

       }
    }

    public bool IsDown{ get{return m_touched_down;}}
    public void set_down(bool status)
    {
        m_touched_down = status;
    }

    public static bool is_category_basic_coin(Type type_in)
    {
        // Only Gold counts as basic; the landing trigger gives basic coins the friction, sound and
        // silver bonus handling.
        return (type_in == Type.Gold);
    }

    public bool IsCategoryBasicCoin
    {
        get{return is_category_basic_coin(m_coin_type);}
    }

    public static bool is_category_xp_coin(Type type_in)
    {
        return (type_in == Type.XP15 || type_in == Type.XP30 || type_in == Type.XP50 || type_in == Type.XP75 || type_in == Type.XP100);
    }

    public bool IsCategoryXpCoin
    {
        get{return is_category_xp_coin(m_coin_type);}
    }

    public static int type_to_index(Type type_in)
    {
        return (int)type_in;
    }

    public static Type index_to_type(int index_in)
    {
        return (Type)index_in;
    }

    public int TypeIndex
    {
        get {return (int)m_coin_type;}
    }

    public void do_giant_coin_landing_effects()
    {
        StartCoroutine(do_giant_coin_landing_effects_coroutine());
    }

    IEnumerator do_giant_coin_landing_effects_coroutine()
    {
        State.sound_script.play_collision_sfx("giant_coin_landing");

        // On iPhone the coin waits briefly and then gets a small push in z velocity; other
        // platforms skip this.
        if (Platforms.platform == Platform.iPhone)
        {
            yield return new WaitForSeconds(0.01f);

            if (rigidbody)
            {
                Vector3 vel = rigidbody.velocity;
                vel.z += m_giant_coin_landing_velocity_iphone_tweak;
                rigidbody.velocity = vel;
            }
        }


        // The trigger also marks the coin down straight away, so the IsDown guard holds during the
        // wait above.
        set_down(true);

        State.sound_script.play_collision_sfx_with_delay("many_coins_clanging",0.5f);
    }

    public static void play_coin_landing_sound()
    {
        // Integer Random.Range excludes 4, so each of the three sounds has a one-in-three chance.
        int random_roll = Random.Range(1,4);

        if(random_roll == 1)
        {
            State.sound_script.play_collision_sfx("new_coin_landing_a");
        }
        else if(random_roll == 2)
        {
            State.sound_script.play_collision_sfx("new_coin_landing_b");
        }
        else
        {
            State.sound_script.play_collision_sfx("new_coin_landing_c");
        }
    }
}
