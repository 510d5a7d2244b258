/*
 * Binds one Facebook friend row in the gifting list. init fills the inherited name, selection,
 * picture and update properties plus the data-bound Gifted flag. activate toggles selection and
 * reports it through the stored callback.
 */
using UnityEngine;

public class GiftComponent : SocialUserComponent
{
    /// <summary>
    /// Backing property that the binding layer observes through GiftedProperty.
    /// </summary>
    EZData.Property<bool> _privateGiftedProperty = new EZData.Property<bool>();
    public EZData.Property<bool> GiftedProperty
    {
        get
        {
            return _privateGiftedProperty;
        }
    }

    public bool Gifted
    {
        get
        {
            return GiftedProperty.GetValue();
        }
        set
        {
            GiftedProperty.SetValue(value);
        }
    }

    public void init(WelveRio.FacebookFriend friend, bool selected, bool gifted, SelectionCallback selection_callback)
    {
        // A null friend gets placeholder values with Updated false, and no callback is stored.
        if (friend == null)
        {
            Debug.LogError("friend is null");
            Name = "unknown";
            Gifted = false;
            Selected = false;
            Updated = false;
            PictureVisible = false;
            return;
        }

        m_friend = friend;
        Name = m_friend.name;
        Gifted = gifted;
        Selected = selected;
        m_selection_callback = selection_callback;

        // A cached picture is loaded at once; otherwise a fetch is requested and the picture stays
        // hidden.
        if (m_friend.picture != null)
        {
            load_picture();
        }
        else
        {
            WelveRio.get_user_picture(m_friend.id);
            PictureVisible = false;
        }

        Updated = true;
    }

    public void activate()
    {
        // An already gifted friend can't be toggled, but the callback still fires with the
        // unchanged selection.
        if (!Gifted)
        {
            Selected = !Selected;
        }

        if (m_selection_callback != null)
        {
            m_selection_callback(m_friend.id, Selected);
        }
    }
}
