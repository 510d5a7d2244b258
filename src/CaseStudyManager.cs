/*
 * Turns each configured CaseStudy into a concrete game setting. Awake only registers this object
 * in State. The first call to any getter loads every study in a fixed order, lets each study patch
 * itself when the game version is new, and sets a flag so later calls skip loading. Each getter
 * then reads the selected Case and maps its parameter value or id to a result. When no case is
 * selected, it falls back to a default such as the A variant, 55 coins, -1 or false.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaseStudyManager : MonoBehaviour
{
    /// <summary>
    /// Coins given when no starting-coins case applies.
    /// </summary>
    private const int STARTING_COINS_AMOUNT = 55;

    [SerializeField]
    private NewPlayerCaseStudy m_starting_coins_case_study;

    [SerializeField]
    private NewPlayerCaseStudy m_tap_message_case_study;


    [SerializeField]
    private NewPlayerCaseStudy m_offline_regen_case_study;

    public const string OFFLINE_REGEN_A_PARAM_VALUE = "OneCoinPer9minutes";
    public const string OFFLINE_REGEN_B_PARAM_VALUE = "OneCoinPer6minutes";


    [SerializeField]
    private NewPlayerCaseStudy m_level_bonus_regen_limit_case_study;

    public const string LEVEL_BONUS_REGEN_LIMIT_A_PARAM_VALUE = "45plusEvery5thLevel";
    public const string LEVEL_BONUS_REGEN_LIMIT_B_PARAM_VALUE = "40plusEvery10thLevel";

    [SerializeField]
    private NewPlayerCaseStudy m_iap_validation_new_player_case_study;

    [SerializeField]
    private UpdatingPlayerCaseStudy m_iap_validation_updating_player_case_study;

    public const string IAP_VALIDATION_NEW_PLAYER_BLOCKING         = "NewPlayerBlocking";
    public const string IAP_VALIDATION_UPDATING_PLAYER_BLOCKING    = "UpdatingPlayerBlocking";


    [SerializeField]
    private NewPlayerCaseStudy m_welcome_interstitial_new_player_case_study;

    [SerializeField]
    private UpdatingPlayerCaseStudy m_welcome_interstitial_updating_player_case_study;

    public const string WELCOME_INTERSTITIAL_A = "ShowWelcomeInterstitialA";


    [SerializeField]
    private NewPlayerCaseStudy m_new_player_sale_case_study;

    public const string NEW_PLAYER_SALE_A = "after_3_days";
    public const string NEW_PLAYER_SALE_B = "on_first_day";


    /// <summary>
    /// Guards load_case_study_manager so the studies are loaded and patched once per manager.
    /// </summary>
    private bool m_loaded_case_study_manager = false;
    private List<CaseStudy> m_all_case_studies = new List<CaseStudy>();

    public void Awake()
    {
        State.case_study_manager_script = this;
    }

    private void load_case_study_manager()
    {
        if (m_loaded_case_study_manager == true)
            return;

        m_all_case_studies.Add(m_starting_coins_case_study);
        m_all_case_studies.Add(m_tap_message_case_study);
        m_all_case_studies.Add(m_offline_regen_case_study);
        m_all_case_studies.Add(m_level_bonus_regen_limit_case_study);
        m_all_case_studies.Add(m_iap_validation_new_player_case_study);
        m_all_case_studies.Add(m_iap_validation_updating_player_case_study);
        m_all_case_studies.Add(m_welcome_interstitial_new_player_case_study);
        m_all_case_studies.Add(m_welcome_interstitial_updating_player_case_study);
        m_all_case_studies.Add(m_new_player_sale_case_study);

        foreach (CaseStudy cs in m_all_case_studies)
        {
            // Loading here, before any getter reads a case, keeps get_selected_case from taking
            // its lazy-load path.
            cs.load_profile_case();

            // patch_code runs after load so a study can adjust the case it has just restored.
            if (sGame.is_new_version())
                cs.patch_code();
        }

        m_loaded_case_study_manager = true;
    }

    public int get_starting_coins_amount_case_study()
    {
        if (m_loaded_case_study_manager == false)
            load_case_study_manager();

        // Unity's object truth test skips the study when the field is unassigned.
        if(m_starting_coins_case_study)
        {
            Case c = m_starting_coins_case_study.get_selected_case();
            if(c!=null)
            {
                // The parameter value must be an integer string, since int.Parse throws otherwise;
                // for example, "60" gives 60 starting coins.
                return int.Parse(c.m_parameter_value);
            }
        }
        return STARTING_COINS_AMOUNT;
    }

    public int get_tap_message_case()
    {
        if (m_loaded_case_study_manager == false)
            load_case_study_manager();

        // Conditions are checked again on every call, so a player who got a case while new gets -1
        // once State no longer marks them as a new player.
        if(m_tap_message_case_study && !m_tap_message_case_study.are_case_study_conditions_met() )
            return -1;

        if(m_tap_message_case_study)
        {
            Case c = m_tap_message_case_study.get_selected_case();
            if(c!=null)
            {
                // This study reports the case id itself rather than its parameter value.
                return c.m_playerpref_id;
            }
        }
        return -1;
    }

    public string get_offline_regen_ab_case_selected()
    {
        if (m_loaded_case_study_manager == false)
            load_case_study_manager();

        // The study field must be assigned before this runs.
        Case c = m_offline_regen_case_study.get_selected_case();
        if(c != null)
        {
            return c.m_parameter_value;
        }
        else
        {
            return OFFLINE_REGEN_A_PARAM_VALUE;
        }
    }

    public string get_regen_limit_ab_case_selected()
    {
        if (m_loaded_case_study_manager == false)
            load_case_study_manager();

        Case c = m_level_bonus_regen_limit_case_study.get_selected_case();
        if(c != null)
        {
            return c.m_parameter_value;
        }
        else
        {
            return LEVEL_BONUS_REGEN_LIMIT_A_PARAM_VALUE;
        }
    }

    public bool should_block_invalidated_iap()
    {
        if (m_loaded_case_study_manager == false)
            load_case_study_manager();

        // Both studies are queried on each call. The new-player case wins whenever one exists, and
        // the updating-player study decides only otherwise.
        Case c_newbie = m_iap_validation_new_player_case_study.get_selected_case();
        Case c_updated = m_iap_validation_updating_player_case_study.get_selected_case();

        if(c_newbie != null)
        {
            // Each study blocks only when its own blocking value is selected; any other value
            // means do not block.
            return c_newbie.m_parameter_value == IAP_VALIDATION_NEW_PLAYER_BLOCKING;
        }
        else if(c_updated != null)
        {
            return c_updated.m_parameter_value == IAP_VALIDATION_UPDATING_PLAYER_BLOCKING;
        }

        return false;
    }

    public bool should_show_welcome_interstitial_a()
    {
        if (m_loaded_case_study_manager == false)
            load_case_study_manager();

        Case c_newbie  = m_welcome_interstitial_new_player_case_study.get_selected_case();
        Case c_updated = m_welcome_interstitial_updating_player_case_study.get_selected_case();

        // Uses the same precedence as should_block_invalidated_iap: the new-player case first,
        // then the updating-player case.
        if(c_newbie != null)
        {
            return c_newbie.m_parameter_value == WELCOME_INTERSTITIAL_A;
        }
        else if(c_updated != null)
        {
            return c_updated.m_parameter_value == WELCOME_INTERSTITIAL_A;
        }

        return false;
    }

    public string get_new_player_sale_case_selected()
    {
        if (m_loaded_case_study_manager == false)
            load_case_study_manager();

        Case c = m_new_player_sale_case_study.get_selected_case();
        if( c!= null)
        {
            return c.m_parameter_value;
        }

        // Players outside the sale study get the after_3_days variant.
        return NEW_PLAYER_SALE_A;
    }
}
