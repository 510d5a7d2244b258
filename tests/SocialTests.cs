// Step 10: the social panel: sign-in, friends, gifts, inbox, invites.
using System;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact starts a fresh run, seeds the fake social graph the game reads, then drives the game
/// with Play.run command scripts and checks the panel, PlayerPrefs, the log and the screen text.
/// </summary>
public class SocialTests
{
	/// <summary>
	/// The getter calls MainScene.get on every access and caches nothing, so after a second
	/// Play.start in the same test it returns the new run's panel.
	/// </summary>
	static SocialScreen social { get { return MainScene.get<SocialScreen>(); } }

	/// <summary>A run whose local graph holds user 100 "Pat", the friends named (ids 101...; the odd ones have
	/// the game) and an app request from friend 101 for each request data given.</summary>
	static string start(string[] friends, params string[] requests)
	{
		// Case A of the new player sale (no sale today), so leaving the welcome screen reaches the panel.
		string prefs = Play.start(Play.prefs(("case_study_NewPlayerSale", 0)));
		// The prefs string from Play.start is returned so a test can start a second run with the
		// same saved state, as the gift test does.
		seed(friends, requests);
		return prefs;
	}

	static void seed(string[] friends, params string[] requests)
	{
		// The signed-in user is always id 100, so tests can check that the player never appears in
		// their own friend list.
		var json = new System.Text.StringBuilder("{\"me\": {\"id\": \"100\", \"name\": \"Pat\"}, \"friends\": [");
		// Friend i gets id 101 + i and is installed when i is even. With three, Cid is 101
		// (installed), Ann is 102 (not) and Bob is 103 (installed).
		for (int i = 0; i < friends.Length; i++)
			json.Append(i > 0 ? "," : "").Append("{\"id\": \"" + (101 + i) + "\", \"name\": \"" + friends[i] + "\", \"installed\": " + (i % 2 == 0 ? "true" : "false") + "}");
		json.Append("], \"apprequests\": [");
		// Every request comes from friend 101 with ids r0, r1 and so on. Quotes in the data are
		// escaped because the GIFT payload is JSON nested inside a JSON string.
		for (int i = 0; i < requests.Length; i++)
			json.Append(i > 0 ? "," : "").Append("{\"id\": \"r" + i + "\", \"from\": {\"id\": \"101\"}, \"data\": \"" + requests[i].Replace("\"", "\\\"") + "\"}");
		// Only friend 101, who is friends[0], gets a score of 250. An empty friends array would
		// throw IndexOutOfRangeException here.
		json.Append("], \"scores\": [{\"user\": {\"id\": \"101\", \"name\": \"" + friends[0] + "\"}, \"score\": 250}]}");
		// The decoded Hashtable becomes the static graph that the login and resume fetches read.
		// The game deletes requests from its apprequests list, which the inbox test checks.
		FacebookAndroid.graph = (Hashtable)MiniJSON.jsonDecode(json.ToString());
	}

	/// <summary>
	/// The names are deliberately unsorted, but the lists show them by name. Row 0 is Ann (102),
	/// row 1 is Bob (103) and row 2 is Cid (101).
	/// </summary>
	static readonly string[] three = { "Cid", "Ann", "Bob" };
	const string GIFT = "{\"rt\":\"GIFT\",\"gv\":1,\"gt\":0,\"ga\":1}";

	/// <summary>
	/// Opens the panel from the main screen, presses login and gives the login and graph fetch two
	/// frames to finish.
	/// </summary>
	static void login() { Play.run("tap m_facebook_button", "click login_button", "frames 2"); }
	static int gift_coins() { return GiftManager.get_instance().get_gift_count_by_type(GiftManager.GiftType.FriendCoin); }
	/// <summary>
	/// Reflection reads private static fields of WelveRio. A misspelled name makes GetField return
	/// null and the test fail with NullReferenceException.
	/// </summary>
	static object private_static(string name) { return typeof(WelveRio).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
	static GameObject logout_button() { return (GameObject)MainScene.value(State.options_script, "m_facebook_logout_button"); }

