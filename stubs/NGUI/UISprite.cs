// Stand-in for NGUI's UISprite (the UI library is not available here): no atlas or drawing, only
// the name of the sprite it shows.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public string spriteName;
}
