/*
 * Tracks whether Game Center is enabled and whether the player is authenticated. Those flags
 * decide when authentication is attempted and when achievements are initialised.
 * start_game_center_script reads the enabled state from the gc_on PlayerPrefs key.
 */
using UnityEngine;

public class GameCenterScript : MonoBehaviour
{
    /// <summary>
    /// Static, so other code can read it without the instance.
    /// </summary>
    public static bool m_gamecenter_enabled = false;

    private string m_gc_coins_leaderboard;
    private string m_most_xp_leaderboard;

    private bool m_player_authenticated;

    public void Awake()
    {
        State.game_center_script = this;
        SessionManager.on_application_pause_event += on_application_pause;
    }

    public void start_game_center_script()
    {
        // Any other value, including a missing key, which GetInt reads as 0, leaves it disabled.
        if (PlayerPrefs.GetInt("gc_on") == 1)
        {
            m_gamecenter_enabled = true;
            authenticatePlayer();
        }
        else
        {
            m_gamecenter_enabled = false;
        }
    }

    public void Enable_Game_Center(bool on_off)
    {
        m_gamecenter_enabled = on_off;

        // Once authenticated, toggling only changes the flag and no new authentication is
        // attempted.
        if (m_player_authenticated)
        {
            return;
        }

        if (on_off)
        {
            authenticatePlayer();
        }
    }

    public void Update_Game_Center_Stuff()
    {
        // Achievements are not initialised until authentication has succeeded.
        if (!m_player_authenticated)
        {
            return;
        }

        initAchievements();
    }

    public void initAchievements()
    {
    }

    public void authenticatePlayer()
    {
    }

    public void ResetAchievements()
    {
    }

    public void updateCoinAchievements(int gc_objs_collected, bool initial_update)
    {
    }

    public void updatePrizeAchievements(bool initial_update)
    {
    }

    public void setIds()
    {
    }

    public void postScores()
    {
    }

    private void on_application_pause(bool session_ending)
    {

    }
}
