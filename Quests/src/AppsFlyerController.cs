using TorvaRa;
using UnityEngine;

// Install attribution. The push token lets the attribution service tell when the game is
// uninstalled; the latest one is kept on the device for it.
public class AppsFlyerController : Singleton<AppsFlyerController>
{
    private const string uninstallTokenPref = "AppsFlyerController_UninstallToken";

    public void RegisterUninstallToken(string token)
    {
        if (string.IsNullOrEmpty(token))
        {
            return;
        }

        PlayerPrefs.SetString(uninstallTokenPref, token);
        PlayerPrefs.Save();
        MKLog.Log("Uninstall token registered: " + token);
    }
}
