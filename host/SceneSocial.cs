// The Main scene's social panel: the sign-in screen, its tabs and its two scrolling friend lists, the
// inbox, its buttons, and the bindings that show SocialScreen's properties and collections.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	const float ROW_HEIGHT = 80f;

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

	/// <summary>The panel: its lists, parts, buttons and bindings, and the objects it talks to.</summary>
	static void social()
	{
		social_panel();
		var social = get<SocialScreen>();
		set(social, "m_options_screen", get<Options>().gameObject);
		var blocker = placeholder("m_input_blocker", social.transform);
		blocker.AddComponent<BoxCollider>().enabled = false;
		set(social, "m_input_blocker", blocker);

		// What the panel shows: a root bound to SocialScreenVisible, the signed-out and signed-in parts
		// bound to FacebookLoggedIn, one page per SocialScreenMode.
		var view = social.gameObject.AddComponent<SocialView>();
		view.screen = social;
		view.root = placeholder("social_panel", social.transform);
		view.logged_out = placeholder("social_logged_out", view.root.transform);
		button("login_button", view.logged_out, social.gameObject, "login");
		view.logged_in = placeholder("social_logged_in", view.root.transform);
		button("close_button", view.root, social.gameObject, "hide_panel");
		string[] modes = { "inbox", "invite", "gifting", "leaderboard" };
		view.pages = new GameObject[modes.Length];
		var grows = new UITweenScaleToggle[modes.Length];
		for (int i = 0; i < modes.Length; i++)
		{
			var tab = button("tab_" + modes[i], view.logged_in, social.gameObject, "set_mode_" + modes[i]);
			tab.GetComponent<SocialButton>().on_press = true;
			set(grows[i] = tab.AddComponent<UITweenScaleToggle>(), "m_target_scale", new Vector3(1.2f, 1.2f, 1f));
			if (i == 0) set(social, "m_first_tab_to_activate", tab);
			view.pages[i] = placeholder("page_" + modes[i], view.logged_in.transform);
		}
		// A pressed tab grows and the others shrink back.
		foreach (var grow in grows)
		{
			var toggle = grow.gameObject.AddComponent<UIButtonTweenScaleToggle>();
			set(toggle, "m_objects_to_scale", new[] { grow });
			set(toggle, "m_objects_to_unscale", Array.FindAll(grows, other => other != grow));
		}
		view.subtitle = placeholder("inbox_subtitle", view.pages[0].transform).AddComponent<TextMesh>();
		rows("InboxComponents", "inbox_row", placeholder("inbox_list", view.pages[0].transform), 1, 5, false);
		button("open_all_button", view.pages[0], social.gameObject, "open_all_gifts");
		button("invite_all_button", view.pages[1], social.gameObject, "select_all_toggle_inviting");
		button("invite_send_button", view.pages[1], social.gameObject, "invite_selected_friends");
		button("gift_all_button", view.pages[2], social.gameObject, "select_all_toggle_gifting");
		button("gift_send_button", view.pages[2], social.gameObject, "send_gift_to_selected_friends");
		button("share_button", view.logged_in, social.gameObject, "share_button");

		// The two scroll lists sit on their pages, each table holding the recycled pool of rows.
		int pool = (int)value(social, "m_num_list_components");
		string[] lists = { "m_gift_scroll_list", "m_invite_scroll_list" };
		for (int i = 0; i < lists.Length; i++)
		{
			var panel = ((Component)value(social, lists[i] + "_panel")).transform;
			panel.parent = view.pages[2 - i].transform;
			var table = (UITable)value(social, lists[i] + "_table");
			rows(i == 0 ? "GiftComponents" : "InviteComponents", i == 0 ? "gift_row" : "invite_row", table.gameObject, table.columns, pool, true);
		}
	}

	/// <summary>A button the way NGUI's button message calls the scene's target: by method name.</summary>
	static GameObject button(string name, GameObject parent, GameObject target, string method)
	{
		var go = placeholder(name, parent.transform);
		go.AddComponent<TextMesh>().text = name;
		var b = go.AddComponent<SocialButton>();
		b.target = target;
		b.method = method;
		return go;
	}

	/// <summary>A list's rows, laid out as its table would, each bound to one item of the collection.</summary>
	static void rows(string collection, string name, GameObject list, int columns, int count, bool portrait)
	{
		var bound = list.AddComponent<SocialRows>();
		bound.screen = get<SocialScreen>();
		bound.collection = collection;
		for (int i = 0; i < count; i++)
		{
			var row = placeholder(name + "_" + i, list.transform);
			row.transform.localPosition = new Vector3((i % columns) * 100f, -(i / columns) * ROW_HEIGHT, 0f);
			row.AddComponent<NguiDataContext>();
			row.AddComponent<TextMesh>();
			row.AddComponent<SocialButton>();
			if (!portrait) continue;
			var picture = placeholder(name + "_" + i + "_picture", row.transform);
			picture.transform.localScale = new Vector3(50f, 50f, 1f);
			picture.AddComponent<UITexture>();
			picture.AddComponent<NguiFacebookPortraitBinding>().Path = "UserId";
		}
	}
}

