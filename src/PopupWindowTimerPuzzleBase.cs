/*
 * Adds a play-now button on top of the yes/no popup, with URLs supplied as parameters. Yes and no
 * are checked before play-now. Pressing play-now may open the internal URL on Android or Amazon,
 * and then also either reports no internet or opens the market with the external URL.
 */
using UnityEngine;

public class PopupWindowTimerPuzzleBase : PopupWindowYesNoQuestionBase
{
	// Fields.
	[SerializeField] GameObject m_play_now_button;

	// Member variables.
	string m_external_url = string.Empty;
	string m_internal_url = string.Empty;


	protected override void validity_checks()
	{ /* Implemented in derived class. */ }

	public override bool button_up_popup_window(GameObject touched_object)
	{
		if (base.button_up_popup_window(touched_object))
		{
			return true;
		}

		if (touched_object == m_play_now_button)
		{
			button_hit_play_now();
			return true;
		}

		return false;
	}

	protected void button_hit_play_now()
    {
        // This branch does not return, so on these platforms the reachability check below still
        // runs after the internal URL opens.
        if (Platforms.platform == Platform.android || Platforms.platform == Platform.amazon)
        {
            if (!string.IsNullOrEmpty(m_internal_url))
            {
                Application.OpenURL(m_internal_url);
            }
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			if (State.IAP_script)
			{
				State.IAP_script.show_no_internet_message();
			}
		}
		else
		{
			if (!string.IsNullOrEmpty(m_external_url))
			{
				UtilityToolsAndroid.openMarket(m_external_url, Platforms.isAmazon);
			}
		}
	}

	protected override void handle_parameter(PopupWindowParam param)
	{
		base.handle_parameter(param);

		switch (param.get_type())
		{
			case PopupWindowParam.Type.ExternalUrl:
				if (param.get_object() is string)
				{
					register_external_url(param.get_object() as string);
				}
				else
				{
					DebugManager.LogError("ExternalUrl param is not a string");
				}
				break;
			case PopupWindowParam.Type.InternalUrl:
				if (param.get_object() is string)
				{
					register_internal_url(param.get_object() as string);
				}
				else
				{
					DebugManager.LogError("InternalUrl param is not a string");
				}
				break;
		}
	}

	/// <summary>
	/// The external URL must be non-empty, while the internal one below only rejects null, so an
	/// empty internal URL is stored and later skipped.
	/// </summary>
	void register_external_url(string url)
	{
		if (string.IsNullOrEmpty(url))
		{
			Debug.LogError("url is IsNullOrEmpty");
			return;
		}

		m_external_url = url;
	}

	void register_internal_url(string url)
	{
		if (url == null)
		{
			Debug.LogError("url is null");
			return;
		}

		m_internal_url= url;
	}
}
