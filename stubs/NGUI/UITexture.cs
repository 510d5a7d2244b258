// Stand-in for NGUI's UITexture (the UI library is not available here): no drawing, only the
// texture it shows.
using UnityEngine;

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
}
