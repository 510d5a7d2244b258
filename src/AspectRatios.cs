using UnityEngine;

/// <summary>
/// Names the screen's shape. The game is played upright, so the shorter side counts as the width
/// whichever way the screen reports itself.
/// </summary>
public class AspectRatios
{
	// How far a screen's width over height may be from a ratio and still count as it.
	private const float RATIO_TOLERANCE = 0.01f;

	public static MPTKAspectRatio GetAspectRatio()
	{
		int width = (Screen.width < Screen.height) ? Screen.width : Screen.height;
		int height = (Screen.width < Screen.height) ? Screen.height : Screen.width;

		// Screens named by their size in pixels are matched first, so a_600_x_1004 is not taken
		// for 3 x 5.
		if (width == 240 && height == 320) return MPTKAspectRatio.a_240_x_320;
		if (width == 600 && height == 1024) return MPTKAspectRatio.a_600_x_1024;
		if (width == 600 && height == 1004) return MPTKAspectRatio.a_600_x_1004;
		if (width == 720 && height == 1184) return MPTKAspectRatio.a_720_x_1184;
		if (width == 800 && height == 1232) return MPTKAspectRatio.a_800_x_1232;

		float ratio = (float)width / height;

		if (is_ratio(ratio, 3, 4)) return MPTKAspectRatio.a_3_x_4;
		if (is_ratio(ratio, 4, 5)) return MPTKAspectRatio.a_4_x_5;
		if (is_ratio(ratio, 9, 16)) return MPTKAspectRatio.a_9_x_16;
		if (is_ratio(ratio, 10, 16)) return MPTKAspectRatio.a_10_x_16;
		if (is_ratio(ratio, 2, 3)) return MPTKAspectRatio.a_2_x_3;
		if (is_ratio(ratio, 3, 5)) return MPTKAspectRatio.a_3_x_5;

		return MPTKAspectRatio.AspectOthers;
	}

	private static bool is_ratio(float ratio, int width, int height)
	{
		float difference = ratio - (float)width / height;
		return difference < RATIO_TOLERANCE && difference > -RATIO_TOLERANCE;
	}
}