/// <summary>NGUI's button message as the scene set it up: a click (a press, for the tabs) sends the method
/// to the target; on a row without a target it runs the bound item's activate.</summary>
public class SocialButton : MonoBehaviour
{
	[NonSerialized] public GameObject target;
	public string method;
	public bool on_press;

	void OnPress(bool down) { if (on_press && down) send(); }
	void OnClick() { if (!on_press) send(); }

	void send()
	{
		if (target != null)
			target.SendMessage(method);
		else
		{
			var item = GetComponent<NguiDataContext>().context;
			item.GetType().GetMethod("activate").Invoke(item, null);
		}
	}
}

/// <summary>The panel's visibility and text bindings to SocialScreen's properties: they follow each change at once.</summary>
public class SocialView : MonoBehaviour
{
	public SocialScreen screen;
	public GameObject root, logged_out, logged_in;
	public GameObject[] pages;
	public TextMesh subtitle;

	void Start()
	{
		foreach (EZData.Property p in new EZData.Property[] { screen.SocialScreenVisibleProperty, screen.FacebookLoggedInProperty, screen.SocialScreenModeProperty, screen.InboxHasGiftsProperty, screen.InboxSubtitleProperty })
			p.OnChange += apply;
		apply();
	}

	void apply()
	{
		root.SetActive(screen.SocialScreenVisible);
		logged_out.SetActive(!screen.FacebookLoggedIn);
		logged_in.SetActive(screen.FacebookLoggedIn);
		for (int i = 0; i < pages.Length; i++)
			pages[i].SetActive(screen.SocialScreenMode == i);
		subtitle.text = screen.InboxHasGifts ? screen.InboxSubtitle : string.Empty;
	}
}

/// <summary>The list binding: row i shows item i of one of SocialScreen's collections (its name and flags),
/// and rebinds the row's bindings when the item changes; rows past the end are hidden.</summary>
public class SocialRows : MonoBehaviour
{
	public SocialScreen screen;
	public string collection;

	void LateUpdate()
	{
		object items = typeof(SocialScreen).GetProperty(collection).GetValue(screen, null);
		var get_item = items.GetType().GetMethod("GetItem");
		int n = 0;
		foreach (Transform child in transform)
		{
			var row = child.gameObject;
			var item = (EZData.Context)get_item.Invoke(items, new object[] { n++ });
			row.SetActive(item != null);
			if (item == null) continue;
			var data = row.GetComponent<NguiDataContext>();
			if (data.context != item)
			{
				data.context = item;
				foreach (var binding in row.GetComponentsInChildren<NguiBinding>())
					binding.UpdateBinding();
			}
			string text = (string)item.GetType().GetProperty("Name").GetValue(item, null);
			foreach (var flag in new[] { "Selected", "Gifted", "Installed" })
			{
				var p = item.GetType().GetProperty(flag);
				if (p != null && (bool)p.GetValue(item, null)) text += " (" + flag.ToLower() + ")";
			}
			row.GetComponent<TextMesh>().text = text;
		}
	}
}
