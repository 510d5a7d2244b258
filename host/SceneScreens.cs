// The Main scene's screens, buttons, popups and menus.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	static void screens()
	{
	}
}
