/*
 * Tracks gifts exchanged with Facebook friends: a count per gift type, a one-day cooldown per
 * friend the player has sent to, and a capped inbox of received gifts, all stored in PlayerPrefs.
 * A send builds a request whose data is a JSON table, remembers the target ids and a timestamp,
 * and then waits for the dialog callbacks, which either write cooldown records or just clear the
 * pending state. Incoming requests pass through process_gift_request_event, which validates them
 * and adds them to the inbox under a daily limit. Redeeming moves inbox amounts into the per-type
 * counts. get_instance makes the single instance, whose private constructor subscribes to the
 * events and loads the saved data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/**
 * Handles sending and receiving of gifts through facebook
 * Methodology of sending gifts.
 * 1) Prepare facebook request with gift information and list of users.
 * 2) Send facebook request, receive response and update app's data.
 * 
 * Methology of receiving gifts.
 * 1) On application start, load cache data and request gifts from facebook.
 * 2) Set up to parse facebook requests.
 */
public class GiftManager
{
	/// <summary>
	/// One received gift waiting to be redeemed; it is saved under its list index and rebuilt on
	/// load, defaulting to FriendCoin and 1 when a key is absent.
	/// </summary>
	public class InboxGift
	{
		public GiftType gift_type;
		public string from_user = string.Empty;
		public int gift_amount = 1;
	}
	
	/**
	 * Static data
	 */
	public const int GIFT_SEND_INTERVAL_IN_DAYS = 1;
	private const string SENT_USER_IDS_KEY = "GiftManager:SentUserIDs";
	private const string SENT_USER_ID_TIME_KEY = "GiftManager:Sent:";
	private const string GIFT_AMOUNT_KEY = "GiftManager:GiftType:";
	
	// gift request constants
	public const string FACEBOOK_REQUEST_TYPE_GIFT = "GIFT";
	private const int FACEBOOK_REQUEST_GIFT_VERSION = 1;
	private const string GIFT_REQUEST_TITLE = "Send a Gift";
	private const string GIFT_REQUEST_MESSAGE = "Here's a Gift Coin just for you!";
	
	// max amount of gifts we can receive in one period
	private const int MAX_GIFT_INBOX_SIZE = 5;
	
	// inbox params
	public const int GIFTS_INBOX_RESET_INTERVAL_IN_DAYS = 1;
	/// <summary>
	/// Holds the local midnight after the last inbox save; once the clock passes it, the received
	/// count is treated as zero.
	/// </summary>
	private const string RECEIVED_GIFTS_RESET_DATE_KEY = "GiftManager:ReceivedGiftsResetDate";
	private const string GIFTS_RECEIVED_IN_INTERVAL_KEY = "GiftManager:GiftsReceivedInInterval";
	/// <summary>
	/// Inbox slots are saved as index-suffixed keys, e.g. INBOX_GIFT_TYPE:0 to INBOX_GIFT_TYPE:4,
	/// and this size key tells the loader how many slots to read.
	/// </summary>
	private const string INBOX_GIFT_SIZE_KEY = "GIFT_INBOX_SIZE";
	private const string INBOX_GIFT_DATA_TYPE_KEY = "INBOX_GIFT_TYPE:";
	private const string INBOX_GIFT_DATA_AMOUNT_KEY = "INBOX_GIFT_AMOUNT:";
	private const string INBOX_GIFT_FROM_KEY = "INBOX_GIFT_FROM:";
	
	// gift request keys
	private const string GIFT_REQUEST_REQUEST_TYPE_KEY = "rt";
	private const string GIFT_REQUEST_VERSION_KEY = "gv";
	private const string GIFT_REQUEST_TYPE_KEY = "gt";
	private const string GIFT_REQUEST_AMOUNT_KEY = "ga";
	
	// flurry events
	private const string GIFTS_RECEIVED_FLURRY_EVENT_NAME = "Facebook::GiftsReceived";
	private const string GIFTS_RECEIVED_FLURRY_PARAMETER_NAME_GIFTS_RECIEVED_COUNT = "GiftsReceivedCount";
	private const string GIFTS_SENT_FLURRY_EVENT_NAME = "Facebook::GiftsSent";
	private const string GIFTS_SENT_FLURRY_PARAM_NAME_GIFTS_SENT_COUNT = "GiftsSentCount";
	
