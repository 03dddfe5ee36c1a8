/*
 * Holds five lock flags that other code sets and reads through the static Instance, and switches a
 * serialized event system object on or off. The flags are only stored here; this class acts on
 * none of them.
 */
using UnityEngine;

//temporarily disable in-game actions while in toy scene
public class LockdownManager : MonoBehaviour
{
    [SerializeField] GameObject eventSystem;

    public static LockdownManager Instance { get; private set; }

    private bool lockXP;
    private bool lockCatSleeping;
    private bool lockCatVisits;
    private bool lockPassiveRewards;
    private bool lockYardRewards;

    public bool LockXP {
        get { return lockXP; }
        set { lockXP = value; }
    }
    public bool LockCatSleeping
    {
        get { return lockCatSleeping; }
        set { lockCatSleeping = value; }
    }
    public bool LockCatVisits
    {
        get { return lockCatVisits; }
        set { lockCatVisits = value; }
    }
    public bool LockPassiveRewards
    {
        get { return lockPassiveRewards; }
        set { lockPassiveRewards = value; }
    }
    public bool LockYardRewards
    {
        get { return lockYardRewards; }
        set { lockYardRewards = value; }
    }

    void Awake()
    {
        // Each Awake overwrites Instance, so the last one to wake is the one reached.
        Instance = this;
    }

    public void LockEventSystem(bool lockEventSystem)
    {
        // Passing true deactivates the event system object, which blocks its input handling.
        eventSystem.SetActive(!lockEventSystem);
    }
}
