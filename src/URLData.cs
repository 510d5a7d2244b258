/*
 * Supplies store links and app-to-app URL schemes for a fixed set of related apps, chosen by the
 * current platform. Awake records the instance and fills a static Hashtable keyed by AppType with
 * Google or Amazon package identifiers on Android, or store page URLs on iPad and iPhone.
 * get_app_url reads that table, so it returns only empty strings until some URLData has run Awake;
 * get_instance guarantees one exists. The scheme and privacy policy properties are computed
 * directly from constants and need no instance.
 */
using UnityEngine;
using System.Collections;

public class URLData : MonoBehaviour
{

    /// <summary>
    /// Keys for s_external_urls; every value is set in each platform branch of Awake.
    /// </summary>
    public enum AppType
    {
        HorseFrenzy,
        PrizeClaw,
        Paplinko,
        CookieDozer,
        CoinDozerSeasons,
        CoinDozerWorldTour,
        CoinDozerPro
    }

    // Google Version APK bundle identifiers:
    private const string HORSE_FRENZY_EXTERNAL_URL_GOOGLE = "com.dalratec.HorseFrenzy";
    private const string PRIZE_CLAW_EXTERNAL_URL_GOOGLE = "com.dalratec.PrizeClaw";
    private const string PAPLINKO_EXTERNAL_URL_GOOGLE = "com.dalratec.Paplinko";
    private const string COOKIE_DOZER_EXTERNAL_URL_GOOGLE = "com.leftover.CookieDozer";
    private const string COIN_DOZER_SEASONS_EXTERNAL_URL_GOOGLE = "com.dalratec.CoinDozerSeasons";
    private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_GOOGLE = "com.dalratec.CoinDozerWorld";
    /// <summary>
    /// An empty identifier is stored as a non-null entry, so get_app_url returns it as an empty
    /// string without logging.
    /// </summary>
    private const string COIN_DOZER_PRO_EXTERNAL_URL_GOOGLE = "";

    // Amazon Version bundle identifiers:
    private const string HORSE_FRENZY_EXTERNAL_URL_AMAZON = "";
    /// <summary>
    /// On Amazon builds only two apps have identifiers; the rest map to empty strings.
    /// </summary>
    private const string PRIZE_CLAW_EXTERNAL_URL_AMAZON = "com.dalratec.PrizeClaw";
    private const string PAPLINKO_EXTERNAL_URL_AMAZON = "com.dalratec.Paplinko";
    private const string COOKIE_DOZER_EXTERNAL_URL_AMAZON = "";
    private const string COIN_DOZER_SEASONS_EXTERNAL_URL_AMAZON = "";
    private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_AMAZON = "";
    private const string COIN_DOZER_PRO_EXTERNAL_URL_AMAZON = "";

    // iPad external URLS:
    private const string HORSE_FRENZY_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/horse-frenzy-for-ipad/id413594876?mt=8";
    private const string PRIZE_CLAW_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/prize-claw-hd/id454233285?mt=8";
    private const string PAPLINKO_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/paplinko/id543697247?mt=8";
    private const string COOKIE_DOZER_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/cookie-dozer-for-ipad/id429974502?mt=8";
    private const string COIN_DOZER_SEASONS_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-seasons-hd/id446647072?mt=8";
    private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-world-tour-hd/id458642688?mt=8";
    private const string COIN_DOZER_PRO_EXTERNAL_URL_IPAD = "http://itunes.apple.com/us/app/coin-dozer-pro-for-ipad/id413385230?mt=8";

    // iPhone external URLS:
    private const string HORSE_FRENZY_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/horse-frenzy/id395317832?mt=8";
    private const string PRIZE_CLAW_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/prize-claw/id434800417?mt=8";
    /// <summary>
    /// Paplinko uses the same store page on iPhone and iPad.
    /// </summary>
    private const string PAPLINKO_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/paplinko/id543697247?mt=8";
    private const string COOKIE_DOZER_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/cookie-dozer/id377624008?mt=8";
    private const string COIN_DOZER_SEASONS_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-seasons/id405589767?mt=8";
    private const string COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-world-tour/id412840230?mt=8";
    private const string COIN_DOZER_PRO_EXTERNAL_URL_IPHONE = "http://itunes.apple.com/us/app/coin-dozer-pro/id396825331?mt=8";

    // The URL schemes used for linking from one app to another app
    private const string HORSE_FRENZY_INTERNAL_URL_IPAD = "horsefrenzyforipad://";
    private const string HORSE_FRENZY_INTERNAL_URL_IPHONE = "horsefrenzy://";

    private const string PRIZE_CLAW_INTERNAL_URL_IPAD = "prizeclawhd://";
    private const string PRIZE_CLAW_INTERNAL_URL_IPHONE = "prizeclaw://";

    /// <summary>
    /// One scheme serves both iPhone and iPad, unlike the other two apps with separate per-device
    /// schemes.
    /// </summary>
    private const string PAPLINKO_INTERNAL_URL_UNIVERSAL = "paplinko://";

    private const string PRIVACY_POLICY_URL = "http://dalratec.com/index.php?mid=PrivacyPolicy";

    /// <summary>
    /// Last URLData to run Awake; get_instance creates one when null.
    /// </summary>
    private static URLData s_instance = null;

