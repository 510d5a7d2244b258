/*
 * Binds one received gift in the inbox list. init stores the sender, the gift and a refresh
 * delegate, and sets the data-bound Name. activate logs an analytics event, redeems the gift
 * through the GiftManager singleton and asks the inbox to refresh.
 */
using UnityEngine;

public class InboxComponent : EZData.Context
{
    /// <summary>
    /// Shown as the sender's name when no friend record is passed.
    /// </summary>
    private const string UNKNOWN_FRIEND_NAME = "a friend";

    public delegate void RefreshInbox();

    EZData.Property<string> _privateNameProperty = new EZData.Property<string>();
    public EZData.Property<string> NameProperty
    {
        get
        {
            return _privateNameProperty;
        }
    }

    public string Name
    {
        get
        {
            return NameProperty.GetValue();
        }

        set
        {
            NameProperty.SetValue(value);
        }
    }

    WelveRio.FacebookFriend m_friend;
    GiftManager.InboxGift m_gift;
    RefreshInbox m_refresh_inbox = null;

    public void init(WelveRio.FacebookFriend friend, GiftManager.InboxGift gift, RefreshInbox refresh_inbox) 
    {
        // A null delegate is logged but still stored; activate then logs again instead of
        // refreshing.
        if (refresh_inbox == null)
        {
            DebugManager.LogError("InboxComponent::init() refresh_inbox is null.");
        }

        m_friend = friend;
        m_gift = gift;
        m_refresh_inbox = refresh_inbox;

        if (friend == null)
        {
            // A null friend still keeps the gift, so it can be redeemed.
            Name = UNKNOWN_FRIEND_NAME;
        }
        else
        {
            Name = m_friend.name;
        }
    }

    public void activate()
    {
        FlurryData.send_flurry_event("FacebookPanel::InboxOpenGiftButtonPressed");

        GiftManager gm = GiftManager.get_instance();

        if (gm != null)
        {
            gm.redeem_gift(m_gift);
        }
        else
        {
            DebugManager.LogError("InboxComponent::activate() GiftManager instance is null");
        }

        // The refresh runs even when the GiftManager is missing, so the list is rebuilt either
        // way.
        if (m_refresh_inbox != null)
        {
            m_refresh_inbox();
        }
        else
        {
            DebugManager.LogError("InboxComponent::activate() m_refresh_inbox is null");
        }
    }
}
