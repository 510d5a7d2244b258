/*
 * Runs one persistent split test. Awake gathers every child Case, and load_profile_case either
 * restores the case whose id is stored under the PlayerPrefs key, or, when no key exists and the
 * eligibility check passes, rolls a weighted case, saves its id and sends one analytics event with
 * the event name and the case's parameter pair. Every path first checks the platform filter, so on
 * a non-matching build nothing loads and get_selected_case returns null. Loading is meant to
 * happen once; get_selected_case loads lazily if it has not.
 */
using UnityEngine;
using System.Collections.Generic;

public class CaseStudy : MonoBehaviour
{
    [SerializeField]
    private string m_event_name = string.Empty;

    [SerializeField]
    private string m_player_pref_key = string.Empty;

    [SerializeField]
    private CoinDozerPlatform[] m_effected_platforms;

    [SerializeField]
    public bool m_output_debug_data = false;

    /// <summary>
    /// Child order here is the order in which weights are consumed by create_profile_case and ids
    /// are searched by get_case.
    /// </summary>
    private List<Case> m_all_cases = new List<Case>();

    private Case m_my_case = null;
    /// <summary>
    /// Set as soon as a load passes the platform check, even if no case results, so later loads
    /// never reroll.
    /// </summary>
    private bool m_loaded_profile_case = false;

    public void Awake()
    {
        Component[] cases = GetComponentsInChildren<Case>();

        if ( cases.Length == 0)
            Debug.LogError(gameObject.name+": no Case components found!");

        foreach ( Component c in cases)
        {
            Case c_c = c as Case;
            m_all_cases.Add(c_c);
        }
    }

    private bool is_case_correct_platform()
    {
        // An empty list means the study runs on every platform; otherwise one matching entry is
        // enough.
        if (m_effected_platforms.Length == 0)
            return true;

        for(int i =0; i < m_effected_platforms.Length; i++)
        {
            if( m_effected_platforms[i].is_correct_platform() )
                return true;
        }

        return false;
    }

    public Case get_selected_case()
    {
        if( ! is_case_correct_platform() )
            return null;

        if(!did_load_profile_case())
        {
            Debug.LogWarning(gameObject.name+": Trying to get profile without calling load first");
            load_profile_case();
        }
        return m_my_case;
    }

    private bool did_load_profile_case()
    {
        return m_loaded_profile_case;
    }

    private void send_event()
    {
        if( ! is_case_correct_platform() )
            return;

        if(!did_load_profile_case())
        {
            Debug.LogError("Trying to get profile without calling load first");
            return;
        }

        if(m_my_case != null)
        {
            // All three strings are required; if any is empty, an error is logged and nothing is
            // sent.
            if( m_event_name == string.Empty || 
                m_my_case.m_parameter_name == string.Empty ||
                m_my_case.m_parameter_value == string.Empty)
            {
                Debug.LogError("Trying to send a Flurry Event with empty strings");
                return;
            }

            FlurryData.send_flurry_event(new string[3]{m_event_name,m_my_case.m_parameter_name,m_my_case.m_parameter_value});
        }
    }

    private bool save_profile_case()
    {
        if( ! is_case_correct_platform() )
            return false;

        if(!did_load_profile_case())
        {
            Debug.LogError("Trying to save profile without calling load first");
            return false;
        }

        if(m_my_case == null)
        {
            Debug.LogError("m_my_case is null");
            return false;
        }

        if(m_player_pref_key == string.Empty)
        {
            Debug.LogError("m_player_pref_key is empty");
            return false;
        }

        PlayerPrefs.SetInt(m_player_pref_key,m_my_case.m_playerpref_id);
        return true;
    }

    public bool load_profile_case()
    {
        if( ! is_case_correct_platform() )
             return false;

        if(did_load_profile_case())
        {
            Debug.LogError(gameObject.name+": Trying to load profile more than once");
            // A repeated load keeps the earlier outcome and only reports whether a case is set.
            return m_my_case != null;
        }

        m_loaded_profile_case = true;

        if (PlayerPrefs.HasKey(m_player_pref_key))
        {
            Case c = get_case(PlayerPrefs.GetInt(m_player_pref_key,-1));
            // A stored id that matches no child leaves m_my_case null and does not reroll, so the
            // player stays outside the study.
            if( c != null)
            {
                m_my_case = c;
                if(m_output_debug_data)
                    Debug.LogWarning("Loaded Case: "+gameObject.name+" > "+m_my_case.gameObject.name);
                return true;
            }
            else
            {
                if(m_output_debug_data)
                    Debug.LogWarning(gameObject.name+": Loaded with no matching case");
            }
        }
        else
        {
            // Only players with no saved id who pass the subclass check get a case; others return
            // false without writing the key.
            if(are_case_study_conditions_met())
            {
                generate_new_profile_case();
                if(m_output_debug_data && m_my_case != null)
                    Debug.LogWarning(gameObject.name+": Generated Case > "+m_my_case.gameObject.name);
                return m_my_case != null;
            }
            else
            {
                return false;
            }
        }
        return false;
    }

    private Case get_case(int id)
    {
        for(int i = 0; i < m_all_cases.Count; i++)
        {
            if( id == m_all_cases[i].m_playerpref_id)
            {
                return m_all_cases[i];
            }
        }
        return null;
    }

    public virtual bool are_case_study_conditions_met()
    {
        return true;
    }

    private void generate_new_profile_case()
    {
        Case case_prospect = create_profile_case();
        if ( case_prospect == null) return;

        m_my_case = case_prospect;
        // Saving happens before sending, so the id persists even if the event is refused for empty
        // strings.
        save_profile_case();
        send_event();
    }

    private Case create_profile_case()
    {
        // Integer Random.Range excludes the upper bound, so the roll is 1 to 100. Each weight is
        // subtracted in order, and the first case that brings the roll to zero or below wins. With
        // weights 30 and 70, a roll of 45 drops to 15 and then to -55, so the second case is
        // picked. If the weights sum to less than 100, high rolls pick nothing and null is
        // returned.
        int random_number = Random.Range(1,101);

        if(m_output_debug_data)
            Debug.LogWarning(gameObject.name+": Random Roll > "+random_number.ToString());

        for(int i = 0; i < m_all_cases.Count; i++ )
        {
            random_number -= m_all_cases[i].m_proc_chance;

            if(random_number <= 0)
            {
                return m_all_cases[i];
            }
        }

        Debug.LogError("Random generation failed");
        return null;
    }

    /// <summary>
    /// Hook the manager calls after loading when the game version is new; it does nothing in this
    /// base class.
    /// </summary>
    public virtual void patch_code()
    {
    }
}