	/// <summary>
	/// Raised after any change to the per-type counts, and once when the instance is first created.
	/// </summary>
	public static event Action on_gift_amounts_updated_event = null;
	public static event Action on_gift_sent_event = null;
	
	/// <summary>
	/// MaxGiftTypes is a count, not a gift: it sizes m_gift_amounts, bounds the save and load loops
	/// and rejects incoming types, so new types go above it.
	/// </summary>
	public enum GiftType : int
	{
		FriendCoin = 0,			// send 1 coin
		
		MaxGiftTypes,
	};
	
	/// <summary>
	/// The event fires only on the call that creates the instance, after the constructor has loaded
	/// the saved counts.
	/// </summary>
	public static GiftManager get_instance ()
	{
		if (s_instance == null)
		{
			s_instance = new GiftManager();
			
			// trigger event
			if (on_gift_amounts_updated_event != null)
			{
				on_gift_amounts_updated_event();
			}
		}
		
		return s_instance;
	}
	
	/// <summary>
	/// Adds with no upper bound, notifies listeners and then rewrites the count of every type, not
	/// just this one.
	/// </summary>
	public void record_gift_received (GiftType type, int amount = 1)
	{
		// record gift this session
		m_gift_amounts[(int)type] += amount;
		
		// trigger event
		if (on_gift_amounts_updated_event != null)
		{
			on_gift_amounts_updated_event();
		}
		
		save_gift_amount_data();
	}
	
	public int get_gift_count_by_type (GiftType type)
	{
		return m_gift_amounts[(int)type];
	}
	
	public void consume_gift_by_type (GiftType type, int amount = 1)
	{
		// Clamps at zero: holding 2 and consuming 5 leaves 0.
		m_gift_amounts[(int)type] = Mathf.Max(m_gift_amounts[(int)type] - amount, 0);
		
		// trigger event
		if (on_gift_amounts_updated_event != null)
		{
			on_gift_amounts_updated_event();
		}
		
		save_gift_amount_data();
	}
	
	public bool can_send_user_gift (string user_id)
	{
		if (m_enable_unlimited_gifting)
		{
			return true;
		}
		
		// add 5 seconds so fb friends list does not appear to update right away
		DateTime local_date = DateTime.Now.AddSeconds(5);
		// With the 5 second lead, a friend sent a gift at 10:00:00 becomes sendable from 09:59:55
		// the next day.
		return (local_date >= get_when_can_send_user_gift(user_id));
	}
	
	/// <summary>
	/// Returns the last send time plus one day, or the current time when there is no record or
	/// unlimited gifting is on; expired records are dropped whenever records are saved or loaded.
	/// </summary>
	public DateTime get_when_can_send_user_gift (string user_id)
	{
		if (m_enable_unlimited_gifting)
		{
			return DateTime.Now;
		}
		
		if (m_gift_sent_records.ContainsKey(user_id))
		{
			return m_gift_sent_records[user_id].AddDays(GIFT_SEND_INTERVAL_IN_DAYS);
		}
		
		return DateTime.Now;
	}
	
