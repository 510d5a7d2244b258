/*
 * While enabled, points every listed scale toggle forward and every unscale toggle backward,
 * skipping null entries.
 */
using UnityEngine;


public class UIButtonTweenScaleToggle : MonoBehaviour
{
    [SerializeField]
    private UITweenScaleToggle[] m_objects_to_scale;
    [SerializeField]
    private UITweenScaleToggle[] m_objects_to_unscale;
    

    /// <summary>
    /// This runs for both press and release, so one tap sets the same directions twice with the
    /// same result.
    /// </summary>
    void OnPress(bool isPressed)
	{
		if (enabled)
        {
            foreach (var scale_me in m_objects_to_scale)
            {
                if (scale_me != null)
                    scale_me.set_direction(true);
            }
			
            foreach (var unscale_me in m_objects_to_unscale)
            {
                if (unscale_me != null)
                    unscale_me.set_direction(false);
            }
        }
	}
}
