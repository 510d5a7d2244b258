/*
 * At Awake, decides whether PlayHaven is supported. It clears the static playhaven_supported flag
 * for OS versions below 2.2, Amazon builds or blocked Android IDs. It destroys the manager object
 * when unsupported, then destroys its own object.
 */
using UnityEngine;

public class PlayHavenScript : MonoBehaviour
{
    /// <summary>
    /// Static and starting true; only this class sets it false.
    /// </summary>
    public static bool playhaven_supported = true;

    public GameObject m_playhaven_manager;

    private static string[] BLOCKED_DEVICES = new string[]
    {
        "9774d56d682e549c"
    };

    private void validity_checks()
    {
    }

    private void Awake()
    {
        validity_checks();
        create_playhaven_object();
        Destroy(gameObject);
    }

    private void create_playhaven_object()
    {
        if (!SystemInfoHelper.OSVersionIsGreaterOrEqualToThisVersion("2.2f") || Platforms.isAmazon)
        {
            playhaven_supported = false;
            Debug.LogWarning("Playhaven Not Supported For " + SystemInfoHelper.GetOSVersionNumber());
        }

        string android_id = SystemInfoHelper.get_android_id();
        // A match clears the flag; the loop still checks the remaining entries.
        foreach (string blocked_id in BLOCKED_DEVICES)
        {
            if (blocked_id == android_id)
            {
                playhaven_supported = false;
                Debug.LogWarning("Playhaven Not Supported For Android ID:" + android_id);
            }
        }

        if (!playhaven_supported)
        {
            // Only the referenced manager object is destroyed; the flag stays false for other code
            // to read.
            Destroy(m_playhaven_manager);
        }
    }
}
