// The Main scene's parts for purchases, sales, ads, free coins, notifications and the network.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class MainScene
{
	static void services()
	{
	}
}
