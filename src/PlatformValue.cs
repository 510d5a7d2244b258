/*
 * Resolves a tunable Vector2 or float for the running device. Both methods start from the default,
 * then apply a platform match, then an aspect-ratio match, except on IPHONE and IPHONE4S.
 */
using UnityEngine;



public class PlatformValue : MonoBehaviour
{
    public static Vector2 get_platform_vector2(PlatformSpecificValueVector2[] platform_specific_array, AspectSpecificValueVector2[] aspect_specific_array, Vector2 default_value)
	{
		var value = default_value;
		
		if (platform_specific_array != null)
		{
			for (var i = 0; i < platform_specific_array.Length; i++)
			{
				// Matching entries overwrite earlier ones, so the last entry for the current
				// platform wins.
				if (platform_specific_array[i].m_Platform == Platforms.platform)
				{
					value = platform_specific_array[i].m_value;
				}
			}
		}

		// This pass runs after the platform pass, so an aspect match beats a platform match. On
		// IPHONE4S and IPHONE it is skipped, and only platform entries apply.
		if (aspect_specific_array != null && Platforms.platform != Platform.IPHONE4S && Platforms.platform != Platform.IPHONE)
		{
			for (var i = 0; i < aspect_specific_array.Length; i++)
			{
				if (aspect_specific_array[i].m_aspect_ratio == AspectRatios.GetAspectRatio())
				{
					value = aspect_specific_array[i].m_value;
				}
			}
		}
		
		return value;
	}
	
	
	
	
	
	
	public static float get_platform_float(PlatformSpecificValueFloat[] platform_specific_array, AspectSpecificValueFloat[] aspect_specific_array, float default_value)
	{
		var value = default_value;
		
		if (platform_specific_array != null)
		{
			for (var i = 0; i < platform_specific_array.Length; i++)
			{
				if (platform_specific_array[i].m_Platform == Platforms.platform)
				{
					value = platform_specific_array[i].m_value;
				}
			}
		}

		if (aspect_specific_array != null && Platforms.platform != Platform.IPHONE4S && Platforms.platform != Platform.IPHONE)
		{
			for (var i = 0; i < aspect_specific_array.Length; i++)
			{
				if (aspect_specific_array[i].m_aspect_ratio == AspectRatios.GetAspectRatio())
				{
					value = aspect_specific_array[i].m_value;
				}
			}
		}
		
		return value;
	}
}
