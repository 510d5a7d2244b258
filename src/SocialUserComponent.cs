/*
 * Base data context for one friend row, bound to the UI through its name, user id, picture and
 * selection properties. It holds the friend record and a selection callback in protected fields
 * for derived row types to set, and each accessor falls back to a default while no friend is set.
 */
using UnityEngine;

public class SocialUserComponent : EZData.Context
{
	/// <summary>
	/// Called with the row's friend id and the new selected state.
	/// </summary>
	public delegate void SelectionCallback(string friend_id, bool selected);
	
	protected WelveRio.FacebookFriend m_friend;
	protected SelectionCallback m_selection_callback;
	bool m_updated = false;
	
	readonly EZData.Property<string> _privateNameProperty = new EZData.Property<string>();
	public EZData.Property<string> NameProperty { get { return _privateNameProperty; } }
	public string Name {
		get { return NameProperty.GetValue(); }
		set { NameProperty.SetValue(value); }
	}
	
	readonly EZData.Property<string> _privateUserIdProperty = new EZData.Property<string>();
	public EZData.Property<string> UserIdProperty { get { return _privateUserIdProperty; } }
	public string UserId {
		get { return UserIdProperty.GetValue(); }
		set { UserIdProperty.SetValue(value); }
	}
	
	readonly EZData.Property<bool> _privatePictureVisibleProperty = new EZData.Property<bool>();
	public EZData.Property<bool> PictureVisibleProperty { get { return _privatePictureVisibleProperty; } }
	public bool PictureVisible {
		get { return PictureVisibleProperty.GetValue(); }
		set { PictureVisibleProperty.SetValue(value); }
	}
	
	readonly EZData.Property<bool> _privateSelectedProperty = new EZData.Property<bool>();
	public EZData.Property<bool> SelectedProperty { get { return _privateSelectedProperty; } }
	public bool Selected {
		get { return SelectedProperty.GetValue(); }
		set { SelectedProperty.SetValue(value); }
	}
	
	public bool Updated {
		get { return m_updated; }
		set { m_updated = value; }
	}
	
	/// <summary>
	/// Returns an empty string when no friend is set, so id comparisons against such a row never
	/// match a real id.
	/// </summary>
	public string get_id()
	{
		if (m_friend != null)
			return m_friend.id;
		return string.Empty;
	}
	
	public string get_name()
	{
		if (m_friend != null)
			return m_friend.name;
		return string.Empty;
	}
	
	public bool is_installed()
	{
		if (m_friend != null)
			return m_friend.installed;
		return false;
	}
	
	/// <summary>
	/// Sets UserId and shows the picture only when the friend has a picture; otherwise the picture
	/// is hidden, which also covers a row with no friend.
	/// </summary>
	public void load_picture()
	{
		if (m_friend != null && m_friend.picture != null)
		{
			UserId = m_friend.id;
			PictureVisible = true;
		}
		else
			PictureVisible = false;
	}
}
