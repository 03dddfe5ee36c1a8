using UnityEngine;

// The device permissions the game asks for, by Android name ("WRITE_EXTERNAL_STORAGE"). Only
// Android asks the player while the game runs; elsewhere every permission is held. Whether the
// game has asked before is kept on the device.
public static class PermissionManager
{
    private const string requestedPrefix = "PermissionManager_Requested_";

    public static bool HasPermission(string permission)
    {
        return Application.platform != RuntimePlatform.Android || Activity().Call<int>("checkSelfPermission", "android.permission." + permission) == 0;
    }

    public static bool HasRequestedPermission(string permission)
    {
        return PlayerPrefs.GetInt(requestedPrefix + permission, 0) == 1;
    }

    public static void RequestPermission(string permission)
    {
        PlayerPrefs.SetInt(requestedPrefix + permission, 1);
        PlayerPrefs.Save();

        if (!HasPermission(permission))
        {
            Activity().Call("requestPermissions", new[] { "android.permission." + permission }, 0);
        }
    }

    private static AndroidJavaObject Activity()
    {
        return new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    }
}
