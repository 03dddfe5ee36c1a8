/*
 * Sets up the networked user identity before the house moves on to PassiveRewardsState. Enter arms
 * a one-shot flag. Execute waits until the story moment manager exists, then either moves on at
 * once because a user is already loaded, or starts initialization and waits for the server-load
 * event. The init mode depends on CanCreateNewUser: it recovers only, or also creates a new user.
 * A separate static path, InitOnDemand, can force user creation later and reports the result
 * through onInitialUserCreation.
 */
using UnityEngine;
using TorvaRa.Networking;
using TorvaRa.Networking.UserData;
using TorvaRa.Networking.UserIdentification;
using UnityEngine.SceneManagement;
public class MKNetInitializeState : State
{
    /// <summary>
    /// Raised after the on-demand path's server load completes, whether or not it succeeded.
    /// </summary>
    public static System.Action onInitialUserCreation;
    /// <summary>
    /// Set by Enter and cleared once initialization starts, so each Enter starts it at most once.
    /// </summary>
    bool runInit;
    bool momentManagerReady;

    /// <summary>
    /// True once all tutorial groups are complete, or when the saved preference flag equals 1.
    /// </summary>
    public static bool CanCreateNewUser
    {
        get
        {
            if (StoryMomentManager.Instance != null && StoryMomentManager.Instance.AllTutorialGroupsCompleted())
            {
                return true;
            }

            return PlayerPrefs.GetInt("CanCreateNewMKNetUser", 0) == 1;
        }
        set
        {
            // Any assignment stores 1 and saves at once, whatever value is given.
            PlayerPrefs.SetInt("CanCreateNewMKNetUser", 1);
            PlayerPrefs.Save();
        }
    }
    public override void Execute()
    {
        base.Execute();

        if (runInit)
        {
            // The flag stays set across Execute calls until the manager instance exists.
            if (StoryMomentManager.Instance != null)
            {
                runInit = false;
                if (MKUserID.CurrentUser != null)
                {
                    Debug.Log("[MKNetInitializeState] User already exists, moving to PassiveRewardState.");
                    house.StateMachine.ChangeState(new PassiveRewardsState());
                }
                else
                {
                    // The handler is subscribed before Initialize runs, so a completion raised
                    // during the call is not missed.
                    MKUserData.onServerLoadComplete += OnServerLoadComplete;
                    Debug.Log(string.Format("[MKNetInitializeState] Initializing MKNet, can create new user? {0}", CanCreateNewUser));
                    MKUserID.Initialize(CanCreateNewUser ? MKUserID.InitMode.RecoverOrCreateNew : MKUserID.InitMode.RecoverOnly, (bool success) => {
                        Debug.Log(string.Format("[MKNetInitializeState] Initialize callback success? {0}", success));
                        // A failed initialize is routed to the same handler, so the state can
                        // still advance.
                        if (!success)
                        {
                            OnServerLoadComplete(false);
                        }
                    });
                }
            }
        }
    }
    public override void Enter()
    {
        runInit = true;
    }

    void OnServerLoadComplete(bool success)
    {
        Debug.Log(string.Format("[MKNetInitializeState] OnServerLoadComplete success? {0}", success));
        MKUserData.onServerLoadComplete -= OnServerLoadComplete;

        // The state changes only in the Home scene; elsewhere the state machine is left where it
        // is.
        if (SceneManager.GetActiveScene().name == "Home")
        {
            house.StateMachine.ChangeState(new PassiveRewardsState());
        }
    }

    public static void InitOnDemand()
    {
        Debug.Log("[MKNetInitializeState] InitOnDemand called.");
        // Does nothing when a user is already loaded, and in that case onInitialUserCreation is
        // not raised.
        if (MKUserID.CurrentUser == null)
        {
            Debug.Log("[MKNetInitializeState] User is null, initializing MKNet with RecoverOrCreateNew");
            MKUserData.onServerLoadComplete += OnUserCreateLoadComplete;
            // Saves permission to create users, which later runs of the normal path will also see.
            CanCreateNewUser = true;
            MKUserID.Initialize(MKUserID.InitMode.RecoverOrCreateNew, null);
        }
    }

    static void OnUserCreateLoadComplete(bool success)
    {
        Debug.Log(string.Format("[MKNetInitializeState] OnUserCreateLoadComplete success? {0}", success));
        MKUserData.onServerLoadComplete -= OnUserCreateLoadComplete;
        if (onInitialUserCreation != null)
        {
            onInitialUserCreation();
        }
    }
}