	[Fact]
	public void login_fills_the_lists_and_shows_the_signed_in_state_and_logout_clears_it()
	{
		start(three);
		login();
		Play.no_exceptions();
		Assert.True(social.FacebookLoggedIn);
		Assert.True(logout_button().active);
		Assert.Contains("Flurry: Facebook::LoginSuccess", Play.log.ToString());
		var friends = WelveRio.get_friend_list();
		Assert.Equal(3, friends.Count);
		// The friends are sorted by name, not kept in the graph's order.
		Assert.Equal("Ann Bob Cid", string.Join(" ", friends.ConvertAll(f => f.name)));
		Assert.True(WelveRio.get_friend_from_list("101").installed);
		Assert.False(WelveRio.get_friend_from_list("102").installed);
		Assert.Equal("250", WelveRio.get_friend_from_list("101").score);
		// The player's own id is left out of the friend list.
		Assert.Null(WelveRio.get_friend_from_list("100"));
		Assert.Equal("100", WelveRio.get_user_id());
		Assert.Contains("tab_inbox", Play.screen());

		Play.run("tap m_facebook_logout_button", "frames 2");
		Assert.False(social.FacebookLoggedIn);
		Assert.False(logout_button().active);
		Assert.Empty(WelveRio.get_friend_list());
		Assert.Contains("login_button", Play.screen());
	}

	[Fact]
	public void a_pressed_tab_grows_over_its_duration_and_shrinks_back_when_another_is_pressed()
	{
		start(three);
		login();
		// The transform is taken before the click so its scale can be read while the tab is still
		// animating.
		var invite = Commands.find("tab_invite").transform;
		Play.run("click tab_invite");
		// Straight after the click the tab is between its rest scale of 1 and its pressed scale of
		// 1.2. After 0.2 s it reaches 1.2.
		Assert.InRange(invite.localScale.x, 1.01f, 1.19f);
		Play.run("wait 0.2");
		Assert.Equal(1.2f, invite.localScale.x, 3);
		Play.run("click tab_inbox", "wait 0.2");
		Assert.Equal(1f, invite.localScale.x, 3);
	}

	[Fact]
	public void resume_fetches_the_graph_again_and_gifts_waiting_open_the_panel_after_the_welcome_screen()
	{
		start(three, GIFT);
		login();
		Play.run("key Escape", "pause");
		// Moving the logoff time an hour back makes the resume count as time away, so the welcome
		// screen comes first.
		TimeUtility.save_date_with_key("logoff_time", DateTime.Now.AddHours(-1));
		PlayerPrefs.Save();
		Play.run("resume", "frames 2");
		Play.no_exceptions();
		// There is one GET /me for the login and one for the resume. Multiline lets $ match at
		// each log line's end.
		Assert.Equal(2, Regex.Matches(Play.log.ToString(), "GET /me$", RegexOptions.Multiline).Count);
		// The request was deleted on the first login, so the second fetch adds no gift.
		Assert.Single(GiftManager.get_instance().get_inbox());
		Assert.Equal(ScreenType.Welcome, State.menus_script.get_screen());
		Assert.False(social.SocialScreenVisible);
		Play.run("tap m_continue_button");
		Assert.True(social.SocialScreenVisible);
		Assert.Contains("PlayerInitiated=GiftInitiated", Play.log.ToString());
	}

	[Fact]
	public void the_panel_shows_and_hides_by_button_and_keys_and_its_tabs_switch_the_mode()
	{
		start(three);
		var blocker = (GameObject)MainScene.value(social, "m_input_blocker");
		Play.run("tap m_facebook_button");
		Assert.True(social.SocialScreenVisible);
		Assert.True(blocker.collider.enabled);
		Assert.Contains("login_button", Play.screen());
		Play.run("key Menu");
		Assert.False(social.SocialScreenVisible);
		Assert.False(blocker.collider.enabled);
		Assert.Contains("PanelClosed", Play.log.ToString());

		login();
		Play.run("click tab_gifting");
		// The tabs map to modes: gifting is 2, leaderboard is 3 and the first tab is 0.
		Assert.Equal(2, social.SocialScreenMode);
		Assert.Contains("gift_row_0: Ann", Play.screen());
		Play.run("click tab_leaderboard");
		Assert.Equal(3, social.SocialScreenMode);
		Play.run("key Escape");
		Assert.False(social.SocialScreenVisible);
		Assert.DoesNotContain("gift_row", Play.screen());
		// Reopened, the first tab is pressed again.
		Play.run("tap m_facebook_button");
		Assert.Equal(0, social.SocialScreenMode);
		// While offline, the Facebook button does not open the panel.
		Play.run("key Escape", "offline", "tap m_facebook_button");
		Assert.False(social.SocialScreenVisible);
	}