	/// <summary>
	/// While a previous send is under 10 seconds old it only logs, and it returns quietly on an
	/// empty list; the pending ids are copied, so the caller's list can change before the dialog
	/// answers.
	/// </summary>
	public void send_gift_to_facebook_users (List<string> users, GiftType gift_type, int gift_amount)
	{
		if (!can_send_gifts())
		{
			Debug.LogError("Trying to send gifts before timeout");
			return;
		}
		
		if (users.Count == 0)
		{
			return;
		}
		
		// create the request
		WelveRio.FacebookRequest request =  new WelveRio.FacebookRequest();
		
		// load in the title or message
		request.title = GIFT_REQUEST_TITLE;
		request.message = GIFT_REQUEST_MESSAGE;
		
		// assign to users
		request.to = string.Join(",", users.ToArray());
		
		// setup data
		Hashtable data = new Hashtable();
		data[GIFT_REQUEST_REQUEST_TYPE_KEY] = FACEBOOK_REQUEST_TYPE_GIFT;
		data[GIFT_REQUEST_VERSION_KEY] = FACEBOOK_REQUEST_GIFT_VERSION;
		// The receiver reads this back through ToString and uint.TryParse, so the decoded number's
		// text must parse as a uint.
		data[GIFT_REQUEST_TYPE_KEY] = (uint)gift_type;
		data[GIFT_REQUEST_AMOUNT_KEY] = gift_amount;
		
		request.data = MiniJsonExtensions.toJson(data);
		
		m_pending_send_user_ids = new List<string>(users);
		
		// Stamped before the request goes out, so can_send_gifts stays false for 10 seconds unless
		// a dialog callback resets it to MinValue first.
		m_sent_request_timestamp = DateTime.Now;
		WelveRio.send_request(request);
	}
	
	public bool can_send_gifts ()
	{
		TimeSpan delta = DateTime.Now.Subtract(m_sent_request_timestamp);
		return (delta.TotalSeconds > REQUEST_TIMEOUT_IN_SECONDS);
	}
	
	/// <summary>
	/// A failed dialog records no cooldowns, and resetting the stamp lets the player retry at once.
	/// </summary>
	public void dialog_failed_event (string error)
	{
		Debug.Log("Dialog Failed");
		m_sent_request_timestamp = DateTime.MinValue;
		m_pending_send_user_ids.Clear();
	}
	
	public void dialog_did_not_complete_event ()
	{
		Debug.Log("Dialog did not complete");
		m_sent_request_timestamp = DateTime.MinValue;
		m_pending_send_user_ids.Clear();
	}
	
	public void dialog_completed_event ()
	{
		// trigger event
		if (on_gift_sent_event != null)
		{
			on_gift_sent_event();
		}
	}
	
	/// <summary>
	/// Unless the response is the cancel URL, every pending friend gets a cooldown stamped now and
	/// the count is reported, read before the list is cleared below. Either way the send state
	/// resets and listeners are notified.
	/// </summary>
	public void dialog_completed_with_url (string data)
	{
		Debug.Log("Dialog completed with url: " + data);
		
		if (!WelveRio.is_dialog_response_equal_to_cancel_url(data))
		{
			record_gift_sent_to_users(m_pending_send_user_ids);
			
			// send flurry event
			FlurryData.send_flurry_event(new string[]
			{
				GIFTS_SENT_FLURRY_EVENT_NAME,
				GIFTS_SENT_FLURRY_PARAM_NAME_GIFTS_SENT_COUNT, 
				m_pending_send_user_ids.Count.ToString()
			});
		}
		
		m_sent_request_timestamp = DateTime.MinValue;
		m_pending_send_user_ids.Clear();
		
		// trigger event
		if (on_gift_sent_event != null)
		{
			on_gift_sent_event();
		}
	}
	
