/*
 * Drives one AdMob banner through the AdMobAndroid plugin. Start subscribes to the plugin's ad
 * events and to NetworkStateManager's connection changes, then runs init_admob once. init_admob
 * checks reachability, platform and device generation, then initialises the plugin. It creates the
 * banner only if external banner ads are wanted. Ad-received and ad-failed events switch the ad
 * system's internal ad off or on and show or hide the banner. A regained connection reruns
 * init_admob through a coroutine that spaces banner creations at least ten seconds apart.
 */
using System.Collections;
using UnityEngine;

public class AdMobScript : MonoBehaviour
{
    /// <summary>
    /// Time.time of the latest create_banner call. Because it starts at 0, a reconnect within the
    /// first ten seconds of play is delayed as if a banner had just been made.
    /// </summary>
    private static float s_time_of_last_create_banner = 0;
    /// <summary>
    /// Last visibility asked for. received_ad_event reapplies it, so a banner that arrives after a
    /// hide request stays hidden.
    /// </summary>
    private static bool s_is_banner_showing;

    /// <summary>
    /// Lets only one delayed init run at a time; reconnects during the wait end at once.
    /// </summary>
    private bool m_init_admob_coroutine_active;

    private float MIN_TIME_BETWEEN_CREATE_BANNER = 10.0f;
    /// <summary>
    /// Floor for the wait, so a coroutine that does wait yields at least 0.1 s even when the
    /// spacing has almost elapsed.
    /// </summary>
    private float MIN_CREATE_BANNER_YIELD = 0.1f;

    public void Awake()
    {
        State.admob_script = this;
    }

    public void Start()
    {
        AdMobAndroidManager.failedToReceiveAdEvent += failed_to_receive_ad_event; //notify subscribers that an internal error has occurred and pass the error string
        AdMobAndroidManager.receivedAdEvent += received_ad_event; //notify subscribers that an ad was successfully received

        NetworkStateManager.add_connected_event(connection_changed_event);

        init_admob();
        // Set after init_admob, so the first received ad shows the banner unless
        // set_banner_visible(false) is called before it arrives.
        s_is_banner_showing = true;
    }

    private void received_ad_event()
    {
        // With external banners off, the internal ad state is left as it is.
        if( ! AdSystem.should_show_external_banner_ads() ) { return; }

        // A real ad arrived, so the internal ad is switched off; failed_to_receive_ad_event
        // switches it back on.
        State.ad_system_script.set_internal_ad_active( false );

        if (s_is_banner_showing)
        {
            show_banner();    // display the banner if try to show before
        }
        else
        {
            hide_banner();    // otherwise the banner will not be hidden
        }
    }

    private void failed_to_receive_ad_event(string error)
    {
        State.ad_system_script.set_internal_ad_active( true );
        hide_banner();
    }

    private void init_admob()
    {
        // Without a network nothing is initialised; connection_changed_event retries once
        // NetworkStateManager reports a connection.
        if( Application.internetReachability == NetworkReachability.NotReachable )
        {
            return;
        }

        if ((Platforms.platform == Platform.Android) && (Utility.device_generation < 3))
        {
            return;
        }

        if (Platforms.platform == Platform.IphoneFree)
        {
            if (Utility.device_generation <= 2)
            {
                return;
            }

            if (!SystemInfoHelper.OSVersionIsGreaterOrEqualToThisVersion("3.2f"))
            {
                return;
            }
        }

        // The plugin is initialised even when banners are off, but a banner is only created when
        // should_show_external_banner_ads allows it.
        init_plugin(AppIDs.AdMobID);

        if (!AdSystem.should_show_external_banner_ads())
        {
            return;
        }

        create_banner();
    }

    private IEnumerator init_admob_coroutine()
    {
        if (!m_init_admob_coroutine_active)
        {
            m_init_admob_coroutine_active = true;

            // Example: a banner created at Time.time 4 and a reconnect at 7 gives 3 s elapsed, so
            // the wait is max(10 - 3, 0.1) = 7 s before init_admob runs.
            float time_since_last_create_banner = Time.time - s_time_of_last_create_banner;
            if( time_since_last_create_banner < MIN_TIME_BETWEEN_CREATE_BANNER )
            {
                yield return new WaitForSeconds(  Mathf.Max( ( MIN_TIME_BETWEEN_CREATE_BANNER - time_since_last_create_banner ), MIN_CREATE_BANNER_YIELD ) );
            }

            init_admob();
            
            // Cleared after init so the next reconnect can start a new attempt.
            m_init_admob_coroutine_active = false;
        }
        yield break;
    }

    private void connection_changed_event(bool connected)
    {
        if (connected)
        {
            StartCoroutine(init_admob_coroutine());
        }
        else
        {
            hide_banner();
        }
    }

    public static void set_banner_visible(bool visible)
    {
        if (visible)
        {
            show_banner();
        }
        else
        {
            hide_banner();
        }

        // Stored so received_ad_event can reapply this choice to a later ad.
        s_is_banner_showing = visible;
    }

    private static void hide_banner()
    {
        // hideBanner takes a hide flag: true hides and false shows.
        AdMobAndroid.hideBanner(true);
    }

    private static void show_banner()
    {
        AdMobAndroid.hideBanner(false);
    }

    private static void init_plugin(string id)
    {
        AdMobAndroid.init(id);
    }

    public static void destroy_banner()
    {
        AdMobAndroid.destroyBanner();
    }

    private static void create_banner()
    {
        AdMobAndroid.createBanner(AdMobAndroidAd.advanced_360_by_50, AdMobAdPlacement.top_center_not_overlapping );
        // Read by init_admob_coroutine to enforce the spacing.
        s_time_of_last_create_banner = Time.time;
    }
}
