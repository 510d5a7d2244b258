/*
 * Binds a UITexture to a string property that holds a friend id. It shows that friend's picture
 * and scales the widget to fit a box taken from its starting scale.
 */
using UnityEngine;
using System;
using EZData;

[AddComponentMenu("NGUI/NData/Facebook Portrait Binding (DalraTec)")]
[Serializable]
public class NguiFacebookPortraitBinding : NguiBinding
{
	public enum ALIGNMENT
	{
		STRETCH = 0,
		UNIFORM_STRETCH,
	};

	public ALIGNMENT alignment = ALIGNMENT.UNIFORM_STRETCH;

	private Property<string> _user_id = null;
	private UITexture _uiTexture;

	float width;
	float height;
	string prev_id = string.Empty;

	public override void Awake()
	{
		base.Awake();
		
		_uiTexture = this.gameObject.GetComponent<UITexture>();
		// The scale at wake-up becomes the box that every later picture is fitted into.
		width = transform.localScale.x;
		height = transform.localScale.y;
	}

	public override void UpdateBinding()
	{
		if (_user_id != null)
		{
			// Detaching from the previous property first means rebinding never leaves a stale or
			// doubled handler.
			_user_id.OnChange -= this.OnChange;
			_user_id = null;
		}

		NguiDataContext context = GetContext();
		if (context == null) 
		{
			UnityEngine.Debug.LogWarning("NguiFacebookPortraitBinding.UpdateBinding - context is null");
			return;
		}

		_user_id = context.FindProperty<string>(Path, this);
		if (_user_id != null)
		{
			_user_id.OnChange += this.OnChange;
		}

		// Applies the current value right away instead of waiting for the next change.
		OnChange();
	}

	// This is called anytime the widget's model changes value.
	public void OnChange()
	{
		float ratio = (height == 0) ? (1f) : (width / height);
		float scaled_width = width;
		float scaled_height = height;

		Texture2D texture = null;
		string tex_id = null;

		if (_user_id != null)
		{
			tex_id = _user_id.GetValue();
		}
		
		if (tex_id != null)
		{
			// The same id as last time skips the whole update, rescaling included. A null id clears
			// prev_id, so an id that comes back after it is shown again.
			if(String.Equals(tex_id, prev_id))
			{
				return;
			}

			WelveRio.FacebookFriend friend = WelveRio.get_friend_from_list(_user_id.GetValue());
			texture = friend.picture;
			prev_id = tex_id;
		}
		else
		{
			prev_id = string.Empty;
		}

		if (texture != null)
		{
			scaled_width = texture.width;
			scaled_height = texture.height;
		}

		float tex_ratio = (scaled_height == 0) ? (1f) : (scaled_width / scaled_height);
		float gwidth = 0f;
		float gheight = 0f;

		if (texture != null)
		{	
			switch (alignment)
			{
				case ALIGNMENT.STRETCH:
					gwidth = width;
					gheight = height;
					break;
				
				case ALIGNMENT.UNIFORM_STRETCH:
					// Example: a 100x50 box (ratio 2) with a 50x50 picture (ratio 1) takes this
					// branch. Height stays 50 and width becomes 50*50/50 = 50, so the picture
					// keeps its shape inside the box.
					if (ratio > tex_ratio )
					{
						gheight = height;
						gwidth = (scaled_height == 0) ? (0f) : (scaled_width * gheight / scaled_height);
					}
					else
					{
						gwidth = width;
						gheight = (scaled_width == 0) ? (0f) : (scaled_height * gwidth / scaled_width);
					}
					break;
			}
		}

		if (_uiTexture != null)
		{
			if (texture != null)
			{
				_uiTexture.mainTexture = texture;
				_uiTexture.enabled = this.gameObject.active;
			}
			
			// With no picture both sizes stay 0, so the widget shrinks to nothing.
			_uiTexture.transform.localScale = new Vector3(gwidth, gheight, 1f);
		}
	}
}
