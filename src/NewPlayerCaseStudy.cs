/*
 * Lets this study roll a case only for new players.
 */
using UnityEngine;

public class NewPlayerCaseStudy : CaseStudy
{
    public override bool are_case_study_conditions_met()
    {
        if(State.is_new_player)
            return true;

        return false;
    }
}
