/*
 * Credits cross-promotion coins and, a few seconds after being asked, decides whether to poll for
 * a featured app for a player who still has no coins. redeem_tap_points compares a running total
 * against the one kept in PlayerPrefs, so only growth since the last report is credited.
 */
using System;
using System.Collections;
using UnityEngine;

public class CrossPromo : MonoBehaviour
{
    private bool m_checking_rules = false;

    [SerializeField]
    public bool m_should_poll_crosspromo_featured_app = true;

    public void Awake()
    {
        State.cross_promo_script = this;
    }

    public void start_cross_promo()
    {
    }

    public void poll_crosspromo_featured_app()
    {
    }

    public void redeem_tap_points(int total_cp_coins)
    {
        // Negative totals are ignored and the stored count is left unchanged.
        if (total_cp_coins < 0) { return; }

        int coins_rec = PlayerPrefs.GetInt("cp_coins_rec", 0);

        int coin_diff = total_cp_coins - coins_rec;
        // Stored before the check, so a lower total resets the baseline. Example: stored 30,
        // report 20 credits nothing; a later report of 45 credits 25.
        PlayerPrefs.SetInt("cp_coins_rec", total_cp_coins);

        if (coin_diff < 1) { return; }

        State.IAP_script.apply_purchase("+ " + coin_diff + " Coins! (CP)", coin_diff, Products.Coins);
    }

    public bool should_poll()
    {
        if ((Platforms.platform == Platform.IphoneFree) && Platforms.isPro)
        {
            DateTime now = DateTime.Now;
            // iPhone pro builds poll only once more than seven days have passed since the date
            // read under install_time.
            return now.Subtract(TimeUtility.get_date_from_key("install_time",now)).TotalDays > 7; // End of week 1
        }
        return true;
    }

    public void check_rules_and_pop_up()
    {
        StartCoroutine(check_rules_and_pop_up_coroutine());
    }

    private IEnumerator check_rules_and_pop_up_coroutine()
    {
        int wait_time = 6;
        if (State.is_new_player)
        {
            // New players get 9 s instead of 6 before the poll.
            wait_time = 9;
        }

        // A second call while a check is running ends at once.
        if (m_checking_rules)
        {
            yield break;
        }

        m_checking_rules = true;

        for (int i = 0; i < wait_time; i += 1)
        {
            yield return new WaitForSeconds(1.0f);
            // Checked each second; any coins end the check without polling.
            if (State.player_coins > 0)
            {
                m_checking_rules = false;
                yield break;
            }
        }

        m_checking_rules = false;
        if (State.player_coins > 0)
        {
            yield break;
        }

        if (should_poll())
        {
            poll_crosspromo_featured_app();
        }
    }
}
