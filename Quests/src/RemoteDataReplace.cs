using UnityEngine;
using UnityEngine.SceneManagement;
using TorvaRa.Networking.UserData;

// Replacing the player's saved data while the game runs: the objects of the game hold the old
// values, so both ways start the game again from the splash scene.
public static class RemoteDataReplace
{
    // Debug menu "Reset Data": the delete-all-data scene wipes every saved value and the kept
    // PlayerManager, then loads the splash scene.
    public static void ResetAndClearData()
    {
        SceneManager.LoadScene("DeleteAllData");
    }

    // The player kept the server's copy: MKUserData replaces the local data with it, and as in the
    // delete-all-data scene the kept PlayerManager goes, so nothing of the old session survives.
    public static void ResolveWithRemoteData(MKUserData.ConflictResolutionCallback callback)
    {
        callback(ConflictResolutionType.Remote);
        PlayerManager playerManager = Object.FindObjectOfType<PlayerManager>();
        if (playerManager != null)
        {
            Object.Destroy(playerManager.gameObject);
        }
        SceneManager.LoadScene(0);
    }
}
