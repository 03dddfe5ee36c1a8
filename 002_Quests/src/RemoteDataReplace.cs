using UnityEngine.SceneManagement;
using TorvaRa;
using TorvaRa.Networking.UserData;

// Replacing the player's saved data while the game runs: the objects of the game hold the old
// values, so both ways start the game again from the splash scene.
public static class RemoteDataReplace
{
    // Debug menu "Reset Data": every saved value is wiped.
    public static void ResetAndClearData()
    {
        MKPlayerPrefs.ClearPrefs();
        SceneManager.LoadScene(0);
    }

    // The player kept the server's copy: MKUserData replaces the local data with it.
    public static void ResolveWithRemoteData(MKUserData.ConflictResolutionCallback callback)
    {
        callback(ConflictResolutionType.Remote);
        SceneManager.LoadScene(0);
    }
}
