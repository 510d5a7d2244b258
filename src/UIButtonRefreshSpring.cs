/*
 * On click, enables or disables the target's SpringPanel according to state; a missing target or
 * SpringPanel is ignored.
 */
using UnityEngine;


[AddComponentMenu("NGUI/Interaction/Button Refresh Spring (GC)")]
public class UIButtonRefreshSpring : MonoBehaviour
{
	public GameObject target;
	public bool state = true;
	
	
	void OnClick()
	{
		if(target != null)
        {
            SpringPanel sp = (SpringPanel)target.GetComponent("SpringPanel");
            if (sp != null)
            {
                sp.enabled = state;
            }
		}
	}
}
