/*
 * Wraps the Prime31 Facebook Android plugin in one scene object, but keeps nearly all of its state
 * in static fields, so game code calls static methods. Once init has wired the plugin events, a
 * login, a restored session or an app resume starts graph requests for the player, incoming app
 * requests, friends, installed flags and scores. Their callbacks merge results by id into the
 * shared friend list and raise the friends-updated event. Outgoing requests with more than 50
 * recipients are split into a queue that is sent one dialog at a time. Friend pictures are fetched
 * by one polling coroutine that caps parallel downloads and retries failures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;

public class WelveRio : MonoBehaviour {
	/// <summary>
	/// One entry per person, filled in pieces: names by process_friends and process_scores,
	/// installed by process_installed_friends, score by process_scores, and picture by the loader.
	/// The score is kept as the text from the response, so post_high_score converts it before
	/// comparing.
	/// </summary>
	public class FacebookFriend {
		public string id;
		public string name;
		public Texture2D picture;
		public string score;
		public bool installed;
	}

	/// <summary>
	/// Set in the inspector; post_share sends this as the feed dialog content, and only the
	/// singleton instance's copy is read.
	/// </summary>
	[SerializeField] private FacebookFeedPost m_share_post;
	/// <summary>
	/// Template for send_invite_to_users, which copies only title and message; recipients and data
	/// are built for each call.
	/// </summary>
	[SerializeField] private FacebookRequest m_invite_request;

	/// <summary>
	/// The logged-in player; process_user and process_scores keep the player's own entry out of
	/// m_friends and store the player's data here instead.
	/// </summary>
	private static FacebookFriend m_user = new FacebookFriend();
	/// <summary>
	/// Changed under m_friends_lock by the graph callbacks; get_friend_list hands out this same
	/// list object, so callers see later merges.
	/// </summary>
	private static List<FacebookFriend> m_friends = new List<FacebookFriend>();
	private static readonly object m_friends_lock = new object();
	private static readonly object m_picture_lock = new object();
	private static System.Action m_friends_updated;
	private static System.Action<string> m_picture_loaded_events;
	public static event System.Action m_login_succeeded_event;
	/// <summary>
	/// www stays null until a download is started for the entry; attempts_remaining is the number
	/// of failures allowed before the entry is dropped.
	/// </summary>
	private class PictureLoadRequest {
		public string id;
		public WWW www;
		public int attempts_remaining;
	}
	private static List<WelveRio.PictureLoadRequest> m_pictures_to_load = new List<WelveRio.PictureLoadRequest>();
	/// <summary>
	/// Set true inside the coroutine itself and false when its queue empties, so get_user_picture
	/// starts at most one loader.
	/// </summary>
	private static bool m_picture_load_coroutine_running = false;

	/// <summary>
	/// Asked for at login, so the publish calls below can run without a separate permission step.
	/// </summary>
	private static string[] m_publish_permissions = new string[] {"publish_actions"};

	[Serializable]
	public class FacebookFeedPost {
		public string link = string.Empty;
		public string picture = string.Empty;
		public string name = string.Empty;
		public string caption = string.Empty;
		public string description = string.Empty;
	}

	[Serializable]
	public class FacebookRequest {
		public string title = string.Empty;
		public string message = string.Empty;
		public string to = string.Empty;
		public string data = string.Empty;
	}

	private const int MAX_USERS_PER_REQUEST = 50;

	public const string REQUEST_TYPE_INVITE = "INVITE";

	public static System.Action<FacebookReceivedRequest> request_received_event;
	public static System.Action finished_processing_requests_event;

	/// <summary>
	/// Holds the recipient chunks of an oversized request; the first chunk is sent at once and the
	/// rest wait for each dialog to finish.
	/// </summary>
	private static Queue<FacebookRequest> m_pending_requests = new Queue<FacebookRequest>();

	/// <summary>
	/// Upper bound on picture downloads in flight during one pass of the loader.
	/// </summary>
	private const int MAX_ACTIVE_FACEBOOK_REQUESTS = 10;
	private const int NUM_PICTURE_RELOAD_ATTEMPTS = 5;
	/// <summary>
	/// Dialog result that iOS and macOS return when the user closes the dialog.
	/// </summary>
	private const string IOS_CANCEL_DIALOG_RESPONSE = "fbconnect://success";

	private static WelveRio s_instance = null;

	/// <summary>
	/// The first instance becomes the singleton that the coroutines run on; any later one only logs
	/// an error.
	/// </summary>
	public void Awake() {
		if(!s_instance) {
			s_instance = this;
			SessionManager.on_application_resume_event += on_application_resume;
		}
		else {
			Debug.LogError("more than one WelveRio in scene");
		}
	}

	/// <summary>
	/// Runs after Awake, so s_instance is already set when the login fetches start coroutines.
	/// </summary>
	public void Start() {
		init();
	}

	/// <summary>
	/// Only the registered singleton subscribed to resume, so only it unsubscribes.
	/// </summary>
	public void OnDestroy() {
		if(s_instance == this) {
			SessionManager.on_application_resume_event -= on_application_resume;
		}
	}

	public static void init() {
		// each handler is taken off first, so a second init does not add it twice
		WelveRio.request_received_event -= process_invite_request;
		WelveRio.request_received_event += process_invite_request;

		FacebookManager.loginSucceededEvent -= call_login_succeeded_events;
		FacebookManager.loginSucceededEvent += call_login_succeeded_events;
		WelveRio.m_login_succeeded_event -= login_succeeded;
		WelveRio.m_login_succeeded_event += login_succeeded;

		FacebookManager.loggedOutEvent -= clear_friends;
		FacebookManager.loggedOutEvent += clear_friends;
		FacebookManager.accessTokenExtendedEvent -= access_token_extended_event;
		FacebookManager.accessTokenExtendedEvent += access_token_extended_event;
        // After the token is extended, access_token_extended_event runs the full set of login
        // fetches again.
        FacebookAndroid.init(AppIDs.FacebookAppId);
		FacebookAndroid.extendAccessToken();

        // A session that is already valid also gets the fetches, without waiting for a new login.
        if (FacebookAndroid.isSessionValid()) {
            call_login_succeeded_events();
        }
	}

	public static void login() {
		FacebookAndroid.loginWithSingleSignOn(m_publish_permissions);
	}

	public static void logout() {
		FacebookAndroid.logout();
	}

	public static bool is_session_valid() {
        return FacebookAndroid.isSessionValid();
	}

	private static void reauthorize_with_publish_permissions() {
	}

	/// <summary>
	/// start_new_session is ignored; any resume with a valid session reloads the user, friends,
	/// requests and scores.
	/// </summary>
	public void on_application_resume(bool start_new_session) {
        if (FacebookAndroid.isSessionValid()) {
            call_login_succeeded_events();
        }
	}

	/// <summary>
	/// Linear search by id that returns the first match or null; the callers here that add friends
	/// hold m_friends_lock around it.
	/// </summary>
	public static FacebookFriend get_friend_from_list(string user_id) {
		for(int f = 0; f < m_friends.Count; ++f) {
			if(m_friends[f].id == user_id) {
				return m_friends[f];
			}
		}
		return null;
	}

	public static List<FacebookFriend> get_friend_list() {
		return m_friends;
	}

	private static void clear_friends() {
		lock(m_friends_lock) {
			m_friends.Clear();
		}
	}

	/// <summary>
	/// m_user is created at load and never replaced here, so this returns m_user.id, which is null
	/// until process_user has run.
	/// </summary>
	public static string get_user_id() {
		if(m_user != null) {
			return m_user.id;
		}
		return string.Empty;
	}

	/// <summary>
	/// Without a valid session nothing happens and nothing is reported. Otherwise the five post
	/// fields go into the feed dialog as they are, so empty strings stay empty.
	/// </summary>
	public static void post_to_feed(FacebookFeedPost feed_post) {
        if (!FacebookAndroid.isSessionValid()) {
            return;
        }

		reauthorize_with_publish_permissions();

        Dictionary<string, string> properties = new Dictionary<string, string>();
        properties.Add("link", feed_post.link);
        properties.Add("picture", feed_post.picture);
        properties.Add("name", feed_post.name);
        properties.Add("caption", feed_post.caption);
        properties.Add("description", feed_post.description);

        FacebookAndroid.showDialog("feed", properties);
	}

	public static void post_share() {
		if(s_instance != null) {
			post_to_feed(s_instance.m_share_post);
		}
	}

	/// <summary>
	/// A field over its limit logs a warning and drops the whole request; nothing is cut down to
	/// fit.
	/// </summary>
	public static void send_request(FacebookRequest request) {
        if (!FacebookAndroid.isSessionValid()) {
            return;
        }

		if(request.title.Length > 50) {
			Debug.LogWarning("request title is longer than max of 50 characters");
			return;
		}
		if(request.message.Length > 60) {
			Debug.LogWarning("request messsage is longer than max of 60 characters");
			return;
		}
		if(request.data.Length > 255) {
			Debug.LogWarning("request data is longer than max of 255 characters");
			return;
		}
		// Example: 120 ids give num_requests = ceil(2.4) = 3, and chunks start at 0, 50 and 100
		// with counts 50, 50 and 20.
		string[] user_ids = request.to.Split(',');
		if(user_ids.Length > MAX_USERS_PER_REQUEST) {
			int num_requests = Mathf.CeilToInt((float)user_ids.Length / MAX_USERS_PER_REQUEST);
			for(int n = 0; n < num_requests; ++n) {
				FacebookRequest queued_request = new FacebookRequest();
				queued_request.title = request.title;
				queued_request.message = request.message;
				queued_request.to = String.Join(",", user_ids, MAX_USERS_PER_REQUEST * n, Mathf.Min(user_ids.Length - (MAX_USERS_PER_REQUEST * n), MAX_USERS_PER_REQUEST));
				queued_request.data = request.data;
				m_pending_requests.Enqueue(queued_request);
			}

			// These handlers are added only when a split happens; send_pending_requests or
			// clear_pending_requests removes them once the queue is drained or dropped.
			FacebookManager.dialogFailedEvent += clear_pending_requests;
			FacebookManager.dialogDidNotCompleteEvent += clear_pending_requests;
			FacebookManager.dialogCompletedWithUrlEvent += check_pending_requests;

			// The caller's request object now holds only the first chunk, and the dialog below
			// shows that chunk.
			request.to = m_pending_requests.Dequeue().to;
		}

        Dictionary<string, string> properties = new Dictionary<string, string>();
        properties.Add("title", request.title);
        properties.Add("message", request.message);
        properties.Add("to", request.to);
        properties.Add("data", request.data);

        FacebookAndroid.showDialog("apprequests", properties);
	}

	/// <summary>
	/// Each queued chunk has at most 50 ids, so the call back into send_request never splits again.
	/// An empty queue ends the chain by removing the dialog handlers.
	/// </summary>
	private static void send_pending_requests() {
		if(m_pending_requests.Count > 0) {
			send_request(m_pending_requests.Dequeue());
		}
		else {
			FacebookManager.dialogFailedEvent -= clear_pending_requests;
			FacebookManager.dialogDidNotCompleteEvent -= clear_pending_requests;
			FacebookManager.dialogCompletedWithUrlEvent -= check_pending_requests;
		}
	}

	/// <summary>
	/// A cancelled dialog drops every remaining chunk; any other completion sends the next one.
	/// </summary>
	private static void check_pending_requests(string result) {
		if(is_dialog_response_equal_to_cancel_url(result)) {
			clear_pending_requests();
		}
		else {
			send_pending_requests();
		}
	}

	/// <summary>
	/// The string-taking overload lets this handler subscribe to events that pass an error text,
	/// which is ignored.
	/// </summary>
	private static void clear_pending_requests(string error) {
		clear_pending_requests();
	}

	private static void clear_pending_requests() {
		m_pending_requests.Clear();
		FacebookManager.dialogFailedEvent -= clear_pending_requests;
		FacebookManager.dialogDidNotCompleteEvent -= clear_pending_requests;
		FacebookManager.dialogCompletedWithUrlEvent -= check_pending_requests;
	}

	/// <summary>
	/// Does nothing without a singleton instance. The request data is the JSON of a table whose
	/// "rt" entry is REQUEST_TYPE_INVITE.
	/// </summary>
	public static void send_invite_to_users(List<string> users) {
		if(s_instance != null) {
			FacebookRequest request = new FacebookRequest();
			request.title = s_instance.m_invite_request.title;
			request.message = s_instance.m_invite_request.message;
			request.to = String.Join(",", users.ToArray());
			Hashtable data = new Hashtable();
			data["rt"] = REQUEST_TYPE_INVITE;
			request.data = MiniJsonExtensions.toJson(data);
			send_request(request);
		}
	}

	/// <summary>
	/// Needs both a valid session and the singleton instance to run the coroutine; otherwise the
	/// score is silently dropped.
	/// </summary>
	public static void post_score(int score) {
		if(!FacebookAndroid.isSessionValid()) {
			return;
		}

		reauthorize_with_publish_permissions();

		if(s_instance != null) {
			s_instance.StartCoroutine(post_score_coroutine(score));
		}
	}

	/// <summary>
	/// m_user.score is null until scores arrive, and Convert.ToInt32(null) gives 0, so before then
	/// any positive score is posted.
	/// </summary>
	public static void post_high_score(int score) {
		if((m_user != null) && (score > System.Convert.ToInt32(m_user.score))) {
			post_score(score);
		}
	}

	/// <summary>
	/// Polls once per frame until the upload finishes; an error is only logged.
	/// </summary>
	private static IEnumerator post_score_coroutine(int score) {
		WWWForm score_form = new WWWForm();
		// The key field is computed by UnityHelper.gc_hash_crypt over the same app, user and score
		// values that the form sends.
		score_form.AddField("key", UnityHelper.gc_hash_crypt("F1", new string[] {AppIDs.FacebookAppId, m_user.id, score.ToString()}));
		score_form.AddField("app", AppIDs.FacebookAppId);
		score_form.AddField("user", m_user.id);
		score_form.AddField("score", score.ToString());
		
		WWW www_score = new WWW("http://social.dalratec.net/score", score_form);
		while(!www_score.isDone) {
			yield return new WaitForEndOfFrame();
		}
		if(!string.IsNullOrEmpty(www_score.error)) {
			Debug.Log(www_score.error);
		}

		// Scores are fetched again whether or not the post failed, so the list reflects what the
		// server holds.
		get_scores();
		
		yield break;
	}

	public static void post_achievement(string url) {
		if(!FacebookAndroid.isSessionValid()) {
			return;
		}

		reauthorize_with_publish_permissions();

		if(s_instance != null) {
			s_instance.StartCoroutine(post_achievement_coroutine(url));
		}
	}

	/// <summary>
	/// Same pattern as post_score_coroutine, with the achievement url in place of the score.
	/// </summary>
	private static IEnumerator post_achievement_coroutine(string url) {
		WWWForm achievement_form = new WWWForm();
		achievement_form.AddField("key", UnityHelper.gc_hash_crypt("F1", new string[] {AppIDs.FacebookAppId, m_user.id, url}));
		achievement_form.AddField("app", AppIDs.FacebookAppId);
		achievement_form.AddField("user", m_user.id);
		achievement_form.AddField("url", url);
		
		WWW www_achievement = new WWW("http://social.dalratec.net/achievements", achievement_form);
		while(!www_achievement.isDone) {
			yield return new WaitForEndOfFrame();
		}
		if(!string.IsNullOrEmpty(www_achievement.error)) {
			Debug.Log(www_achievement.error);
		}

		get_scores();
		
		yield break;
	}

	/// <summary>
	/// With require_token the action goes through the web service coroutine. Otherwise it is posted
	/// straight to the graph under the app namespace, with no callback, so the result is never
	/// read.
	/// </summary>
	public static void post_open_graph(string action, Dictionary<string, object> properties, bool require_token) {
		if(!FacebookAndroid.isSessionValid()) {
			return;
		}

		reauthorize_with_publish_permissions();

		if(require_token) {
			if(s_instance != null) {
				s_instance.StartCoroutine(post_open_graph_coroutine(action, properties));
			}
		}
		else {
			Facebook.instance.graphRequest("/me/" + AppIDs.FacebookAppNamespace + ":" + action, Prime31.HTTPVerb.POST, properties, null);
		}
	}

	/// <summary>
	/// The properties are serialized once, so the key and the properties field are built from the
	/// same JSON text.
	/// </summary>
	private static IEnumerator post_open_graph_coroutine(string action, Dictionary<string, object> properties) {
		string properties_json = MiniJsonExtensions.toJson(properties);
		WWWForm open_graph_form = new WWWForm();
		open_graph_form.AddField("key", UnityHelper.gc_hash_crypt("F1", new string[] {AppIDs.FacebookAppId, m_user.id, action, properties_json}));
		open_graph_form.AddField("app", AppIDs.FacebookAppId);
		open_graph_form.AddField("user", m_user.id);
		open_graph_form.AddField("action", action);
		open_graph_form.AddField("properties", properties_json);
		
		WWW www_open_graph = new WWW("http://social.dalratec.net/opengraph", open_graph_form);
		while(!www_open_graph.isDone) {
			yield return new WaitForEndOfFrame();
		}
		if(!string.IsNullOrEmpty(www_open_graph.error)) {
			Debug.Log(www_open_graph.error);
		}

		get_scores();
		
		yield break;
	}

	private static void get_user() {
		// Each fetch below passes its result to the matching process_ method.
		Facebook.instance.graphRequest("/me", Prime31.HTTPVerb.GET, process_user);
	}

	private static void get_requests() {
		Facebook.instance.graphRequest("/me/apprequests", Prime31.HTTPVerb.GET, process_requests);
	}

	private static void delete_request(string request_id) {
        Dictionary<string, string> properties = new Dictionary<string, string>();
        FacebookAndroid.graphRequest(request_id, "DELETE", properties);
	}

	private static void get_friends() {
		Facebook.instance.graphRequest("/me/friends", Prime31.HTTPVerb.GET, process_friends);
	}

	private static void get_installed_friends() {
		Dictionary<string, object> installed_query = new Dictionary<string, object>();
		// Asks for the installed flag of each friend, which process_installed_friends merges into
		// the list.
		installed_query.Add("fields", "installed");
		Facebook.instance.graphRequest("/me/friends", Prime31.HTTPVerb.GET, installed_query, process_installed_friends);
	}

	private static void get_scores() {
		// Asks for the app-wide score list, which process_scores splits between the player and the
		// friends.
		Facebook.instance.graphRequest("/" + AppIDs.FacebookAppId + "/scores", Prime31.HTTPVerb.GET, process_scores);
	}

	public static void reset_score() {
        Dictionary<string, string> properties = new Dictionary<string, string>();
        FacebookAndroid.graphRequest("/me/scores", "DELETE", properties);
	}

	/// <summary>
	/// Queues only friends that have no picture yet.
	/// </summary>
	public static void get_user_pictures() {
		for(int f = 0; f < m_friends.Count; ++f) {
			if(m_friends[f].picture == null) {
				get_user_picture(m_friends[f].id);
			}
		}
	}

	/// <summary>
	/// A friend that already has a picture gets the loaded event at once, so listeners handle both
	/// cases the same way. An id that is already queued is not queued again.
	/// </summary>
	public static void get_user_picture(string user_id) {
		if(string.IsNullOrEmpty(user_id)) {
			return;
		}

		FacebookFriend friend = get_friend_from_list(user_id);
		if((friend != null) && (friend.picture != null)) {
			if(m_picture_loaded_events != null) {
				m_picture_loaded_events(user_id);
			}
			return;
		}

		// bail if we're already loading the image somewhere else
		foreach(PictureLoadRequest load_request in m_pictures_to_load) {
			if(load_request.id == user_id) {
				return;
			}
		}

		lock(m_picture_lock) {
			PictureLoadRequest load_request = new PictureLoadRequest();
			load_request.id = user_id;
			load_request.attempts_remaining = NUM_PICTURE_RELOAD_ATTEMPTS;
			m_pictures_to_load.Add(load_request);
		}

		// With no singleton instance the entry stays queued until a later call finds one.
		if(!m_picture_load_coroutine_running) {
			if(s_instance != null) {
				s_instance.StartCoroutine(load_queued_picture_coroutine());
			}
		}
	}

	/// <summary>
	/// Each pass first collects finished downloads and counts the ones still running, then starts
	/// new downloads up to the cap, then waits 0.1 s. Example: with 10 running, 3 finished and 7
	/// still running leaves 10 - 7 = 3 slots, so 3 more downloads start.
	/// </summary>
	private static IEnumerator load_queued_picture_coroutine() {
		m_picture_load_coroutine_running = true;
		while(m_pictures_to_load.Count > 0) {
			int remaining_requests = MAX_ACTIVE_FACEBOOK_REQUESTS;
			int num_pictures = m_pictures_to_load.Count;
			// n advances only when the entry stays, since RemoveAt moves the next entry into slot
			// n.
			for(int n = 0; n < num_pictures; ) {
				if(m_pictures_to_load[n].www != null) {
					if(m_pictures_to_load[n].www.isDone) {
						if(string.IsNullOrEmpty(m_pictures_to_load[n].www.error)) {
							Texture2D picture = new Texture2D(MAX_USERS_PER_REQUEST, MAX_USERS_PER_REQUEST, TextureFormat.ARGB32, false);
							if(picture != null) {
								m_pictures_to_load[n].www.LoadImageIntoTexture(picture);
								// Setting attempts to 0 makes the check below remove the entry.
								if(UnityHelper.is_error_texture(picture)) {
									// something went wrong with loading the picture, give up loading
									m_pictures_to_load[n].attempts_remaining = 0;
								}
								else {
									// The texture is kept only if the friend is still in the list;
									// either way the entry leaves the queue.
									FacebookFriend friend = get_friend_from_list(m_pictures_to_load[n].id);
									if(friend != null) {
										friend.picture = picture;
										if(m_picture_loaded_events != null) {
											m_picture_loaded_events(m_pictures_to_load[n].id);
										}
									}
									m_pictures_to_load.RemoveAt(n);
									num_pictures--;
									continue;
								}
							}
							else {
								// Counts as one failed attempt.
								m_pictures_to_load[n].attempts_remaining--;
							}
						}
						else {
							// a failed download is asked for again below
							m_pictures_to_load[n].attempts_remaining--;
							m_pictures_to_load[n].www = null;
						}
					}
					else {
						// still downloading: it counts as an active request, not as a failed attempt
						remaining_requests--;
					}

					// Entries whose download has not started skip this check, because www is null.
					if(m_pictures_to_load[n].attempts_remaining <= 0) {
						m_pictures_to_load.RemoveAt(n);
						num_pictures--;
						continue;
					}
				}
				++n;
			}
			
			// Starts downloads only for entries without one, stopping when the slots counted above
			// run out.
			for(int n = 0; n < num_pictures; ++n) {
				if(remaining_requests <= 0) {
					break;
				}
				if(m_pictures_to_load[n].www == null) {
					m_pictures_to_load[n].www = new WWW("http://graph.facebook.com/" + m_pictures_to_load[n].id + "/picture?type=square");
					remaining_requests--;
				}
			}
			
			yield return new WaitForSeconds(0.1f);
		}

		// The loop ends when the queue empties; the next get_user_picture call starts a new
		// loader.
		m_picture_load_coroutine_running = false;
	}

	/// <summary>
	/// Downloads one picture with no queue, cap or retry; an error or error texture leaves the
	/// friend unchanged and raises no event.
	/// </summary>
	private static IEnumerator get_user_picture_coroutine(string user_id) {
		WWW www_picture = new WWW("http://graph.facebook.com/" + user_id + "/picture?type=square");
		while(!www_picture.isDone) {
			yield return new WaitForEndOfFrame();
		}

		Texture2D picture = new Texture2D(MAX_USERS_PER_REQUEST, MAX_USERS_PER_REQUEST, TextureFormat.ARGB32, false);
		
		if(string.IsNullOrEmpty(www_picture.error)) {
			www_picture.LoadImageIntoTexture(picture);
			if(!UnityHelper.is_error_texture(picture)) {
				FacebookFriend friend = get_friend_from_list(user_id);
				if(friend != null) {
					friend.picture = picture;
					if(m_picture_loaded_events != null) {
						m_picture_loaded_events(user_id);
					}
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Plugin login goes through m_login_succeeded_event, so both login_succeeded and outside
	/// listeners run.
	/// </summary>
	private static void call_login_succeeded_events() {
		if(m_login_succeeded_event != null) {
			m_login_succeeded_event();
		}
	}

	/// <summary>
	/// Five separate asynchronous requests whose callbacks can arrive in any order, which is why
	/// every processor merges into existing entries by id.
	/// </summary>
	private static void login_succeeded() {
		get_user();
		get_requests();
		get_friends();
		get_installed_friends();
		get_scores();
	}

	/// <summary>
	/// The expiry date is ignored; a token extension reruns every login fetch.
	/// </summary>
	private static void access_token_extended_event(DateTime date_in) {
		login_succeeded();
	}

	public static void add_login_succeeded_event(System.Action login_event) {
		m_login_succeeded_event += login_event;
	}

	public static void remove_login_succeeded_event(System.Action login_event) {
		m_login_succeeded_event -= login_event;
	}

	public static void add_login_failed_event(System.Action<string> login_event) {
		FacebookManager.loginFailedEvent += login_event;
	}

	public static void add_logout_event(System.Action logout_event) {
		FacebookManager.loggedOutEvent += logout_event;
	}

	public static void remove_logout_event(System.Action logout_event) {
		FacebookManager.loggedOutEvent -= logout_event;
	}

	public static void add_friends_updated_event(System.Action updated_event) {
		m_friends_updated += updated_event;
	}

	public static void remove_friends_updated_event(System.Action updated_event) {
		m_friends_updated -= updated_event;
	}

	public static void add_picture_loaded_event(System.Action<string> loaded_event) {
		m_picture_loaded_events += loaded_event;
	}

	public static void remove_picture_loaded_event(System.Action<string> loaded_event) {
		m_picture_loaded_events -= loaded_event;
	}

	/// <summary>
	/// Entries created only from installed or score data have no name set, and String.Compare sorts
	/// null names first.
	/// </summary>
	private static void sort_friends_by_name() {
		lock(m_friends_lock) {
			m_friends.Sort(delegate(FacebookFriend x, FacebookFriend y) {
				return System.String.Compare(x.name, y.name);
			});
		}
	}

	/// <summary>
	/// On error the player entry keeps its previous values.
	/// </summary>
	private static void process_user(string error, object result) {
		if(!string.IsNullOrEmpty(error)) {
			Debug.LogError(error);
			return;
		}

		string id = get_value_from_hashtable("id", result as Hashtable);
		string name = get_value_from_hashtable("name", result as Hashtable);
		
		m_user.id = id;
		m_user.name = name;
		m_user.installed = true;

		// If the scores arrived before this call, the player was added as a friend; the score is
		// moved to m_user and the entry is removed.
		FacebookFriend friend = get_friend_from_list(m_user.id);
		if(friend != null) {
			m_user.score = friend.score;
			m_friends.Remove(friend);
		}
	}
	
	private static void process_friends(string error, object result) {
		if(!string.IsNullOrEmpty(error)) {
			Debug.LogError(error);
			return;
		}

		// The helper collects the "data" array; a Hashtable has unique keys, so this list holds at
		// most one array.
		List<ArrayList> data_list = get_array_lists_from_hashtable("data", result as Hashtable);
		for(int n = 0; n < data_list.Count; ++n) {
			for(int m = 0; m < data_list[n].Count; ++m) {
				string id = get_value_from_hashtable("id", data_list[n][m] as Hashtable);
				string name = get_value_from_hashtable("name", data_list[n][m] as Hashtable);
				
				lock(m_friends_lock) {
					// Existing entries are updated in place, so installed flags, scores and
					// pictures that arrived earlier are kept.
					FacebookFriend friend = get_friend_from_list(id);
					if(friend == null) {
						friend = new FacebookFriend();
						friend.id = id;
						m_friends.Add(friend);
					}
					friend.name = name;
				}
			}
		}
		// Only this path sorts; entries added later by the installed or score processors are
		// appended unsorted.
		sort_friends_by_name();
		if(m_friends_updated != null) {
			m_friends_updated();
		}
	}

	private static void process_installed_friends(string error, object result) {
		if(!string.IsNullOrEmpty(error)) {
			Debug.LogError(error);
			return;
		}
		
		List<ArrayList> data_list = get_array_lists_from_hashtable("data", result as Hashtable);
		for(int n = 0; n < data_list.Count; ++n) {
			for(int m = 0; m < data_list[n].Count; ++m) {
				string id = get_value_from_hashtable("id", data_list[n][m] as Hashtable);
				string installed = get_value_from_hashtable("installed", data_list[n][m] as Hashtable);
				bool is_installed;
				// A missing field gives an empty string, which TryParse rejects, so that friend is
				// skipped and no entry is created.
				if(bool.TryParse(installed, out is_installed)) {
					lock(m_friends_lock) {
						FacebookFriend friend = get_friend_from_list(id);
						if(friend == null) {
							friend = new FacebookFriend();
							friend.id = id;
							m_friends.Add(friend);
						}
						friend.installed = is_installed;
					}
				}
			}
		}
		if(m_friends_updated != null) {
			m_friends_updated();
		}
	}

	/// <summary>
	/// Each received request is handed to request_received_event and then deleted on the server
	/// when it has an id. The finished event fires even after an error.
	/// </summary>
	private static void process_requests(string error, object result) {
		if(!string.IsNullOrEmpty(error)) {
			Debug.LogError(error);
		}
		else {
			List<ArrayList> data_list = get_array_lists_from_hashtable("data", result as Hashtable);
			for(int n = 0; n < data_list.Count; ++n) {
				for(int m = 0; m < data_list[n].Count; ++m) {
					FacebookReceivedRequest request = new FacebookReceivedRequest(data_list[n][m] as Hashtable);
					request_received_event(request);
					if(!string.IsNullOrEmpty(request.request_id)) {
						delete_request(request.request_id);
					}
				}
			}
		}

		finished_processing_requests_event();
	}
	
	private static void process_invite_request(FacebookReceivedRequest request) {
	}

	private static void process_scores(string error, object result) {
		if(!string.IsNullOrEmpty(error)) {
			Debug.LogError(error);
			return;
		}

		List<ArrayList> score_results = get_array_lists_from_hashtable("data", result as Hashtable);
		if(score_results != null) {
			for(int n = 0; n < score_results.Count; ++n) {
				for(int m = 0; m < score_results[n].Count; ++m) {
					string score = get_value_from_hashtable("score", score_results[n][m] as Hashtable);
					// The player or friend behind each score sits in a nested "user" table.
					List<Hashtable> users = get_hashtables_from_hashtable("user", score_results[n][m] as Hashtable);
					for(int i = 0; i < users.Count; ++i) {
						string id = get_value_from_hashtable("id", users[i]);
						string name = get_value_from_hashtable("name", users[i]);

						// The player's own score goes to m_user instead of the friend list.
						if(id == m_user.id) {
							m_user.score = score;
						}
						else {
							lock(m_friends_lock) {
								FacebookFriend friend = get_friend_from_list(id);
								if(friend == null) {
									friend = new FacebookFriend();
									friend.id = id;
									m_friends.Add(friend);
								}
								friend.name = name;
								friend.score = score;
							}
						}
					}
				}
			}
			if(m_friends_updated != null) {
				m_friends_updated();
			}
		}
	}

	/// <summary>
	/// Returns the text of the first entry whose key text matches and whose value is not a nested
	/// table or array; no match gives an empty string.
	/// </summary>
	private static string get_value_from_hashtable(string key, Hashtable item) {
		foreach (DictionaryEntry entry in item) {
			if((!(entry.Value is Hashtable)) && (!(entry.Value is ArrayList)) && entry.Key.ToString().Equals(key)) {
				return entry.Value.ToString();
			}
		}
		return string.Empty;
	}

	private static List<Hashtable> get_hashtables_from_hashtable(string key, Hashtable item) {
		List<Hashtable> sub_items = new List<Hashtable>();
		foreach (DictionaryEntry entry in item) {
			if((entry.Value is Hashtable) && entry.Key.ToString().Equals(key)) {
				sub_items.Add(entry.Value as Hashtable);
			}
		}
		return sub_items;
	}

	/// <summary>
	/// Returns a list so callers can loop over it; for a table keyed by strings it holds at most
	/// one array.
	/// </summary>
	private static List<ArrayList> get_array_lists_from_hashtable(string key, Hashtable item) {
		List<ArrayList> sub_items = new List<ArrayList>();
		foreach (DictionaryEntry entry in item) {
			if((entry.Value is ArrayList) && entry.Key.ToString().Equals(key)) {
				sub_items.Add(entry.Value as ArrayList);
			}
		}
		return sub_items;
	}

	/// <summary>
	/// Android treats an empty result as a cancel, and iOS and macOS treat the fixed cancel url as
	/// one; every other platform and result gives false.
	/// </summary>
	public static bool is_dialog_response_equal_to_cancel_url(string url) {
		if((Platforms.platform == Platform.Android_Native) && string.IsNullOrEmpty(url)) {
			return true;
		}

		if((Platforms.platform == Platform.iOS_Native) || (Platforms.platform == Platform.MacOSX_Native)) {
			if(url.Equals(IOS_CANCEL_DIALOG_RESPONSE)) {
				return true;
			}
		}

		return false;
	}
}
