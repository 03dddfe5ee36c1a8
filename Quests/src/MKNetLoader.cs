using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using TorvaRa.Networking.UserData;
using TorvaRa.Networking.UserIdentification;

// The splash's network step: hands the save-conflict resolver to MKUserData, then finds (or,
// once allowed, creates) the player's MKNet user. The callback runs when that is done, whether
// or not a user was found.
public class MKNetLoader : MonoBehaviour
{
    public void ProcessMKNetLoading(Action onComplete)
    {
        MKUserData.conflictResolver = ResolveConflict;

        if (MKUserID.CurrentUser != null)
        {
            onComplete();
            return;
        }

        MKUserID.InitMode mode = MKNetInitializeState.CanCreateNewUser ? MKUserID.InitMode.RecoverOrCreateNew : MKUserID.InitMode.RecoverOnly;
        MKUserID.Initialize(mode, (bool success) =>
        {
            Debug.Log(string.Format("[MKNetLoader] Initialize callback success? {0}", success));
            onComplete();
        });
    }

    // The player chooses on the ConflictResolverPanel of the scene's PanelManager. A conflict
    // found while the splash (which has no panels) is up waits for the next scene.
    static void ResolveConflict(MKUserDataCollection localData, MKUserDataCollection remoteData, MKUserData.ConflictResolutionCallback callback)
    {
        ConflictResolverPanel panel = PanelManager.Instance != null ? PanelManager.Instance.GetPanel<ConflictResolverPanel>() : null;
        if (panel != null)
        {
            panel.HandleConflict(localData, remoteData, callback);
            return;
        }

        UnityAction<Scene, LoadSceneMode> onSceneLoaded = null;
        onSceneLoaded = (scene, mode) =>
        {
            SceneManager.sceneLoaded -= onSceneLoaded;
            ResolveConflict(localData, remoteData, callback);
        };
        SceneManager.sceneLoaded += onSceneLoaded;
    }
}
