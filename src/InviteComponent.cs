/*
 * Binds one Facebook friend row in the invite list. init fills the name, selection and picture
 * properties, and sets the data-bound Installed flag from the friend's own record. activate
 * toggles selection and reports it through the stored callback.
 */
using UnityEngine;

public class InviteComponent : SocialUserComponent
{
    EZData.Property<bool> _privateInstalledProperty = new EZData.Property<bool>();
    public EZData.Property<bool> InstalledProperty
    {
        get
        {
            return _privateInstalledProperty;
        }
    }

    public bool Installed
    {
        get
        {
            return InstalledProperty.GetValue();
        }
        set
        {
            InstalledProperty.SetValue(value);
        }
    }

    /// <summary>
    /// A null friend gets placeholder values with Updated false, and no callback is stored.
    /// </summary>
    public void init(WelveRio.FacebookFriend friend, bool selected, SelectionCallback selection_callback)
    {
        if (friend == null)
        {
            Debug.LogError("friend is null");
            Name = "unknown";
            Installed = false;
            Selected = false;
            Updated = false;
            PictureVisible = false;
            return;
        }

        m_friend = friend;
        Name = m_friend.name;
        // Taken from the friend record, not from the caller.
        Installed = m_friend.installed;
        Selected = selected;
        m_selection_callback = selection_callback;

        if (m_friend.picture != null)
        {
            // A cached picture is loaded at once; otherwise a fetch is requested and the picture
            // stays hidden.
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
        // Unlike the gift row, selection toggles even for friends who already have the game
        // installed.
        Selected = !Selected;

        if (m_selection_callback != null)
        {
            m_selection_callback(m_friend.id, Selected);
        }
    }
}