	[Fact]
	public void the_friend_lists_are_a_window_that_moves_as_the_list_scrolls_and_select_all_toggles()
	{
		var names = new string[20];
		// Zero-padding keeps the numeric order when the names are sorted: F00 through F19.
		for (int i = 0; i < names.Length; i++) names[i] = "F" + i.ToString("00");
		start(names);
		login();
		Play.run("click tab_gifting");
		// Only 12 row components exist for 20 friends, and they are reused as a window onto the
		// list.
		Assert.Equal(12, social.GiftComponents.Count);
		Assert.Equal("F00", social.GiftComponents.GetItem(0).Name);
		var panel = ((UIDraggablePanel)MainScene.value(social, "m_gift_scroll_list_panel")).transform;
		// Dragging down by 1000 moves the window by four friends, so the rows show F04 to F15 (4 +
		// 11).
		Play.run("drag gift_row_3 1000", "frames 1");
		Assert.Equal("F04", social.GiftComponents.GetItem(0).Name);
		Assert.Equal("F15", social.GiftComponents.GetItem(11).Name);
		Assert.Contains("gift_row_11: F15", Play.screen());
		Assert.True(panel.localPosition.y < 1000f);
		// Dragging well past the top brings the window back to F00, and it stays there on the next
		// frame.
		Play.run("drag gift_row_3 -2000", "wait 0.2");
		Assert.Equal("F00", social.GiftComponents.GetItem(0).Name);
		Play.run("frames 1");
		Assert.Equal("F00", social.GiftComponents.GetItem(0).Name);

		Play.run("click gift_all_button");
		Assert.True(social.GiftingAllSelected);
		Assert.Contains("gift_row_3: F03 (selected)", Play.screen());
		Play.run("click gift_row_3");
		Assert.False(social.GiftingAllSelected);
		Play.run("click gift_all_button");
		Assert.True(social.GiftingAllSelected);
		Play.run("click gift_all_button");
		Assert.False(social.GiftComponents.GetItem(0).Selected);
		// After a send no friend stays selected, also below the visible rows.
		Play.run("click gift_all_button", "click gift_send_button", "frames 1");
		Assert.Empty((System.Collections.Generic.List<string>)MainScene.value(social, "m_gifting_selected_friend_ids"));
	}

	[Fact]
	public void a_gift_goes_to_the_selected_friends_is_saved_and_each_friend_can_be_gifted_once_a_day()
	{
		string prefs = start(three);
		login();
		// Rows 0 and 2 are Ann and Cid, which is why the log shows to=102,101.
		Play.run("click tab_gifting", "click gift_row_0", "click gift_row_2", "click gift_send_button", "frames 1");
		Play.no_exceptions();
		Assert.Contains("to=102,101, data={", Play.log.ToString());
		Assert.Contains("GiftsSentCount=2", Play.log.ToString());
		// The ids are saved as a comma list, and the daily check reads it back after a restart.
		Assert.Equal("102,101", PlayerPrefs.GetString("GiftManager:SentUserIDs"));
		Assert.True(social.GiftComponents.GetItem(0).Gifted);
		Assert.False(social.GiftComponents.GetItem(0).Selected);
		Assert.False(GiftManager.get_instance().can_send_user_gift("101"));
		Assert.True(GiftManager.get_instance().can_send_user_gift("103"));
		// A gifted row does not toggle, and select-all passes over it.
		Play.run("click gift_row_0", "click gift_all_button");
		Assert.Contains("gift_row_0: Ann (gifted)\n", Play.screen());
		Assert.Contains("gift_row_1: Bob (selected)", Play.screen());
		Play.run("quit");

		// Restarting with the saved prefs resets the graph, so it is seeded and signed in again.
		Play.start(prefs);
		seed(three);
		login();
		Assert.False(GiftManager.get_instance().can_send_user_gift("102"));
		Play.run("click tab_gifting");
		Assert.True(social.GiftComponents.GetItem(0).Gifted);
	}

	[Fact]
	public void gift_requests_fill_the_inbox_up_to_five_a_day_are_saved_and_deleted_and_open_all_claims_them()
	{
		// Of nine requests (six GIFTs, an INVITE, broken JSON and one with gt 7), only five reach
		// the inbox, yet all nine are deleted from the graph.
		start(three, GIFT, GIFT, "{\"rt\":\"INVITE\"}", "not json", "{\"rt\":\"GIFT\",\"gt\":7,\"ga\":1}", GIFT, GIFT, GIFT, GIFT);
		login();
		Play.no_exceptions();
		Assert.Equal(5, GiftManager.get_instance().get_inbox().Count);
		Assert.Equal(5, PlayerPrefs.GetInt("GIFT_INBOX_SIZE"));
		Assert.Equal("101", PlayerPrefs.GetString("INBOX_GIFT_FROM:4"));
		Assert.Empty((ArrayList)FacebookAndroid.graph["apprequests"]);
		Assert.Contains("inbox_subtitle: Your inbox is full!", Play.screen());
		Assert.Contains("inbox_row_4: Cid", Play.screen());

		Play.run("click open_all_button");
		Assert.Equal(5, gift_coins());
		Assert.Empty(GiftManager.get_instance().get_inbox());
		Assert.Equal(0, PlayerPrefs.GetInt("GIFT_INBOX_SIZE"));
		// Five came today: more requests are deleted but not received.
		seed(three, GIFT);
		Play.run("pause", "resume", "frames 2");
		Assert.Empty(GiftManager.get_instance().get_inbox());
		Assert.Empty((ArrayList)FacebookAndroid.graph["apprequests"]);
	}

