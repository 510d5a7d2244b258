/*
 * Wraps Unity's Debug logging calls so that messages, warnings and errors are written only in
 * development builds and dropped otherwise.
 */
using UnityEngine;

public class DebugManager 
{
	public static void Log(object message)
	{
		if(Debug.isDebugBuild == true){
			Debug.Log(message);
		}
	}

	public static void LogWarning(object message)
	{
		if(Debug.isDebugBuild == true){
			Debug.LogWarning(message);
		}
	}

	public static void LogError(object message)
	{
		if(Debug.isDebugBuild == true){
			Debug.LogError(message);
		}
	}
}
