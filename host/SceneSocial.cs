// The Main scene's social panel: the sign-in screen, its tabs and its two scrolling friend lists.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	static void social()
	{
		social_panel();
	}

	/// <summary>The social panel and its two scrolling friend lists (a window of rows, one column).</summary>
	static void social_panel()
	{
		var social = get<SocialScreen>();
		social.gameObject.AddComponent<UIPanel>();
		foreach (var list in new[] { "m_gift_scroll_list", "m_invite_scroll_list" })
		{
			var panel = placeholder(list + "_panel", social.transform);
			panel.AddComponent<UIPanel>().clipRange = new Vector4(0f, 0f, 400f, 600f);
			set(social, list + "_panel", panel.AddComponent<UIDraggablePanel>());
			var table = placeholder(list + "_table", panel.transform).AddComponent<UITable>();
			table.columns = 1;
			set(social, list + "_table", table);
		}
	}
}
