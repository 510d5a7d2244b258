/*
 * Cycles through an inspector-ordered list of level bonuses, one per level. init runs once: it
 * picks list A or B from the case study group, moves each distinct bonus icon to a shared display
 * position, then calls update_level_bonus. For a given level, update_level_bonus picks the slot,
 * shows only that bonus's icon and recomputes each bonus's award count from earlier levels.
 * give_level_bonus awards the selected slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBonusManager : MonoBehaviour
{
    /// <summary>
    /// Active list; the same bonus object may fill more than one slot.
    /// </summary>
    private LevelBonus[] m_level_bonuses_ordered;
    [SerializeField]
    private LevelBonus[] LEVEL_BONUSES_A;
    [SerializeField]
    private LevelBonus[] LEVEL_BONUSES_B;
    [SerializeField]
    private Transform m_level_bonus_icon_display_position;

    /// <summary>
    /// Distinct bonuses of the active list, used for icon toggling and award counts.
    /// </summary>
    private List<LevelBonus> m_all_level_bonuses = new List<LevelBonus>();
    /// <summary>
    /// Slot in m_level_bonuses_ordered picked for the current level.
    /// </summary>
    private int m_level_bonus_counter;

    private bool m_initialized_level_bonus_manager=false;

    public void Awake()
    {
        State.level_bonus_manager_script = this;
    }

    public void init(int current_level)
    {
        // Later calls are ignored even with a different level; update_level_bonus handles level
        // changes.
        if(m_initialized_level_bonus_manager) { return; }

        string group = State.case_study_manager_script.get_regen_limit_ab_case_selected();

        LevelBonus[] all_level_bonuses = LEVEL_BONUSES_A;
        // An unknown group falls back to list A after logging.
        if( group.Equals( CaseStudyManager.LEVEL_BONUS_REGEN_LIMIT_B_PARAM_VALUE ) )
        {
            all_level_bonuses = LEVEL_BONUSES_B;
        }
        else if( group.Equals( CaseStudyManager.LEVEL_BONUS_REGEN_LIMIT_A_PARAM_VALUE ) )
        {
            // default case.
        }
        else
        {
            Debug.LogError( "LevelBonusManager: no case setup for " + group );
        }

        m_level_bonuses_ordered = all_level_bonuses;
        for (int i = 0; i < m_level_bonuses_ordered.Length; ++i)
        {
            // Contains skips repeated entries, so each object is moved and listed once.
            if (!m_all_level_bonuses.Contains(m_level_bonuses_ordered[i]))
            {
                // Gives every icon the same local offset, so only one is seen at a time.
                m_level_bonuses_ordered[i].transform.localPosition = m_level_bonus_icon_display_position.localPosition;
                m_all_level_bonuses.Add(m_level_bonuses_ordered[i]);
            }
        }

        update_level_bonus(current_level);

        m_initialized_level_bonus_manager=true;
    }

    public int get_regen_limit_bonus()
    {
        // Before init this logs and returns 0.
        if( ! m_initialized_level_bonus_manager )
        {
            Debug.LogError("get_regen_limit_bonus() called before init_level_bonus_manager()");
            return 0;
        }
        return get_level_bonuses_awarded_of_type(State.progression_script.get_current_level(), LevelBonus.Type.RegenLimit);
    }

    public void update_level_bonus(int current_level)
    {
        // Levels count from 1 here. Example with 4 slots: level 1 gives slot 0, level 5 slot 0
        // again, level 6 slot 1.
        m_level_bonus_counter = (current_level - 1) % m_level_bonuses_ordered.Length; 

        show_level_bonus_icon(m_level_bonuses_ordered[m_level_bonus_counter]);
        update_all_total_bonus_awarded(current_level);
    }

    public void give_level_bonus()
    {
        m_level_bonuses_ordered[m_level_bonus_counter].give_bonus();
    }

    private void show_level_bonus_icon(LevelBonus level_bonus)
    {
        for (int i = 0; i < m_all_level_bonuses.Count; ++i)
        {
            if (m_all_level_bonuses[i] == level_bonus)
            {
                // Every other bonus object is deactivated, leaving one icon visible.
                m_all_level_bonuses[i].gameObject.active = true;
            }
            else
            {
                m_all_level_bonuses[i].gameObject.active = false;
            }
        }
    }

    private int get_level_bonuses_awarded_of_type(int current_level, LevelBonus.Type level_bonus_type)
    {
        for( int i=0; i<m_all_level_bonuses.Count; ++i)
        {
            // Counts are per type, so any object of that type gives the same number.
            if( m_all_level_bonuses[i].get_bonus_type()== level_bonus_type )
            {
                return m_all_level_bonuses[i].get_total_bonuses_awarded();
            }
        }

        // A type absent from the active list yields 0.
        Debug.LogError( "get_level_bonuses_awarded_of_type() search failed");
        return 0;
    }

    private void update_all_total_bonus_awarded(int current_level)
    {
        for (int i = 0; i < m_all_level_bonuses.Count; ++i)
        {
            m_all_level_bonuses[i].set_total_bonuses_awarded(get_total_bonus_awarded(current_level, m_all_level_bonuses[i]));
        }
    }

    // look ma, O(n^2)!
    private int get_total_bonus_awarded(int current_level, LevelBonus level_bonus)
    {
        int total_bonuses = 0;
        // Slot i comes up at levels i+1, i+1+n and so on, and each such level below current_level
        // counts. Example: n=3, types [A,B,A], level 5, type A: slot 0 at levels 1 and 4 gives 2,
        // slot 2 at level 3 gives 1, total 3.
        for (int i = 0; i < m_level_bonuses_ordered.Length; ++i)
        {
            if (m_level_bonuses_ordered[i].get_bonus_type() == level_bonus.get_bonus_type())
            {
                int j = i + 1;
                while (j < current_level)
                {
                    ++total_bonuses;
                    j += m_level_bonuses_ordered.Length;
                }
            }
        }
        return total_bonuses;
    }
}
