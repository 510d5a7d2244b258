/*
 * Binds one Facebook friend's data to observable properties that a list row can display. init
 * copies the friend's name, a score or invite line, the picture state and a background style into
 * those properties. If the friend has no picture yet, init requests it and hides the picture, and
 * load_picture can be called later to show it once the friend's picture field is filled. activate
 * sends an invite only to friends who have not installed the game. The getters return empty or
 * false until init has stored a friend.
 */
using UnityEngine;
using System.Collections.Generic;
using EZData;
public class SocialComponent : Context
{
	/// <summary>
	/// Null until init is given a friend; the getters, load_picture and activate all check it, so
	/// before init they return defaults or do nothing.
	/// </summary>
	private WelveRio.FacebookFriend m_friend = null;
	private readonly Property<string> _privateNameProperty = new Property<string>();
	public Property<string> NameProperty { get { return _privateNameProperty; } }

	public string Name
	{
		get { return NameProperty.GetValue(); }
		set { NameProperty.SetValue(value); }
	}
	private readonly Property<string> _privateDescriptionOneProperty = new Property<string>();
	public Property<string> DescriptionOneProperty { get { return _privateDescriptionOneProperty; } }

	public string DescriptionOne
	{
		get { return DescriptionOneProperty.GetValue(); }
		set { DescriptionOneProperty.SetValue(value); }
	}
	private readonly Property<string> _privateDescriptionTwoProperty = new Property<string>();
	public Property<string> DescriptionTwoProperty { get { return _privateDescriptionTwoProperty; } }

	public string DescriptionTwo
	{
		get { return DescriptionTwoProperty.GetValue(); }
		set { DescriptionTwoProperty.SetValue(value); }
	}
	private readonly Property<Texture2D> _privatePictureProperty = new Property<Texture2D>();
	public Property<Texture2D> PictureProperty { get { return _privatePictureProperty; } }

	public Texture2D Picture
	{
		get { return PictureProperty.GetValue(); }
		set { PictureProperty.SetValue(value); }
	}
	private readonly Property<bool> _privatePictureVisibleProperty = new Property<bool>();
	public Property<bool> PictureVisibleProperty { get { return _privatePictureVisibleProperty; } }

	public bool PictureVisible
	{
		get { return PictureVisibleProperty.GetValue(); }
		set { PictureVisibleProperty.SetValue(value); }
	}
	private readonly Property<string> _privateBackgroundProperty = new Property<string>();
	public Property<string> BackgroundProperty { get { return _privateBackgroundProperty; } }

	public string Background
	{
		get { return BackgroundProperty.GetValue(); }
		set { BackgroundProperty.SetValue(value); }
	}
	public void init(WelveRio.FacebookFriend friend)
	{
		// A null friend leaves m_friend and every property unchanged.
		if( friend == null )
		{
			Debug.LogError("friend is null");
			return;
		}
		
		m_friend = friend;
		
		Name = m_friend.name;
		
		if( m_friend.installed )
		{
			// A score of 1200 gives "GOT A HIGH SCORE OF 1200", while 0 or below gives an empty
			// line.
			if( System.Convert.ToInt32(m_friend.score) > 0 )
			{
				DescriptionOne = "GOT A HIGH SCORE OF " + m_friend.score;
			}
			else
			{
				DescriptionOne = string.Empty;
			}
		}
		else
		{
			DescriptionOne = "INVITE TO PLAY NOW!" ;
		}
		
		DescriptionTwo = string.Empty;
		
		if( m_friend.picture != null )
		{
			load_picture();
		}
		else
		{
			// Requests the picture by id and keeps it hidden until load_picture finds it.
			WelveRio.get_user_picture(m_friend.id);
			PictureVisible = false;
		}
		
		// Highlights the row that belongs to the current user.
		if( m_friend.id == WelveRio.get_user_id() )
		{
			Background = "Panel_Highlighted";
		}
		else
		{
			Background = "Panel_Background";
		}
	}
	
	public string get_id()
	{
		if( m_friend != null )
		{
			return m_friend.id;
		}
		
		return string.Empty;
	}
	
	public string get_name()
	{
		if( m_friend != null )
		{
			return m_friend.name;
		}
		
		return string.Empty;
	}
	
	public bool is_installed()
	{
		if( m_friend != null )
		{
			return m_friend.installed;
		}
		return false;
	}
	
	public void load_picture()
	{
		// On the else path the previous Picture value stays set and is only hidden.
		if( m_friend != null && m_friend.picture != null )
		{
			Picture = m_friend.picture;
			PictureVisible = true;
		}
		else
		{
			PictureVisible = false;
		}
		
	}
	
	public void activate()
	{
		if( m_friend != null )
		{
			// Installed friends are ignored, and the invite list holds only this friend's id.
			if( !m_friend.installed ) //Invite Friends
			{
				List<string> user_ids = new List<string>();
				user_ids.Add(m_friend.id);
				WelveRio.send_invite_to_users(user_ids);
			}
		}

	}
}
