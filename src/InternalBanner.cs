using UnityEngine;

/// <summary>
/// The house banner: one banner for each related game. At start it tells the ad system how many it
/// holds; it shows the one that the ad system's banner index names, none for the removed-ads index,
/// and a click on it opens that game's store page through the ad system.
/// </summary>
public class InternalBanner : MonoBehaviour
{
	[SerializeField] private URLData.AppType[] m_banner_apps;
	[SerializeField] private UISprite m_banner_sprite;

	public void Start()
	{
		State.ad_system_script.BannerIndexProperty.OnChange += show_banner;
		State.ad_system_script.internal_banner_setup(m_banner_apps.Length);
		show_banner();
	}

	void OnDestroy()
	{
		if (State.ad_system_script)
		{
			State.ad_system_script.BannerIndexProperty.OnChange -= show_banner;
		}
	}

	private bool has_banner(int index)
	{
		return index >= 0 && index < m_banner_apps.Length;
	}

	private void show_banner()
	{
		int index = State.ad_system_script.BannerIndexProperty.GetValue();
		m_banner_sprite.spriteName = has_banner(index) ? m_banner_apps[index].ToString() : string.Empty;
	}

	public void OnClick()
	{
		int index = State.ad_system_script.BannerIndexProperty.GetValue();
		if (has_banner(index))
		{
			State.ad_system_script.internal_banner_button_hit(URLData.get_app_url(m_banner_apps[index]));
		}
	}
}