	/// <summary>
	/// Requests without data, with bad JSON or without an rt value of GIFT are ignored. A gift is
	/// added only while the inbox holds fewer than 5 and fewer than 5 arrived since the last reset.
	/// </summary>
	public void process_gift_request_event (FacebookReceivedRequest request)
	{
		// perform null and empty check
		if (string.IsNullOrEmpty(request.message_data))
		{
			return;
		}
		
		// parse message data which contains our gift information
		Hashtable table = (Hashtable)MiniJSON.jsonDecode(request.message_data);
		if (!MiniJSON.lastDecodeSuccessful())
		{
			return;
		}
		
		// check that it is a gift request
		if (!table.ContainsKey(GIFT_REQUEST_REQUEST_TYPE_KEY))
		{
			return;
		}
		
		if (table[GIFT_REQUEST_REQUEST_TYPE_KEY].ToString() != FACEBOOK_REQUEST_TYPE_GIFT)
		{
			return;
		}
		
		// a new day clears the count, also in a session that runs past midnight, and saves the
		// next reset date with it
		if (DateTime.Now > TimeUtility.get_date_from_key(RECEIVED_GIFTS_RESET_DATE_KEY, DateTime.MinValue))
		{
			m_gifts_received_in_interval = 0;
			save_gift_received_data();
		}
		
		// our gift request can be processed
		if (table.ContainsKey(GIFT_REQUEST_TYPE_KEY) &&
			table.ContainsKey(GIFT_REQUEST_AMOUNT_KEY) &&
			m_gift_inbox.Count < MAX_GIFT_INBOX_SIZE &&
			m_gifts_received_in_interval < MAX_GIFT_INBOX_SIZE)
		{
			InboxGift gift = new InboxGift();
			
			// extract gift type and make sure it is a uint
			uint gift_type = 0;
			// For example "0" gives FriendCoin, while "1" equals MaxGiftTypes and "-1" fails to
			// parse; both cases drop the request.
			if (!uint.TryParse(table[GIFT_REQUEST_TYPE_KEY].ToString(), out gift_type) ||
				gift_type >= (uint)GiftType.MaxGiftTypes)
			{
				return;
			}
			gift.gift_type = (GiftType)gift_type;
			
			// extract gift amount and make sure it is an int
			int gift_amount = 0;
			if (!int.TryParse(table[GIFT_REQUEST_AMOUNT_KEY].ToString(), out gift_amount) ||
				gift_amount <= 0)
			{
				return;
			}
			gift.gift_amount = gift_amount;
			
			// assign user
			gift.from_user = request.sender_id;
			
			// update data
			m_gift_inbox.Add(gift);
			m_gifts_received_in_interval++;
			
			save_gift_received_data();
		}
		
		// Counts GIFT requests that got this far, including ones dropped for a full inbox or the
		// daily limit, but not those rejected for a bad type or amount.
		m_gifts_received_in_session++;
	}
	
	/// <summary>
	/// The session count is not reset here, so each call reports the running total for the session.
	/// </summary>
	public void finished_processing_gifts_event ()
	{
		// flurry event
		if (m_gifts_received_in_session > 0)
		{
			FlurryData.send_flurry_event(new string[]
			{
				GIFTS_RECEIVED_FLURRY_EVENT_NAME, 
				GIFTS_RECEIVED_FLURRY_PARAMETER_NAME_GIFTS_RECIEVED_COUNT, 
				m_gifts_received_in_session.ToString()
			});
		}
	}
	
	public void record_gift_sent_to_users (List<string> user_ids)
	{
		DateTime current_date_time = DateTime.Now;
		
		foreach(string user_id in user_ids)
		{
			m_gift_sent_records[user_id] = current_date_time;
		}
		
		save_sent_gift_data();
	}
	
	/// <summary>
	/// Drops records whose cooldown has ended, using the same 5 second lead as can_send_user_gift
	/// (with unlimited gifting on, that drops every record). The rest are saved as one comma list
	/// plus one date key per id.
	/// </summary>
	private void save_sent_gift_data ()
	{
		string ids = string.Empty;
		foreach (string key in new List<string>(m_gift_sent_records.Keys))
		{
			// delete old data
			if (can_send_user_gift(key))
			{
				m_gift_sent_records.Remove(key);
				continue;
			}
			
			if (!string.IsNullOrEmpty(ids))
			{
				ids += ',';
			}
			
			ids += key;
			TimeUtility.save_date_with_key(SENT_USER_ID_TIME_KEY + key, m_gift_sent_records[key]);
		}
		
		PlayerPrefs.SetString(SENT_USER_IDS_KEY, ids);
	}
	
	private void load_gift_sent_data ()
	{
		string id_string = PlayerPrefs.GetString(SENT_USER_IDS_KEY, string.Empty);
		string[] arIDs = id_string.Split(',');
		
		foreach (string id in arIDs)
		{
			if (string.IsNullOrEmpty(id))
			{
				continue;
			}
			
			DateTime date = TimeUtility.get_date_from_key(SENT_USER_ID_TIME_KEY + id, DateTime.MinValue);
			// Keeps a record sent less than a day ago: one sent 20 hours ago is kept, while one
			// sent 25 hours ago has its date key deleted.
			if (date > DateTime.Now.AddDays(-GIFT_SEND_INTERVAL_IN_DAYS))
			{
				m_gift_sent_records[id] = date;
			}
			else
			{
				// delete old data
				PlayerPrefs.DeleteKey(SENT_USER_ID_TIME_KEY + id);
			}
		}
	}
	
