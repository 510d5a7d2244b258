/*
 * Drives a social screen with inbox, invite and gifting lists whose rows are data-bound items kept
 * in observable collections. Only a window of at most m_num_list_components friends is built at a
 * time; Update watches each scroll panel and slides its window by one table row at a time, moving
 * the panel back by one row so the view stays still. Friend selections are kept as id lists apart
 * from the rows, so they survive when rows are rebuilt or recycled. start_social_screen must run
 * first: it hooks session, gift and resume events and measures the clip ranges that Update
 * compares against.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent (typeof(UIPanel))]
public class SocialScreen : MonoBehaviour
{
	const string GIFT_SELECTED_BUTTON_PRESSED_FLURRY_EVENT_NAME = "FacebookPanel::GiftSelectedButtonPressed";
	const string GIFT_SELECTED_BUTTON_PRESSED_FLURRY_PARAMETER_NAME_GIFT_COUNT = "GiftCount";
	const string GIFT_SELECT_ALL_BUTTON_PRESSED_FLURRY_EVENT_NAME = "FacebookPanel::GiftSelectAllButtonPressed";
	const string GIFT_SELECT_ALL_BUTTON_PRESSED_FLURRY_PARAMETER_NAME = "SelectionCount";
	const string INVITE_ALL_BUTTON_UP_FLURRY_EVENT_NAME = "FacebookPanel::???InviteSelectAllButtonPressed";
	const string INVITE_ALL_BUTTON_UP_FLURRY_EVENT_PARAMETER_NAME_SELECTION_COUNT = "SelectionCount";
	const string PANEL_CLOSED_FLURRY_EVENT_NAME = "FacebookPanel::PanelClosed";
	const string PANEL_CLOSED_FLURRY_EVENT_PARAMETER_NAME_ELAPSED_TIME = "ElapsedTime";
	const string INVITE_SELECTED_BUTTON_PRESSED_FLURRY_EVENT_NAME = "FacebookPanel::InviteSelectedButtonPressed";
	const string INVITE_SELECTED_BUTTON_PRESSED_FLURRY_PARAM_NAME_INVITE_COUNT = "InviteCount";

	/// <summary>
	/// Size of each visible window. With 3 columns it holds four rows, and one row's worth is
	/// dropped and rebuilt on each slide.
	/// </summary>
	[SerializeField] int m_num_list_components = 12;
	
	[SerializeField] UIDraggablePanel m_gift_scroll_list_panel;
	[SerializeField] UITable m_gift_scroll_list_table;
	[SerializeField] UIDraggablePanel m_invite_scroll_list_panel;
	[SerializeField] UITable m_invite_scroll_list_table;
	[SerializeField] GameObject m_options_screen;
	[SerializeField] GameObject m_input_blocker;
	
	/// <summary>
	/// Full friend list as last fetched; the gift and invite windows index into it through their
	/// start indexes.
	/// </summary>
	List<WelveRio.FacebookFriend> m_all_friends = new List<WelveRio.FacebookFriend>();
	
	/// <summary>
	/// Selected ids are kept here rather than in the rows, so a selection survives rows being
	/// recycled out of the window and rebuilt later.
	/// </summary>
	List<string> m_inviting_selected_friend_ids = new List<string>();
	List<string> m_gifting_selected_friend_ids = new List<string>();

	private readonly EZData.Collection<InboxComponent> _privateInboxComponents = new EZData.Collection<InboxComponent>(false);
	public EZData.Collection<InboxComponent> InboxComponents { get { return _privateInboxComponents; } }
	private readonly EZData.Collection<GiftComponent> _privateGiftComponents = new EZData.Collection<GiftComponent>(false);
	public EZData.Collection<GiftComponent> GiftComponents { get { return _privateGiftComponents; } }
	private readonly EZData.Collection<InviteComponent> _privateInviteComponents = new EZData.Collection<InviteComponent>(false);
	public EZData.Collection<InviteComponent> InviteComponents { get { return _privateInviteComponents; } }
	
	/// <summary>
	/// Index in m_all_friends of the first gift row; it stays a multiple of the table's column
	/// count because it only moves by whole rows.
	/// </summary>
	int m_gift_start_index = 0;
	/// <summary>
	/// Scroll thresholds for the gift panel, set from the clip range in init_interface and compared
	/// against the panel's local y in Update.
	/// </summary>
	float m_gift_list_min = 0f;
	float m_gift_list_max = 0f;
	/// <summary>
	/// Height of one gift row without padding; it stays 0 until Update can measure laid-out
	/// content.
	/// </summary>
	float m_gift_list_spacing = 0f;
	
	int m_invite_start_index = 0;
	float m_invite_list_min = 0f;
	float m_invite_list_max = 0f;
	float m_invite_list_spacing = 0f;
	
	// stuff for flurry metrics
	int m_failed_logins_count = 0;
	int m_login_attempts_count = 0;
	
	//
	// interface bindings
	//
	[SerializeField] GameObject m_first_tab_to_activate;
	
	readonly EZData.Property<bool> _privateFacebookLoggedInProperty = new EZData.Property<bool>();
	public EZData.Property<bool> FacebookLoggedInProperty { get { return _privateFacebookLoggedInProperty; } }
	public bool FacebookLoggedIn {
		get { return FacebookLoggedInProperty.GetValue(); }
		set { FacebookLoggedInProperty.SetValue(value); }
	}
	
	readonly EZData.Property<bool> _privateSocialScreenVisibleProperty = new EZData.Property<bool>();
	public EZData.Property<bool> SocialScreenVisibleProperty { get { return _privateSocialScreenVisibleProperty; } }
	public bool SocialScreenVisible {
		get { return SocialScreenVisibleProperty.GetValue(); }
		set { SocialScreenVisibleProperty.SetValue(value); }
	}
	
	float m_show_panel_time = 0f;
	
	readonly EZData.Property<int> _privateSocialScreenModeProperty = new EZData.Property<int>();
	public EZData.Property<int> SocialScreenModeProperty { get { return _privateSocialScreenModeProperty; } }
	public int SocialScreenMode {
		get { return SocialScreenModeProperty.GetValue(); }
		set { SocialScreenModeProperty.SetValue(value); }
	}

	#region Inbox
	private const string INBOX_SUBTITLE_LIMIT = "You can receive up to 5 gifts per day.";
	private const string INBOX_SUBTITLE_FULL = "Your inbox is full!";
	
	readonly EZData.Property<string> _privateInboxSubtitleProperty = new EZData.Property<string>();
	public EZData.Property<string> InboxSubtitleProperty { get { return _privateInboxSubtitleProperty; } }
	public string InboxSubtitle {
		get { return InboxSubtitleProperty.GetValue(); }
		set { InboxSubtitleProperty.SetValue(value); }
	}
	
	readonly EZData.Property<bool> _privateInboxHasGiftsProperty = new EZData.Property<bool>();
	public EZData.Property<bool> InboxHasGiftsProperty { get { return _privateInboxHasGiftsProperty; } }
	public bool InboxHasGifts {
		get { return InboxHasGiftsProperty.GetValue(); }
		set { InboxHasGiftsProperty.SetValue(value); }
	}
	#endregion
	
	#region Gifting Panel
	readonly EZData.Property<bool> _privateInviteAllSelectedProperty = new EZData.Property<bool>();
	public EZData.Property<bool> InviteAllSelectedProperty { get { return _privateInviteAllSelectedProperty; } }
	public bool InviteAllSelected {
		get { return InviteAllSelectedProperty.GetValue(); }
		set { InviteAllSelectedProperty.SetValue(value); }
	}
	
	readonly EZData.Property<bool> _privateGiftingAllSelectedProperty = new EZData.Property<bool>();
	public EZData.Property<bool> GiftingAllSelectedProperty { get { return _privateGiftingAllSelectedProperty; } }
	public bool GiftingAllSelected {
		get { return GiftingAllSelectedProperty.GetValue(); }
		set { GiftingAllSelectedProperty.SetValue(value); }
	}
	#endregion
	
	/// <summary>
	/// Counts show requests against hide requests for the input blocker; the blocker's collider
	/// stays on while the count is above zero.
	/// </summary>
	int m_enable_input_blocker_queue = 0;
	
	/// <summary>
	/// Entry point that must run before the screen is used: it hides the screen, selects mode 0,
	/// hooks events and builds the first windows.
	/// </summary>
	public void start_social_screen() 
	{
		SocialScreenVisible = false;
		SocialScreenMode = 0;
		init_callbacks();
		init_interface();
	}
	
	/// <summary>
	/// Registers the handlers, then fires the login or logout handler straight away so
	/// FacebookLoggedIn matches the session before any event arrives.
	/// </summary>
	public void init_callbacks()
	{
		WelveRio.add_picture_loaded_event(picture_loaded);
		WelveRio.add_login_succeeded_event(login_successful_event);
		WelveRio.add_login_failed_event(login_failed_event);
		WelveRio.add_logout_event(logout_event);
		// After a gift is sent, the gifting rows are refreshed and the friends who were just
		// gifted drop out of the selection.
		GiftManager.on_gift_sent_event += refresh_gifting_panel;
		SessionManager.on_application_resume_event += on_application_resume;
		
		if (WelveRio.is_session_valid())
			login_successful_event();
		else
			logout_event();
	}
	
	/// <summary>
	/// Builds both windows from the current friend list, then takes both thresholds of each panel
	/// from half of its clip range's w component.
	/// </summary>
	public void init_interface()
	{
		m_all_friends = WelveRio.get_friend_list();
		populate_gift_scroll_list();
		populate_invite_scroll_list();
		
		GetComponent<UIPanel>().enabled = true;
		
		m_gift_list_min = m_gift_scroll_list_panel.GetComponent<UIPanel>().clipRange.w / 2f;
		m_gift_list_max = m_gift_scroll_list_panel.GetComponent<UIPanel>().clipRange.w / 2f;
		
		m_invite_list_min = m_invite_scroll_list_panel.GetComponent<UIPanel>().clipRange.w / 2f;
		m_invite_list_max = m_invite_scroll_list_panel.GetComponent<UIPanel>().clipRange.w / 2f;
	}
	
	/// <summary>
	/// Linear scan of the visible gift rows that returns the first row with a matching id. It
	/// returns null when that friend is outside the current window.
	/// </summary>
	public GiftComponent get_gift_component( string id )
	{
		for ( int i=0; i < GiftComponents.Count; i++ )
			if (GiftComponents.GetItem(i).get_id() == id)
				return GiftComponents.GetItem(i);
		return null;
	}
	
	public InviteComponent get_invite_component( string id )
	{
		for ( int i=0; i < InviteComponents.Count; i++ )
			if (InviteComponents.GetItem(i).get_id() == id)
				return InviteComponents.GetItem(i);
		return null;
	}
	
	/// <summary>
	/// Resets the window to the top of the list and rebuilds min(friend count,
	/// m_num_list_components) rows. Each row takes its selected state from the id list and its
	/// gifted state from GiftManager.
	/// </summary>
	public void populate_gift_scroll_list()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		m_gift_start_index = 0;
		GiftComponents.Clear();
		
		for (int i=0; i < Mathf.Min(m_all_friends.Count, m_num_list_components); i++)
		{
			GiftComponent fc = new GiftComponent();
			fc.init(m_all_friends[i], m_gifting_selected_friend_ids.Contains(m_all_friends[i].id), 
				!gift_manager.can_send_user_gift(m_all_friends[i].id), select_friend_gifting_callback);
			GiftComponents.Add(fc);
		}
	}
	
	public void populate_invite_scroll_list()
	{
		m_invite_start_index = 0;
		InviteComponents.Clear();
		
		for (int i=0; i < Mathf.Min(m_all_friends.Count, m_num_list_components); i++)
		{
			InviteComponent fc = new InviteComponent();
			fc.init(m_all_friends[i], m_inviting_selected_friend_ids.Contains(m_all_friends[i].id), select_friend_inviting_callback);
			InviteComponents.Add(fc);
		}
	}
	
	/// <summary>
	/// Slides the window up one row. With 3 columns and a start of 3, the window is cut to its
	/// first 9 rows, the start becomes 0, and friends 2, 1 and 0 are inserted at the front in that
	/// order, giving friends 0 to 11 again. It returns false at the top of the list.
	/// </summary>
	public bool gift_list_add_friends_head()
	{
		if (m_gift_start_index < m_gift_scroll_list_table.columns)
			return false;
		
		GiftManager gift_manager = GiftManager.get_instance();
		
		// The window is cut to its size minus one row before the new row goes in, so a short last
		// row is dropped along with any excess.
		int new_size = m_num_list_components - m_gift_scroll_list_table.columns;
		
		while (GiftComponents.Count > new_size)
			GiftComponents.Remove(GiftComponents.Count - 1);
		
		m_gift_start_index -= m_gift_scroll_list_table.columns;
		
		// The loop runs backwards because each row is inserted at index 0, so the last insert ends
		// up first.
		for (int i = m_gift_scroll_list_table.columns - 1; i >= 0 ; i--)
		{
			GiftComponent fc = new GiftComponent();
			fc.init(m_all_friends[(m_gift_start_index + i)], m_gifting_selected_friend_ids.Contains(m_all_friends[(m_gift_start_index + i)].id),
				!gift_manager.can_send_user_gift(m_all_friends[(m_gift_start_index + i)].id), select_friend_gifting_callback);
			GiftComponents.Insert(0, fc);
		}
		
		return true;
	}
	
	/// <summary>
	/// Slides the window down one row. With 12 rows, 3 columns, a start of 0 and 30 friends,
	/// temp_end_index is 12, so the first 3 rows are dropped and friends 12 to 14 are appended.
	/// With only 13 friends, just friend 12 is appended. With 12 friends, the call returns false.
	/// </summary>
	public bool gift_list_add_friends_tail()
	{
		// return false if the last row is filled
		int max_size = m_num_list_components - m_gift_scroll_list_table.columns;
		int temp_start_index = m_gift_start_index + m_gift_scroll_list_table.columns;
		int temp_end_index = temp_start_index + max_size;
		if (temp_end_index >= m_all_friends.Count)
			return false;
		
		GiftManager gift_manager = GiftManager.get_instance();
		
		for (int i=0; i < m_gift_scroll_list_table.columns; i++)
			GiftComponents.Remove(0);
		
		m_gift_start_index = temp_start_index;
		
		for (int i=0; i < m_gift_scroll_list_table.columns; i++)
		{
			int fit = temp_end_index + i;
			// The bounds check lets the last row be partly filled when the friend count is not a
			// multiple of the column count.
			if (fit < m_all_friends.Count)
			{
				GiftComponent fc = new GiftComponent();
				fc.init(m_all_friends[fit], m_gifting_selected_friend_ids.Contains(m_all_friends[fit].id), 
					!gift_manager.can_send_user_gift(m_all_friends[fit].id), select_friend_gifting_callback);
				GiftComponents.Add(fc);
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Same row slide as gift_list_add_friends_head, for the invite list, without the gifted-state
	/// lookup.
	/// </summary>
	public bool invite_list_add_friends_head()
	{
		if (m_invite_start_index < m_invite_scroll_list_table.columns)
			return false;
		
		int new_size = m_num_list_components - m_invite_scroll_list_table.columns;
		
		while (InviteComponents.Count > new_size)
			InviteComponents.Remove(InviteComponents.Count - 1);
		
		m_invite_start_index -= m_invite_scroll_list_table.columns;
		
		for (int i = m_invite_scroll_list_table.columns - 1; i >= 0 ; i--)
		{
			InviteComponent fc = new InviteComponent();
			fc.init(m_all_friends[(m_invite_start_index + i)], m_inviting_selected_friend_ids.Contains(m_all_friends[(m_invite_start_index + i)].id), select_friend_inviting_callback);
			InviteComponents.Insert(0, fc);
		}
		
		return true;
	}
	
	/// <summary>
	/// Same row slide as gift_list_add_friends_tail, for the invite list.
	/// </summary>
	public bool invite_list_add_friends_tail()
	{
		// return false if the last row is filled
		int max_size = m_num_list_components - m_invite_scroll_list_table.columns;
		int temp_start_index = m_invite_start_index + m_invite_scroll_list_table.columns;
		int temp_end_index = temp_start_index + max_size;
		if (temp_end_index >= m_all_friends.Count)
			return false;
		
		for (int i=0; i < m_invite_scroll_list_table.columns; i++)
			InviteComponents.Remove(0);
		
		m_invite_start_index = temp_start_index;
		
		for (int i=0; i < m_invite_scroll_list_table.columns; i++)
		{
			int fit = temp_end_index + i;
			if (fit < m_all_friends.Count)
			{
				InviteComponent fc = new InviteComponent();
				fc.init(m_all_friends[fit], m_inviting_selected_friend_ids.Contains(m_all_friends[fit].id), select_friend_inviting_callback);
				InviteComponents.Add(fc);
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// Opens the share dialog and pauses the idle interstitial; hide_panel turns the interstitial
	/// back on.
	/// </summary>
	public void share_button()
	{
		WelveRio.post_share();
		
		// disable the interstitial while the facebook dialog is open
		Camera.main.SendMessage("enable_idle_interstitial", false);
	}
	
	/// <summary>
	/// Handler for a loaded profile picture. It updates the matching rows in both windows; a friend
	/// outside both windows is ignored until the rows are rebuilt.
	/// </summary>
	private void picture_loaded(string user_id)
	{
		GiftComponent gift_component = get_gift_component(user_id);
		if (gift_component != null)
			gift_component.load_picture();
		
		InviteComponent invite_component = get_invite_component(user_id);
		if (invite_component != null)
			invite_component.load_picture();
	}
	
	//
	// Update is here to help with allowing the scroll lists to go pretty high up / down without breaking
	//
	public void Update()
	{
		// When every friend fits in one window there is nothing to recycle, so scrolling is left
		// to the panels alone.
		if (m_all_friends.Count <= m_num_list_components)
			return;
		
		// Measures the row height once the content has a real size, with the height > 1 check
		// skipping frames before layout. For example, 12 rows in 3 columns make 4 rows, so a
		// height of 400 with padding 10 gives (400 + 10) / 4 - 10 = 92.5.
		if (m_gift_list_spacing <= 0f && GiftComponents.Count > 0)
		{
			int rows = (GiftComponents.Count + m_gift_scroll_list_table.columns - 1) / m_gift_scroll_list_table.columns;
			float height = NGUIMath.CalculateRelativeWidgetBounds(m_gift_scroll_list_panel.transform).size.y;
			if (height > 1f)
				m_gift_list_spacing = (height + m_gift_scroll_list_table.padding.y) / rows - m_gift_scroll_list_table.padding.y;
		}
		
		if (m_invite_list_spacing <= 0f && InviteComponents.Count > 0)
		{
			int rows = (InviteComponents.Count + m_invite_scroll_list_table.columns - 1) / m_invite_scroll_list_table.columns;
			float height = NGUIMath.CalculateRelativeWidgetBounds(m_invite_scroll_list_panel.transform).size.y;
			if (height > 1f)
				m_invite_list_spacing = (height + m_invite_scroll_list_table.padding.y) / rows - m_invite_scroll_list_table.padding.y;
		}
		
		// do the gift panel...
		if (m_gift_scroll_list_panel.transform.localPosition.y > m_gift_list_max + m_gift_list_spacing)
		{
			if (gift_list_add_friends_tail())
				m_gift_scroll_list_panel.MoveRelative(new Vector3(0f, -m_gift_list_spacing, 0f));
		}
		else if (m_gift_scroll_list_panel.transform.localPosition.y < m_gift_list_min)
		{
			if (gift_list_add_friends_head())
				m_gift_scroll_list_panel.MoveRelative(new Vector3(0f, m_gift_list_spacing, 0f));
		}
		
		// do the invite panel...
		if (m_invite_scroll_list_panel.transform.localPosition.y > m_invite_list_max + m_invite_list_spacing)
		{
			
			if (invite_list_add_friends_tail())
				m_invite_scroll_list_panel.MoveRelative(new Vector3(0f, -m_invite_list_spacing, 0f));
		}
		else if (m_invite_scroll_list_panel.transform.localPosition.y < m_invite_list_min)
		{
			if (invite_list_add_friends_head())
				m_invite_scroll_list_panel.MoveRelative(new Vector3(0f, m_invite_list_spacing, 0f));
		}
	}

	//
	// handle login code...
	//

	public void login_successful_event()
	{
		m_options_screen.SendMessage("on_facebook_login");
		FlurryData.send_flurry_event("Facebook::LoginSuccess");
		FacebookLoggedIn = true;

		refresh_social_panels();
	}
	
	/// <summary>
	/// Counts failures for metrics; the count resets only when a new session starts in
	/// on_application_resume.
	/// </summary>
	public void login_failed_event(string error)
	{
		m_failed_logins_count++;
		FlurryData.send_flurry_event("Facebook::LoginFailure", "FailedLoginCount", m_failed_logins_count.ToString(), "FailureMessage", error);
	}
	
	public void logout_event()
	{
		Options options = m_options_screen.GetComponent<Options>();
		if (options)
		{
			options.on_facebook_logout();
		}
		
		FlurryData.send_flurry_event("Facebook::Logout");
		FacebookLoggedIn = false;
	}
	
	/// <summary>
	/// Runs on resume. Only a new session resets the metric counters, and if the screen is open
	/// without internet it shows a message and closes the screen through the normal hide path.
	/// </summary>
	private void on_application_resume(bool start_new_session)
	{
		if (start_new_session)
		{
			m_failed_logins_count = 0;
			m_login_attempts_count = 0;
			
			// if the player is on the social panel, do such a panel-leaving
			if (SocialScreenVisible)
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					State.IAP_script.show_no_internet_message();
					hide_panel();
				}
			}
		}
	}
	
	/// <summary>
	/// Increments and reports the number of login attempts.
	/// </summary>
	public void register_metrics_login_attempts()
	{
		m_login_attempts_count++;
		FlurryData.send_flurry_event("Facebook::LoginAttempt", "LoginAttemptCount", m_login_attempts_count.ToString());
	}
	
	public void facebook_logout()
	{
		WelveRio.logout();
		m_options_screen.SendMessage("update_facebook_button_display");
	}
	
	public void login()
	{
		WelveRio.login();
		
		// disable the interstitial while the facebook dialog is open
		Camera.main.SendMessage("enable_idle_interstitial", false);
	}

	//
	// SHOW / HIDE PANEL
	//
	public void show_panel()
	{
		WelveRio.add_friends_updated_event(refresh_social_panels);
		WelveRio.remove_login_succeeded_event(show_panel);
		
		SocialScreenVisible = true;
		
		enable_input_blocker(true);
		
		// Presses the first tab only when it is active, so the screen opens on that tab.
		if (m_first_tab_to_activate != null && m_first_tab_to_activate.active)
			m_first_tab_to_activate.SendMessage("OnPress", true);
		
		// The login state is re-synced here because the session may have changed since
		// init_callbacks ran.
		if (WelveRio.is_session_valid())
			login_successful_event();
		else
			logout_event();
		
		refresh_social_panels();
		
		m_show_panel_time = Time.time;
	}
	
	/// <summary>
	/// Opens the screen and then tells the options script that the opening was forced.
	/// </summary>
	public void show_panel_forced()
	{
		show_panel();
		State.options_script.on_social_screen_forced_open();
	}
	
	/// <summary>
	/// Reloads the friend list and rebuilds every panel. Both windows return to the top, while the
	/// selected ids are kept.
	/// </summary>
	public void refresh_social_panels()
	{
		m_all_friends = WelveRio.get_friend_list();
		populate_gift_scroll_list();
		populate_invite_scroll_list();
		
		refresh_inbox_panel();
		refresh_gifting_panel();
	}
	
	/// <summary>
	/// Undoes show_panel: it unsubscribes from friend updates, lowers the input blocker and reports
	/// the time spent in whole seconds, so 12.7 seconds is sent as 12.
	/// </summary>
	public void hide_panel()
	{
		WelveRio.remove_friends_updated_event(refresh_social_panels);
		
		enable_input_blocker(false);
		
		int this_long_we_stayed_in = (int)(Time.time - m_show_panel_time);
		FlurryData.send_flurry_event(PANEL_CLOSED_FLURRY_EVENT_NAME, PANEL_CLOSED_FLURRY_EVENT_PARAMETER_NAME_ELAPSED_TIME, this_long_we_stayed_in.ToString());
		
		SocialScreenVisible = false;
		
		// enable the interstitial again now that the panel is closed
		Camera.main.SendMessage("enable_idle_interstitial", true);
	}
	
	/// <summary>
	/// Keeps a reference count so that nested show and hide calls balance. For example, show, show,
	/// hide leaves the count at 1 and the collider on. If the blocker or its collider is missing,
	/// the count is left untouched and the shake system is not toggled either.
	/// </summary>
	private void enable_input_blocker(bool on_off)
	{
		if (!m_input_blocker || !m_input_blocker.collider)
			return;
		
		if (on_off)
		{
			m_enable_input_blocker_queue++;
		}
		else
		{
			m_enable_input_blocker_queue--;
		}
		
		bool enable = (m_enable_input_blocker_queue > 0);
		
		m_input_blocker.collider.enabled = enable;
		
		// The shake system is switched together with the blocker, so it is off while the screen
		// takes input.
		if (enable)
			State.spawner_script.disable_shake_system();
		else
			State.spawner_script.enable_shake_system();
	}

	//
	// inbox stuff...
	//
	public void refresh_inbox_panel()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		List<GiftManager.InboxGift> inbox_gifts = gift_manager.get_inbox();
		
		InboxHasGifts = inbox_gifts.Count != 0;
		
		InboxComponents.Clear();
		
		if (InboxHasGifts)
		{
			if (inbox_gifts.Count == gift_manager.get_max_inbox_size())
				InboxSubtitle = INBOX_SUBTITLE_FULL;
			else
				InboxSubtitle = INBOX_SUBTITLE_LIMIT;

			foreach (GiftManager.InboxGift gift in inbox_gifts)
			{
				WelveRio.FacebookFriend friend = WelveRio.get_friend_from_list(gift.from_user);
				
				if (gift != null)
				{
					InboxComponent ibc = new InboxComponent();
					ibc.init(friend, gift, refresh_inbox_panel);
					InboxComponents.Add(ibc);
				}
			}
		}
	}
	
	/// <summary>
	/// Does nothing when the inbox is empty. Otherwise it reports the gift count, redeems every
	/// gift and rebuilds the list.
	/// </summary>
	public void open_all_gifts()
	{
		if (InboxHasGifts)
		{
			GiftManager gift_manager = GiftManager.get_instance();
			List<GiftManager.InboxGift> inbox_gifts = gift_manager.get_inbox();
			
			// Flurry
			string inbox_size = "NULL";
			if (inbox_gifts != null)
			{
				inbox_size = inbox_gifts.Count.ToString();
			}
			FlurryData.send_flurry_event("FacebookPanel::InboxOpenAllGiftsButtonPressed", GIFT_SELECTED_BUTTON_PRESSED_FLURRY_PARAMETER_NAME_GIFT_COUNT, inbox_size);

			gift_manager.redeem_all_gifts();
			refresh_inbox_panel();
		}
	}

	//
	// gifting stuff...
	//
	public void refresh_gifting_panel()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		
		for (int i=0; i < GiftComponents.Count; i++)
		{
			GiftComponent gift_component = GiftComponents.GetItem(i);
			if (gift_component == null)
				continue;
			
			// Gift state is re-checked for the visible rows. Friends who become gifted are
			// dropped from the selection below, visible or not, so they are not sent to again.
			gift_component.Gifted = !gift_manager.can_send_user_gift(gift_component.get_id());
			
			if (gift_component.Gifted)
			{
				m_gifting_selected_friend_ids.Remove(gift_component.get_id());
				gift_component.Selected = false;
			}
		}
		m_gifting_selected_friend_ids.RemoveAll(id => !gift_manager.can_send_user_gift(id));
		
		// Recomputed last, after the selection has lost every friend who can no longer receive a
		// gift.
		GiftingAllSelected = are_all_selected_gifting();
	}
	
	/// <summary>
	/// Returns true when every friend except the current user is selected, which also means true
	/// for an empty friend list. It reads the friend list fresh instead of using m_all_friends.
	/// </summary>
	public bool are_all_selected_inviting()
	{
		List<WelveRio.FacebookFriend> all_friends = WelveRio.get_friend_list();
		int fb_friend_count = all_friends.Count;
		
		bool rv = true;
		for (int i = 0; i < fb_friend_count; i++)
		{
			string fb_friend_id = all_friends[i].id;
			
			if ( !m_inviting_selected_friend_ids.Contains(fb_friend_id) && WelveRio.get_user_id() != fb_friend_id)
			{
				rv = false;
				break;
			}
		}
		
		return rv;
	}
	
	/// <summary>
	/// Inverts the select-all state: if everyone is already selected the selection is cleared,
	/// otherwise every friend except the user is selected. The visible rows are then synced to the
	/// new id list, and the metric is sent only when selecting.
	/// </summary>
	public void select_all_toggle_inviting()
	{
		List<WelveRio.FacebookFriend> all_friends = WelveRio.get_friend_list();
		int fb_friend_count = all_friends.Count;
		
		bool selected = are_all_selected_inviting();
		selected = !selected;
		
		InviteAllSelected = selected;
		
		m_inviting_selected_friend_ids.Clear();
		
		if (selected)
		{
			for (int i = 0; i < fb_friend_count; i++)
			{
				string fb_friend_id = all_friends[i].id;
				if (WelveRio.get_user_id() != fb_friend_id)
					m_inviting_selected_friend_ids.Add(fb_friend_id);
			}
			
			FlurryData.send_flurry_event(INVITE_ALL_BUTTON_UP_FLURRY_EVENT_NAME, INVITE_ALL_BUTTON_UP_FLURRY_EVENT_PARAMETER_NAME_SELECTION_COUNT, m_inviting_selected_friend_ids.Count.ToString());
		}
		
		
		for (int i=0; i < InviteComponents.Count; i++)
			InviteComponents.GetItem(i).Selected = m_inviting_selected_friend_ids.Contains(InviteComponents.GetItem(i).get_id());
	}
	
	/// <summary>
	/// Like are_all_selected_inviting, except that friends who cannot receive a gift right now do
	/// not count against the result.
	/// </summary>
	public bool are_all_selected_gifting()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		List<WelveRio.FacebookFriend> all_friends = WelveRio.get_friend_list();
		int fb_friend_count = all_friends.Count;
		
		bool rv = true;
		for (int i = 0; i < fb_friend_count; i++)
		{
			string fb_friend_id = all_friends[i].id;
			
			if ( !m_gifting_selected_friend_ids.Contains(fb_friend_id) && WelveRio.get_user_id() != fb_friend_id && gift_manager.can_send_user_gift(fb_friend_id) )
			{
				rv = false;
				break;
			}
		}
		
		return rv;
	}
	
	/// <summary>
	/// Inverts the select-all state for gifting, selecting only friends who can receive a gift. The
	/// visible rows are synced afterwards, and the metric is sent in both directions.
	/// </summary>
	public void select_all_toggle_gifting()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		
		List<WelveRio.FacebookFriend> all_friends = WelveRio.get_friend_list();
		int fb_friend_count = all_friends.Count;
		
		bool selected = are_all_selected_gifting();
		selected = !selected;
		
		GiftingAllSelected = selected;
		
		m_gifting_selected_friend_ids.Clear();
		
		if (selected)
		{
			for (int i = 0; i < fb_friend_count; i++)
			{
				string fb_friend_id = all_friends[i].id;
				if (WelveRio.get_user_id() != fb_friend_id && gift_manager.can_send_user_gift(fb_friend_id))
					m_gifting_selected_friend_ids.Add(fb_friend_id);
			}
		}
		
		for (int i=0; i < GiftComponents.Count; i++)
			GiftComponents.GetItem(i).Selected = m_gifting_selected_friend_ids.Contains(GiftComponents.GetItem(i).get_id());
		
		FlurryData.send_flurry_event(GIFT_SELECT_ALL_BUTTON_PRESSED_FLURRY_EVENT_NAME, GIFT_SELECT_ALL_BUTTON_PRESSED_FLURRY_PARAMETER_NAME, m_gifting_selected_friend_ids.Count.ToString());
	}

	/// <summary>
	/// Sends invites to the selected ids and pauses the interstitial; nothing happens when the
	/// selection is empty.
	/// </summary>
	public void invite_selected_friends()
	{
		if (m_inviting_selected_friend_ids.Count > 0)
		{
			WelveRio.send_invite_to_users(m_inviting_selected_friend_ids);
			
			FlurryData.send_flurry_event(INVITE_SELECTED_BUTTON_PRESSED_FLURRY_EVENT_NAME, INVITE_SELECTED_BUTTON_PRESSED_FLURRY_PARAM_NAME_INVITE_COUNT, m_inviting_selected_friend_ids.Count.ToString());

			// disable the interstitial while the facebook dialog is open
			Camera.main.SendMessage("enable_idle_interstitial", false);
		}
	}
	
	/// <summary>
	/// Sends one FriendCoin gift to each selected id. The selection is not cleared here; the
	/// gift-sent event triggers refresh_gifting_panel, which unselects the friends who were gifted.
	/// </summary>
	public void send_gift_to_selected_friends()
	{
		GiftManager gift_manager = GiftManager.get_instance();
		if (m_gifting_selected_friend_ids.Count > 0)
		{
			FlurryData.send_flurry_event(GIFT_SELECTED_BUTTON_PRESSED_FLURRY_EVENT_NAME, GIFT_SELECTED_BUTTON_PRESSED_FLURRY_PARAMETER_NAME_GIFT_COUNT, m_gifting_selected_friend_ids.Count.ToString());

			gift_manager.send_gift_to_facebook_users(m_gifting_selected_friend_ids, GiftManager.GiftType.FriendCoin, 1);

			// disable the interstitial while the facebook dialog is open
			Camera.main.SendMessage("enable_idle_interstitial", false);
		}
	}
	
	/// <summary>
	/// Row callback. The user's own id is ignored. Unselecting clears the select-all flag directly,
	/// while selecting recomputes it, since the added friend might have been the last one missing.
	/// </summary>
	public void select_friend_inviting_callback(string friend_id, bool selected)
	{
		if (WelveRio.get_user_id() == friend_id)
			return;
		
		if (m_inviting_selected_friend_ids.Contains(friend_id))
		{
			if (!selected)
			{
				m_inviting_selected_friend_ids.Remove(friend_id);
				InviteAllSelected = false;
			}
		}
		else
		{
			if (selected)
			{
				m_inviting_selected_friend_ids.Add(friend_id);
				InviteAllSelected = are_all_selected_inviting();
			}
		}
	}
	
	/// <summary>
	/// Same as the inviting callback, but a friend who cannot receive a gift right now is never
	/// added to the selection.
	/// </summary>
	public void select_friend_gifting_callback(string friend_id, bool selected)
	{
		if (WelveRio.get_user_id() == friend_id)
			return;
		
		GiftManager gift_manager = GiftManager.get_instance();
		
		if (m_gifting_selected_friend_ids.Contains(friend_id))
		{
			if (!selected)
			{
				m_gifting_selected_friend_ids.Remove(friend_id);
				GiftingAllSelected = false;
			}
		}
		else
		{
			if (selected && gift_manager.can_send_user_gift(friend_id))
			{
				m_gifting_selected_friend_ids.Add(friend_id);
				GiftingAllSelected = are_all_selected_gifting();
			}
		}
	}
	
	//
	// CONTROLS
	//

	public void hardware_back_button_up()
	{
		hide_panel();
	}

	public void hardware_menu_button_up()
	{
		hide_panel();
	}

	/// <summary>
	/// The mode values 0 to 3 stand for inbox, invite, gifting and leaderboard.
	/// </summary>
	public void set_mode_inbox()
	{
		SocialScreenMode = 0;
	}
	
	public void set_mode_invite()
	{
		SocialScreenMode = 1;
	}
	
	public void set_mode_gifting()
	{
		SocialScreenMode = 2;
	}
	
	public void set_mode_leaderboard()
	{
		SocialScreenMode = 3;
	}
}
