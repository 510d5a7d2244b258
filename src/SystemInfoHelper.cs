/*
 * Reads device facts for Android builds: the OS version parsed from SystemInfo.operatingSystem and
 * compared part by part, and the Android ID obtained through Unity's Java bridge. Each version
 * helper re-reads and re-parses the OS string on every call.
 */
using UnityEngine;

using System;

public class SystemInfoHelper : MonoBehaviour
{
    #region OS_VERSION
    /// <summary>
    /// Strips the Android OS prefix and keeps the text up to the first space, e.g. Android OS 4.4.2
    /// / API-19 becomes 4.4.2. The loop then copies that text backwards, and the reverse restores
    /// the original order.
    /// </summary>
    public static string GetOSVersionNumber()
    {
        String operatingSystem = SystemInfo.operatingSystem;

        operatingSystem = operatingSystem.Replace("Android OS ", string.Empty);

        // now cut off the os name or what ever else is after the version number
        int spaceIndex = operatingSystem.IndexOf(" ");
        if (spaceIndex >= 0)
            operatingSystem = operatingSystem.Substring(0, spaceIndex);

        string versionNumber = string.Empty;

        char[] array = new char[operatingSystem.Length];

        for (int i = operatingSystem.Length - 1; i >= 0; --i)
        {
            if (operatingSystem[i] == ' ')
                break;
            versionNumber += operatingSystem[i];
        }

        // reverse the versionNumber
        array = versionNumber.ToCharArray();
        Array.Reverse(array);

        return new string(array);
    }

    /// <summary>
    /// Returns -1 for a negative index or one past the last part, and 0 for a part that is not a
    /// number.
    /// </summary>
    public static int GetOSVersionSubset(int set)
    {
        string osVer = GetOSVersionNumber();
        string[] ver = osVer.Split(new char[] { '.' });
        if (set >= ver.Length || set < 0)
            return -1;

        int deviceSet = 0;
        Int32.TryParse(ver[set], out deviceSet);

        return deviceSet;
    }

    public static int GetNumberOfOSVersionSets()
    {
        string osVer = GetOSVersionNumber();
        string[] ver = osVer.Split(new char[] { '.' });
        return ver.Length;
    }

    /// <summary>
    /// Compares from the most significant part and decides at the first difference, e.g. device
    /// 4.4.2 against 4.3 is true at the second part. A missing device part reads as -1, so device 5
    /// against 5.0 is false. Equal parts all the way through give true.
    /// </summary>
    public static bool OSVersionIsGreaterOrEqualToThisVersion(string ver)
    {
        string[] checkVer = ver.Split(new char[] { '.' });
        int[] deviceVer = new int[checkVer.Length];
        for (int i = 0; i < checkVer.Length; i++)
        {
            deviceVer[i] = GetOSVersionSubset(i);
        }

        // go value by value
        for (int i = 0; i < checkVer.Length; i++)
        {
            int version = 0;
            Int32.TryParse(checkVer[i], out version);
            if (deviceVer[i] < version)
                return false;
            else if (deviceVer[i] > version)
                return true;
        }
        return true;
    }
    #endregion
    
    /// <summary>
    /// Any exception from the Java calls is logged, and an empty string is returned instead.
    /// </summary>
    public static string get_android_id()
    {
        // Get a reference to the Unity class that talks to the Android SDK.
        try
        {
            AndroidJavaClass jcPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaClass jcSecure = new AndroidJavaClass("android.provider.Settings$Secure");
            AndroidJavaObject joActivity = jcPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject joResolver = joActivity.Call<AndroidJavaObject>("getContentResolver");
            string ANDROID_ID = jcSecure.GetStatic<string>("ANDROID_ID");
            string deviceId = jcSecure.CallStatic<string>("getString", joResolver, ANDROID_ID);
            return deviceId;
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        return string.Empty;
    }
}