	[Fact]
	public void claiming_one_gift_adds_a_gift_coin_and_the_next_tap_drops_it_first()
	{
		start(three, GIFT);
		login();
		Play.run("click inbox_row_0");
		Assert.Equal(1, gift_coins());
		Assert.False(social.InboxHasGifts);
		Assert.DoesNotContain("inbox_row_0", Play.screen());
		int coins = State.player_coins;
		// Escape closes the panel so the tap reaches the board. The first drop uses the gift coin
		// and leaves the player's coins unchanged, and the second drop costs one.
		Play.run("key Escape", "tap Drop_Zone");
		Assert.Equal(0, gift_coins());
		Assert.Equal(coins, State.player_coins);
		Play.run("tap Drop_Zone");
		Assert.Equal(coins - 1, State.player_coins);
	}

	[Fact]
	public void invites_go_to_the_selected_friends_and_the_share_posts_to_the_feed_only_when_signed_in()
	{
		start(three);
		login();
		Play.run("click tab_invite", "click invite_send_button");
		// With no friend selected, send opens no request dialog.
		Assert.DoesNotContain("dialog apprequests", Play.log.ToString());
		// The invite rows follow the same sorted order, so row 1 is Bob (103).
		Play.run("click invite_row_1", "click invite_send_button", "frames 1");
		Assert.Contains("to=103, data={\"rt\":\"INVITE\"}", Play.log.ToString());
		Assert.Contains("InviteCount=1", Play.log.ToString());
		Play.run("click invite_all_button");
		Assert.True(social.InviteAllSelected);
		Assert.Contains("invite_row_2: Cid (selected)", Play.screen());
		Play.run("click invite_all_button");
		Assert.False(social.InviteComponents.GetItem(1).Selected);
		Play.run("click share_button", "frames 1");
		Assert.Contains("Facebook: dialog feed", Play.log.ToString());
		Play.run("tap m_facebook_logout_button", "frames 2");
		// After logout, post_share opens no second feed dialog, so exactly one stays in the log.
		WelveRio.post_share();
		Assert.Single(Regex.Matches(Play.log.ToString(), "dialog feed"));
		Play.no_exceptions();
	}

	[Fact]
	public void portraits_load_through_www_give_up_on_its_error_and_a_loaded_picture_shows_in_the_binding()
	{
		start(three);
		login();
		Play.run("click tab_invite");
		// Opening the invite tab queues a portrait load for each of the three friends.
		Assert.Equal(3, ((IList)private_static("m_pictures_to_load")).Count);
		// In the test the WWW loads end in an error. The queue is cleared, the coroutine flag
		// drops and each picture stays null.
		Play.run("wait 1");
		Play.no_exceptions();
		Assert.Empty((IList)private_static("m_pictures_to_load"));
		Assert.False((bool)private_static("m_picture_load_coroutine_running"));
		Assert.Null(WelveRio.get_friend_from_list("102").picture);
		var portrait = Commands.find("invite_row_0_picture");
		// A portrait with no picture is hidden by a zero x scale.
		Assert.Equal(Vector3.zero.x, portrait.transform.localScale.x);
		Assert.False(social.InviteComponents.GetItem(0).PictureVisible);

		// A 50×25 texture set on the friend makes get_user_picture show it and size the portrait
		// to 50, 25, 1.
		var picture = new Texture2D(50, 25);
		WelveRio.get_friend_from_list("102").picture = picture;
		WelveRio.get_user_picture("102");
		Assert.True(social.InviteComponents.GetItem(0).PictureVisible);
		Assert.Same(picture, portrait.GetComponent<UITexture>().mainTexture);
		Assert.Equal(new Vector3(50f, 25f, 1f), portrait.transform.localScale);
	}
}
