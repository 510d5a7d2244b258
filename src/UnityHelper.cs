using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helpers for game objects, their textures and transforms, a percentage roll, and the signature
/// of requests to the game's social server.
/// </summary>
public class UnityHelper
{
	/// <summary>
	/// True percentage times in a hundred: 0 never, 100 always.
	/// </summary>
	public static bool get_random_chance_from_percentage(int percentage)
	{
		return Random.Range(0, 100) < percentage;
	}

	/// <summary>
	/// Parents child under parent and keeps the child's own local scale, so it takes on the
	/// parent's scale instead of being shrunk or grown to hold its size in the world.
	/// </summary>
	public static void set_parent_preserve_scale(Transform child, Transform parent)
	{
		Vector3 local_scale = child.localScale;
		child.parent = parent;
		child.localScale = local_scale;
	}

	public static Texture2D get_texture(GameObject game_object)
	{
		return game_object.renderer.material.mainTexture as Texture2D;
	}

	public static void set_texture(GameObject game_object, Texture2D texture)
	{
		game_object.renderer.material.mainTexture = texture;
	}

	/// <summary>
	/// An image that fails to load leaves the engine's 8 x 8 error picture in the texture.
	/// </summary>
	public static bool is_error_texture(Texture2D texture)
	{
		return texture.width == 8 && texture.height == 8;
	}

	public static void destroy_children(GameObject game_object)
	{
		// Listed first, so destroying does not change the children being walked.
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in game_object.transform)
		{
			children.Add(child.gameObject);
		}
		foreach (GameObject child in children)
		{
			Object.Destroy(child);
		}
	}

	/// <summary>
	/// Leaves only what places and draws the object: its transform, mesh and renderers. Scripts,
	/// colliders and bodies go, so the object no longer acts.
	/// </summary>
	public static void destroy_non_visual_components(GameObject game_object)
	{
		foreach (Component component in game_object.GetComponents<Component>())
		{
			if (!(component is Transform) && !(component is MeshFilter) && !(component is Renderer))
			{
				Object.Destroy(component);
			}
		}
	}

	/// <summary>
	/// The key that signs a request to the social server: the MD5 of the tag and the request's
	/// strings joined by '|', as 32 lower-case hex digits. The server works out the same from the
	/// fields it receives.
	/// </summary>
	public static string gc_hash_crypt(string tag, string[] values)
	{
		string text = tag + "|" + string.Join("|", values);
		byte[] hash = System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text));
		return System.Convert.ToHexString(hash).ToLowerInvariant();
	}
}
