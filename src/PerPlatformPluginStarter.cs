/*
 * At Awake, creates the plugin prefab for a free iPhone, free iPad or Android build, then destroys
 * its own object.
 */
using UnityEngine;

public class PerPlatformPluginStarter : MonoBehaviour
{
    public GameObject iPhoneFree;
    public GameObject iPhonePro;
    public GameObject iPadFree;
    public GameObject iPadPro;
	public GameObject Android;

    private void Awake()
    {
        // Pro iPhone and iPad builds match no branch and create nothing.
        if (Platforms.platform == Platform.IphoneFree && !Platforms.isPro)
        {
            Instantiate(iPhoneFree);
        }
        else if (Platforms.platform == Platform.IpadFree && !Platforms.isPro)
        {
            Instantiate(iPadFree);
        }
		else if (Platforms.platform == Platform.Android)
		{
           Instantiate(Android);     
		}

        // Destroyed on every platform, whether or not a prefab was created.
        Destroy(gameObject);
    }
}
