/*
 * Rolls a case only when the game version is new.
 */
using UnityEngine;

public class UpdatingPlayerCaseStudy : CaseStudy
{
    public override bool are_case_study_conditions_met()
    {
        if(sGame.is_new_version())
            return true;

        return false;
    }
}
