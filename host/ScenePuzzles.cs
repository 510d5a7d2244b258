// The Main scene's puzzle boards, their pieces, prerequisites, unlock conditions, callbacks and popups.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	static void puzzles()
	{
	}
}
