/*
 * One level-up reward on a scene object. Its inspector-set Type decides which game system
 * give_bonus calls. LevelBonusManager stores on it how many times its type has been awarded in
 * earlier levels.
 */
using UnityEngine;

public class LevelBonus : MonoBehaviour
{
    /// <summary>
    /// Default has no action; give_bonus only logs an error for it.
    /// </summary>
    public enum Type
    {
        Default,
        CoinWall,
        CoinShower,
        GiantCoin,
        SilverCoins,
        RegenLimit,
        GiftCoin,
    };

    [SerializeField] private Type m_bonus_type;

    /// <summary>
    /// Written by LevelBonusManager from the level count, not incremented here.
    /// </summary>
    private int m_total_bonuses_awarded;

    public Type get_bonus_type()
    {
        return m_bonus_type;
    }

    public int get_total_bonuses_awarded()
    {
        return m_total_bonuses_awarded;
    }

    public void set_total_bonuses_awarded(int total_rewards)
    {
        m_total_bonuses_awarded = total_rewards;
    }

    public void give_bonus()
    {
        switch (m_bonus_type)
        {
        case Type.CoinWall:
            do_coin_wall_bonus();
            break;
        case Type.CoinShower:
            do_coin_shower_bonus();
            break;
        case Type.GiantCoin:
            do_giant_coin_bonus();
            break;
        case Type.SilverCoins:
            do_silver_coin_bonus();
            break;
        case Type.RegenLimit:
            do_regen_limit_bonus();
            break;
        case Type.GiftCoin:
            do_gift_coin_bonus();
            break;
        default:
            // Reached for Default or any value without a case.
            Debug.LogError("no bonus setup for " + m_bonus_type);
            break;
        }
    }

    private void do_coin_wall_bonus()
    {
        // The coin wall is found by name; if it is absent or has no CoinWall component, the bonus
        // does nothing.
        GameObject coin_wall_object = GameObject.Find(CoinWall.COIN_WALL_ID);
        if (coin_wall_object != null)
        {
            CoinWall script = coin_wall_object.GetComponent<CoinWall>();
            if (script != null)
            {
                script.activate();
            }
        }
    }

    private void do_coin_shower_bonus()
    {
        State.spawner_script.coin_shower();
    }

    private void do_giant_coin_bonus()
    {
        State.spawner_script.spawn_giant_coin();
    }

    private void do_silver_coin_bonus()
    {
        State.spawner_script.perform_level_bonus_silver_coin();
    }

    private void do_regen_limit_bonus()
    {
        // Only queues the popup; LevelBonusManager.get_regen_limit_bonus returns how often this
        // type has been awarded.
        State.progression_script.enqueue_regen_limit_popup();
    }

    private void do_gift_coin_bonus()
    {
        State.spawner_script.apply_gift_coin_effect();
    }
}
