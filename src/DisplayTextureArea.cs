using UnityEngine;

/// <summary>
/// Marks the part of a popup window whose renderer shows the texture handed to the popup.
/// </summary>
public class DisplayTextureArea : MonoBehaviour
{
	public void create_display_texture(Texture2D texture)
	{
		UnityHelper.set_texture(gameObject, texture);
	}
}