	private void save_gift_amount_data ()
	{
		for (int gift_type = 0; gift_type < (int)GiftType.MaxGiftTypes; ++gift_type)
		{
			PlayerPrefs.SetInt(GIFT_AMOUNT_KEY + gift_type, m_gift_amounts[gift_type]);
		}
	}
	
	private void load_gift_amount_data ()
	{
		for (int gift_type = 0; gift_type < (int)GiftType.MaxGiftTypes; ++gift_type)
		{
			m_gift_amounts[gift_type] = PlayerPrefs.GetInt(GIFT_AMOUNT_KEY + gift_type, 0);
		}
	}
	
	/// <summary>
	/// Returns the live shared list; changes made through it are saved only when a method here next
	/// saves the inbox.
	/// </summary>
	public List<InboxGift> get_inbox ()
	{
		return m_gift_inbox;
	}
	
	/// <summary>
	/// Contains and Remove compare by reference, so only the exact object taken from get_inbox is
	/// redeemed; it is credited before removal.
	/// </summary>
	public void redeem_gift (InboxGift gift)
	{
		// make sure gift exists in inbox
		if (m_gift_inbox.Contains(gift))
		{
			record_gift_received(gift.gift_type, gift.gift_amount);
			m_gift_inbox.Remove(gift);
			save_gift_received_data();
		}
	}
	
	/// <summary>
	/// Each gift is credited separately, so listeners hear and counts are saved once per gift
	/// before the inbox is cleared.
	/// </summary>
	public void redeem_all_gifts ()
	{
		foreach (InboxGift gift in m_gift_inbox)
		{
			record_gift_received(gift.gift_type, gift.gift_amount);
		}
		
		m_gift_inbox.Clear();
		save_gift_received_data();
	}
	
	/// <summary>
	/// Deletes all 5 slots before writing the current ones, so a shorter list leaves no stale
	/// entries. Each save also moves the reset date to the next local midnight.
	/// </summary>
	private void save_gift_received_data ()
	{
		// a count from before the saved reset date is not carried into the new day
		if (DateTime.Now > TimeUtility.get_date_from_key(RECEIVED_GIFTS_RESET_DATE_KEY, DateTime.MinValue))
		{
			m_gifts_received_in_interval = 0;
		}
		
		DateTime current_date_time = DateTime.Now;
		// Saved at 15:30, the reset date becomes 00:00 of the next day.
		DateTime next_day_start = new DateTime(current_date_time.Year, current_date_time.Month, current_date_time.Day).AddDays(GIFTS_INBOX_RESET_INTERVAL_IN_DAYS);
		TimeUtility.save_date_with_key(RECEIVED_GIFTS_RESET_DATE_KEY, next_day_start);
		
		PlayerPrefs.SetInt(GIFTS_RECEIVED_IN_INTERVAL_KEY, m_gifts_received_in_interval);
		
		// delete old inbox data
		for (int index = 0; index < MAX_GIFT_INBOX_SIZE; ++index)
		{
			PlayerPrefs.DeleteKey(INBOX_GIFT_DATA_TYPE_KEY + index);
			PlayerPrefs.DeleteKey(INBOX_GIFT_DATA_AMOUNT_KEY + index);
			PlayerPrefs.DeleteKey(INBOX_GIFT_FROM_KEY + index);
		}
		
		PlayerPrefs.SetInt(INBOX_GIFT_SIZE_KEY, m_gift_inbox.Count);
		
		// save new inbox data
		for (int index = 0; index < m_gift_inbox.Count; ++index)
		{
			PlayerPrefs.SetInt(INBOX_GIFT_DATA_TYPE_KEY + index, (int)m_gift_inbox[index].gift_type);
			PlayerPrefs.SetInt(INBOX_GIFT_DATA_AMOUNT_KEY + index, m_gift_inbox[index].gift_amount);
			PlayerPrefs.SetString(INBOX_GIFT_FROM_KEY + index, m_gift_inbox[index].from_user);
		}
	}
	