    public void Awake()
    {
        // Each Awake overwrites the instance and all seven table entries, so a later URLData
        // replaces earlier values rather than adding to them.
        s_instance = this;

        // Android checks Platforms.isAmazon to choose between Google and Amazon identifiers; these
        // are package names, not web URLs.
        if (Platforms.platform == Platform.Android)
        {

            // For example, on an Amazon Android build AppType.PrizeClaw maps to a package
            // identifier while AppType.HorseFrenzy maps to an empty string.
            if (!Platforms.isAmazon)
            {
                s_external_urls[AppType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_GOOGLE;
                s_external_urls[AppType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_GOOGLE;
                s_external_urls[AppType.Paplinko] = PAPLINKO_EXTERNAL_URL_GOOGLE;
                s_external_urls[AppType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_GOOGLE;
                s_external_urls[AppType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_GOOGLE;
                s_external_urls[AppType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_GOOGLE;
                s_external_urls[AppType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_GOOGLE;
            }
            else
            {
                s_external_urls[AppType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_AMAZON;
                s_external_urls[AppType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_AMAZON;
                s_external_urls[AppType.Paplinko] = PAPLINKO_EXTERNAL_URL_AMAZON;
                s_external_urls[AppType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_AMAZON;
                s_external_urls[AppType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_AMAZON;
                s_external_urls[AppType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_AMAZON;
                s_external_urls[AppType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_AMAZON;
            }

        }
        else if (Platforms.platform == Platform.iPad)
        {
            s_external_urls[AppType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_IPAD;
            s_external_urls[AppType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_IPAD;
            s_external_urls[AppType.Paplinko] = PAPLINKO_EXTERNAL_URL_IPAD;
            s_external_urls[AppType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_IPAD;
            s_external_urls[AppType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_IPAD;
            s_external_urls[AppType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPAD;
            s_external_urls[AppType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_IPAD;
        }
        else if (Platforms.platform == Platform.iPhone)
        {
            s_external_urls[AppType.HorseFrenzy] = HORSE_FRENZY_EXTERNAL_URL_IPHONE;
            s_external_urls[AppType.PrizeClaw] = PRIZE_CLAW_EXTERNAL_URL_IPHONE;
            s_external_urls[AppType.Paplinko] = PAPLINKO_EXTERNAL_URL_IPHONE;
            s_external_urls[AppType.CookieDozer] = COOKIE_DOZER_EXTERNAL_URL_IPHONE;
            s_external_urls[AppType.CoinDozerSeasons] = COIN_DOZER_SEASONS_EXTERNAL_URL_IPHONE;
            s_external_urls[AppType.CoinDozerWorldTour] = COIN_DOZER_WORLD_TOUR_EXTERNAL_URL_IPHONE;
            s_external_urls[AppType.CoinDozerPro] = COIN_DOZER_PRO_EXTERNAL_URL_IPHONE;
        }
        else
        {
            // On any other platform the table keeps whatever an earlier Awake stored, or stays
            // empty.
            Debug.LogError("Warning, platform not correct for URLs");
        }

    }

    /// <summary>
    /// Static and shared by all instances; a Hashtable returns null for a missing key instead of
    /// throwing, which get_app_url relies on.
    /// </summary>
    static Hashtable s_external_urls = new Hashtable();

    /// <summary>
    /// Lazily creates a GameObject named URLData when no instance exists; otherwise returns the
    /// existing one, even if it came from a scene.
    /// </summary>
    public static URLData get_instance()
    {
        if (s_instance == null)
            s_instance = new GameObject("URLData").AddComponent<URLData>();

        return s_instance;
    }

    public static string get_app_url(AppType app)
    {
        // Null means Awake never ran or the platform matched no branch; for example
        // get_app_url(AppType.Paplinko) on a platform outside Android, iPad and iPhone with no
        // earlier entry logs and returns an empty string.
        if (s_external_urls[app] != null)
        {
            return s_external_urls[app].ToString();
        }
        else
        {
            Debug.Log("No URL Data For Your Platform");
        }

        // Reached only after the null branch, since the other branch returns; callers must treat
        // an empty string as no link.
        return "";
    }
    public static string HorseFrenzyInternalURL
    {
        get
        {
            // Only iPad and iPhone have Horse Frenzy schemes; Android and others log and get an
            // empty string.
            if (Platforms.platform == Platform.iPad)
                return HORSE_FRENZY_INTERNAL_URL_IPAD;
            else if (Platforms.platform == Platform.iPhone)
                return HORSE_FRENZY_INTERNAL_URL_IPHONE;
            
            Debug.Log("No HorseFrenzyInternalURL Data For Your Platform");
            return "";
        }
    }

    public static string PrizeClawInternalURL
    {
        get
        {
            // Same pattern as HorseFrenzyInternalURL: separate iPad and iPhone schemes, empty
            // string elsewhere.
            if (Platforms.platform == Platform.iPad)
                return PRIZE_CLAW_INTERNAL_URL_IPAD;
            else if (Platforms.platform == Platform.iPhone)
                return PRIZE_CLAW_INTERNAL_URL_IPHONE;
            
            Debug.Log("No PrizeClawInternalURL Data For Your Platform");
            return "";
        }
    }

    public static string PaplinkoInternalURL
    {
        get
        {
            // Either Apple device gets the shared scheme; any other platform logs and gets an
            // empty string.
            if (Platforms.platform == Platform.iPad || Platforms.platform == Platform.iPhone)
                return PAPLINKO_INTERNAL_URL_UNIVERSAL;
            
            Debug.Log("No PaplinkoInternalURL Data For Your Platform");
            return "";
        }
    }
    /// <summary>
    /// Constant on every platform and independent of Awake and the table.
    /// </summary>
    public static string PrivacyPolicyURL { get { return PRIVACY_POLICY_URL; } }

}
