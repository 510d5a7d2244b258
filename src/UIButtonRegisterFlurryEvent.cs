/*
 * Sends the configured Flurry event when the press goes down, not on release, and only while
 * enabled.
 */
using UnityEngine;


public class UIButtonRegisterFlurryEvent : MonoBehaviour
{
    [SerializeField]
    private FlurryData.FlurryEvent m_flurry_event;


    void OnPress(bool isPressed)
	{
		if (isPressed && enabled)
        {
            FlurryData.send_flurry_event(m_flurry_event);
        }
	}
}