	/// <summary>
	/// Keeps the saved daily count only while the reset date is still ahead, then appends the saved
	/// slots to the static inbox.
	/// </summary>
	private void load_gift_received_data ()
	{
		DateTime reset_date = TimeUtility.get_date_from_key(RECEIVED_GIFTS_RESET_DATE_KEY, DateTime.MinValue);
		if (DateTime.Now > reset_date)
		{
			m_gifts_received_in_interval = 0;
		}
		else
		{
			m_gifts_received_in_interval = PlayerPrefs.GetInt(GIFTS_RECEIVED_IN_INTERVAL_KEY, 0);
		}
		
		// load inbox data
		int inbox_size = PlayerPrefs.GetInt(INBOX_GIFT_SIZE_KEY, 0);
		for (int index = 0; index < inbox_size; ++index)
		{
			InboxGift gift = new InboxGift();
			gift.from_user = PlayerPrefs.GetString(INBOX_GIFT_FROM_KEY + index, string.Empty);
			gift.gift_type = (GiftType)PlayerPrefs.GetInt(INBOX_GIFT_DATA_TYPE_KEY + index, (int)GiftType.FriendCoin);
			gift.gift_amount = PlayerPrefs.GetInt(INBOX_GIFT_DATA_AMOUNT_KEY + index, 1);
			m_gift_inbox.Add(gift);
		}
	}
	
	public int get_max_inbox_size ()
	{
		return MAX_GIFT_INBOX_SIZE;
	}
	
	public void CHEAT_ENABLE_UNLIMITED_GIFTING ()
	{
		m_enable_unlimited_gifting = true;
	}
	
	/// <summary>
	/// Checks only the inbox size, and leaves the daily count untouched while still adding to the
	/// session total.
	/// </summary>
	public void CHEAT_GIVE_GIFT_COIN ()
	{
		if (m_gift_inbox.Count < MAX_GIFT_INBOX_SIZE)
		{
			InboxGift gift = new InboxGift();
			gift.gift_type = GiftType.FriendCoin;
			gift.gift_amount = 1;
			gift.from_user = "cheat";
			
			m_gift_inbox.Add(gift);
			save_gift_received_data();
			m_gifts_received_in_session++;
		}
	}
	
	private static GiftManager s_instance = null;
	private bool m_enable_unlimited_gifting = false;
	/// <summary>
	/// The received counts and the inbox are static, so they belong to the class rather than to the
	/// instance.
	/// </summary>
	private static int m_gifts_received_in_interval = 0;
	private static int m_gifts_received_in_session = 0;
	private Dictionary<string, DateTime> m_gift_sent_records = new Dictionary<string, DateTime>();
	private int[] m_gift_amounts = new int[(int)GiftType.MaxGiftTypes];
	private static List<InboxGift> m_gift_inbox = new List<InboxGift>();
	private DateTime m_sent_request_timestamp = DateTime.MinValue;
	private List<string> m_pending_send_user_ids = new List<string>();
	
	// 10 second timeout before you can send another multiple request
	private const int REQUEST_TIMEOUT_IN_SECONDS = 10;
	
	/// <summary>
	/// Private, so instances come only from get_instance; loading runs after the subscriptions, in
	/// the order cooldowns, counts, inbox.
	/// </summary>
	private GiftManager ()
	{
		WelveRio.request_received_event += process_gift_request_event;
		WelveRio.finished_processing_requests_event += finished_processing_gifts_event;
		FacebookManager.dialogDidNotCompleteEvent += dialog_did_not_complete_event;
		FacebookManager.dialogFailedEvent += dialog_failed_event;
		FacebookManager.dialogCompletedWithUrlEvent += dialog_completed_with_url;
		FacebookManager.dialogCompletedEvent += dialog_completed_event;
		
		load_gift_sent_data();
		
		load_gift_amount_data();
		
		load_gift_received_data();
	}
}
