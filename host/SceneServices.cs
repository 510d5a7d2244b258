// The Main scene's parts for purchases, sales, ads, free coins, notifications and the network.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	static void services()
	{
		// The offer wall's callbacks are sent to the object named "Tapjoy".
		get<TapjoyScript>().gameObject.name = "Tapjoy";

		// The house banner turns over every 10 seconds; a reconnect rebuilds PlayHaven from its prefab.
		var cycle = new PlatformInt();
		cycle.m_default = 10;
		set(get<AdSystem>(), "m_internal_banner_cycle_time", cycle);
		// The house banner, with a banner for three of the related games.
		var banner = placeholder("m_banner", get<AdSystem>().transform);
		banner.AddComponent<TextMesh>();
		banner.AddComponent<HouseBanner>().apps = new[] { URLData.AppType.HorseFrenzy, URLData.AppType.PrizeClaw, URLData.AppType.Paplinko };
		set(get<AdSystem>(), "m_banner", banner);
		var playhaven = new GameObject("PlayHavenManager");
		playhaven.AddComponent<PlayHavenManager>();
		set(get<AdSystem>(), "m_play_haven_manager_prefab", prefab(playhaven));

		// The main screen's more games button.
		var more_games = placeholder("B_MoreGames", null).AddComponent<MoreGamesButtonBehavior>();
		set(more_games, "m_placement", more_games_button_placement.main);

		// One notification of each kind: a day after startup, a day after startup once coins are full,
		// and an hour after the coins fill up (clamped to waking hours, it rewards a dozer dollar).
		var manager = get<NotificationsManager>();
		set(manager, "m_minimum_notification_time_weekday", "09:00:00");
		set(manager, "m_maximum_notification_time_weekday", "21:00:00");
		set(manager, "m_minimum_notification_time_weekend", "10:00:00");
		set(manager, "m_maximum_notification_time_weekend", "22:00:00");
		var kind = typeof(NotificationsManager).GetField("m_notifications", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).FieldType.GetElementType();
		var notifications = Array.CreateInstance(kind, 3);
		notifications.SetValue(notification(kind, "1.00:00:00", "Timed", false, false, "Your coins are waiting!", false), 0);
		notifications.SetValue(notification(kind, "1.00:00:00", "Timed", true, false, "Come back for a free dozer dollar!", true), 1);
		notifications.SetValue(notification(kind, "01:00:00", "MaxRegen", false, true, "You have {0} coins!", true), 2);
		set(manager, "m_notifications", notifications);
	}

	static object notification(Type kind, string offset, string type, bool after_max_regen, bool clamp, string text, bool dozer_dollar)
	{
		var n = Activator.CreateInstance(kind, true);
		var p = Activator.CreateInstance(kind.GetField("parameters").FieldType.GetElementType(), true);
		set(p, "alertBody", text);
		set(p, "sentValue", "sent");
		set(p, "successValue", "opened");
		set(p, "rewardsDozerDollar", dozer_dollar);
		var parameters = Array.CreateInstance(p.GetType(), 1);
		parameters.SetValue(p, 0);
		set(n, "parameters", parameters);
		set(n, "timeOffset", offset);
		set(n, "eventName", "Notification" + type);
		set(n, "parameterName", "Result");
		set(n, "onlyAfterMaxRegen", after_max_regen);
		set(n, "type", Enum.Parse(kind.GetField("type").FieldType, type));
		set(n, "clampTimeRange", clamp);
		return n;
	}
}

/// <summary>The house banner as the scene set it up: at start it tells the ad system how many banners it holds; it
/// shows (by name) the one that the ad system's banner index names, none for the removed-ads index; a click on it
/// opens that game's store page through the ad system.</summary>
public class HouseBanner : MonoBehaviour
{
	public URLData.AppType[] apps;

	int index { get { return State.ad_system_script.BannerIndexProperty.GetValue(); } }

	void Start()
	{
		State.ad_system_script.BannerIndexProperty.OnChange += show;
		State.ad_system_script.internal_banner_setup(apps.Length);
		show();
	}

	void show() { GetComponent<TextMesh>().text = index >= 0 && index < apps.Length ? apps[index].ToString() : string.Empty; }

	void OnClick()
	{
		if (index >= 0 && index < apps.Length)
			State.ad_system_script.internal_banner_button_hit(URLData.get_app_url(apps[index]));
	}
}
