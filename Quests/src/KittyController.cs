/*
 * Runs one cat as a state machine keyed on CurrentAction, driven by Update. In None an idle timer
 * counts down, and then the cat picks a walk. WalkTo starts that walk, and Update watches the
 * NavMeshAgent until Arrive turns it into a furniture or treat animation. That animation ends only
 * when PropAnimComplete or TreatAnimComplete is called from outside. Idle is the shared return
 * point: it clears the per-action state, and a pending treat overrides idling. Dragging, dropping,
 * sleeping and the menus are entered through public calls from other code.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// A cat in the house. It idles, walks to random spots and to free furniture, plays on it, sleeps
/// on it, walks to treats and eats them; the Animator's state behaviours report back when an
/// animation is done. It also shows the menus that float above it.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
public class KittyController : MonoBehaviour
{
    public enum Rarity { Common, Rare, UltraRare, LimitedEdition, Special, Hero }

    public enum Gender { Male, Female }

    /// <summary>
    /// Update acts only on None and the three walking states; RunningPropAnim, RunningTreatAnim,
    /// Sleeping and Dragging last until an outside call moves the cat on.
    /// </summary>
    public enum CurrentActions { None, WalkingToRandom, WalkingToProp, RunningPropAnim, Sleeping, WalkingToTreat, RunningTreatAnim, Dragging }

    /// <summary>
    /// Static, so one subscription hears every cat; the furniture passed is the piece being played
    /// on.
    /// </summary>
    public static event Action<KittyController, FurnitureItem> onFurnitureInteractionStarted;
    public static event Action<KittyController, FurnitureItem> onFurnitureInteractionComplete;

    /// <summary>
    /// Added to the agent's stoppingDistance, so with a stoppingDistance of 0.5 the cat arrives
    /// once remainingDistance is 0.6 or less.
    /// </summary>
    private const float ArriveDistance = 0.1f;

    [SerializeField] private CatMenu catMenuPrefab;
    [SerializeField] private HatMenu hatMenuPrefab;
    [SerializeField] private TreatsMenu treatsMenuPrefab;
    /// <summary>
    /// Seconds spent in None before the next action, redrawn in this range at Start and on every
    /// Idle.
    /// </summary>
    [SerializeField] private float minIdleTime = 3f;
    [SerializeField] private float maxIdleTime = 8f;

    private CatMenu catMenu;
    private HatMenu hatMenu;
    private TreatsMenu treatsMenu;
    /// <summary>
    /// A treat waiting for this cat; while it is set, every Idle heads for it, and only HideTreat
    /// clears it.
    /// </summary>
    private KittyTreat treat;
    private float idleTimer;

    public CustomKittyAttributes Attributes { get; set; }
    public NavMeshAgent NavMeshAgent { get; set; }
    public Animator Animator { get; set; }
    public RoomManager Room { get; set; }
    public bool IsHeroCat { get; set; }
    public CurrentActions CurrentAction { get; private set; }
    public FurnitureItem CurrentProp { get; private set; }
    public bool InteractionCausedByPlayerDrop { get; private set; }

    public static string RarityName(Rarity rarity)
    {
        return Translation.Get("Cats/Rarity/{0}/Name", rarity);
    }

    public static string RarityCatText(Rarity rarity)
    {
        return Translation.Get("Cats/Rarity/{0}/CatText", rarity);
    }

    public static Rarity? GetRarity(string name)
    {
        Rarity rarity;
        // TryParse is case-sensitive and also accepts numeric text, so "2" gives UltraRare; any
        // unknown name gives null.
        return Enum.TryParse(name, out rarity) ? rarity : (Rarity?)null;
    }

    private void Awake()
    {
        NavMeshAgent = GetComponent<NavMeshAgent>();
        Animator = GetComponent<Animator>();
    }

    private void Start()
    {
        idleTimer = UnityEngine.Random.Range(minIdleTime, maxIdleTime);
        if (Attributes != null && Attributes.HasHat)
        {
            ShowHat(Attributes.hatId, false);
        }
    }

    private void Update()
    {
        // Until Room and Attributes are assigned, the cat does nothing and its idle timer does not
        // run down.
        if (Room == null || Attributes == null)
        {
            return;
        }

        switch (CurrentAction)
        {
            case CurrentActions.None:
                idleTimer -= Time.deltaTime;
                if (idleTimer <= 0f)
                {
                    ChooseNextAction();
                }
                break;

            case CurrentActions.WalkingToRandom:
            case CurrentActions.WalkingToProp:
            case CurrentActions.WalkingToTreat:
                // Checking pathPending stops a freshly set path from counting as arrived while
                // remainingDistance has not been computed yet.
                if (!NavMeshAgent.pathPending && NavMeshAgent.remainingDistance <= NavMeshAgent.stoppingDistance + ArriveDistance)
                {
                    Arrive();
                }
                break;
        }
    }

    #region Actions
    // Half the time a free piece of furniture, otherwise a random spot in the room.
    private void ChooseNextAction()
    {
        // If the coin flip picks furniture but none is free, the cat falls back to a random spot,
        // so a walk always starts.
        FurnitureItem prop = UnityEngine.Random.value < 0.5f ? Room.GetRandomUnusedProp() : null;
        if (prop != null)
        {
            MoveToSetProp(prop);
        }
        else
        {
            WalkTo(Room.GetRandomLocation(), CurrentActions.WalkingToRandom);
        }
    }

    private void WalkTo(Vector3 target, CurrentActions action)
    {
        CurrentAction = action;
        Animator.SetBool("Walking", true);
        NavMeshAgent.SetDestination(target);
    }

    private void Arrive()
    {
        // Walking is cleared before the switch, so every kind of walk stops its walk animation.
        Animator.SetBool("Walking", false);
        switch (CurrentAction)
        {
            case CurrentActions.WalkingToProp:
                CurrentAction = CurrentActions.RunningPropAnim;
                // Copying the prop's rotation lines the cat up with the prop's own interaction
                // animation, which the prop names through its trigger.
                transform.rotation = CurrentProp.transform.rotation;
                Animator.SetTrigger(CurrentProp.InteractionTrigger);
                onFurnitureInteractionStarted?.Invoke(this, CurrentProp);
                break;

            case CurrentActions.WalkingToTreat:
                CurrentAction = CurrentActions.RunningTreatAnim;
                transform.LookAt(treat.transform.position);
                Animator.SetTrigger("Treat");
                break;

            default:
                // Random walks, and any other state, simply end in Idle.
                Idle();
                break;
        }
    }

    // A treat waiting for the cat is the next thing it does.
    private void Idle()
    {
        // CurrentProp and the drop flag are cleared here, so every action that ends through Idle
        // forgets its furniture.
        CurrentAction = CurrentActions.None;
        CurrentProp = null;
        InteractionCausedByPlayerDrop = false;
        idleTimer = UnityEngine.Random.Range(minIdleTime, maxIdleTime);
        if (treat != null)
        {
            // The treat walk starts at once, so the freshly drawn idle timer is not used in this
            // case.
            WalkTo(treat.transform.position, CurrentActions.WalkingToTreat);
        }
    }

    /// <summary>
    /// Walks to the given furniture and plays on it. A walk the player caused by dropping the cat
    /// on it is not cancelled by newly placed furniture.
    /// </summary>
    public void MoveToSetProp(FurnitureItem prop, bool causedByPlayerDrop = false)
    {
        CurrentProp = prop;
        InteractionCausedByPlayerDrop = causedByPlayerDrop;
        WalkTo(prop.transform.position, CurrentActions.WalkingToProp);
    }

    public bool CanKittyPropWalkBeCancelled()
    {
        return !InteractionCausedByPlayerDrop;
    }

    // The furniture's last use is kept on the cat for the activity list.
    public void PropAnimComplete()
    {
        // Ignores the call unless the prop animation is running, for example after the cat was
        // picked up mid-animation.
        if (CurrentAction != CurrentActions.RunningPropAnim)
        {
            return;
        }

        // Kept in a local because Idle clears CurrentProp before the completion event is raised.
        FurnitureItem prop = CurrentProp;
        Attributes.lastUsedItemId = prop.Data.ItemId;
        Attributes.lastUsedDate = DateTime.Now;
        PlayerKitties.Instance.SaveCats(false);
        if (Attributes.HasTreat)
        {
            TreatsManager.Instance.FurnitureInteractionWithTreatComplete();
        }

        Idle();
        // Raised after Idle, so handlers already see the cat in None, or walking to a pending
        // treat.
        onFurnitureInteractionComplete?.Invoke(this, prop);
    }

    // Picks the next idle variation.
    public void IdleAnimComplete()
    {
        // The integer Range excludes its upper bound, so this picks 0, 1 or 2.
        Animator.SetInteger("IdleRandom", UnityEngine.Random.Range(0, 3));
    }

    // Rooms put some cats to sleep on furniture as they load; they sleep until woken.
    public void SleepOnProp(FurnitureItem prop)
    {
        CurrentProp = prop;
        CurrentAction = CurrentActions.Sleeping;
        // Warp places the agent on the prop without walking; Sleeping is not handled by Update, so
        // the cat stays until ForceNonSleepingIdle, StartDrag or another call moves it.
        NavMeshAgent.Warp(prop.transform.position);
        transform.rotation = prop.transform.rotation;
        Animator.SetTrigger(prop.SleepingTrigger);
    }

    public void ForceNonSleepingIdle()
    {
        Animator.SetBool("Walking", false);
        Animator.SetTrigger("Idle");
        Idle();
    }

    public void StartDrag()
    {
        CurrentAction = CurrentActions.Dragging;
        CurrentProp = null;
        // With the agent off, the cat can be moved by hand; Drop switches it back on before any
        // new walk is set.
        NavMeshAgent.enabled = false;
        Animator.SetTrigger("PickedUp");
    }

    // Dropped on furniture the cat goes to play on it; anywhere else it idles where it lands.
    public void Drop(FurnitureItem prop)
    {
        NavMeshAgent.enabled = true;
        Animator.SetTrigger("Dropped");
        // Idle runs first, so a pending treat wins over the furniture the cat was dropped on.
        Idle();
        if (prop != null && treat == null)
        {
            MoveToSetProp(prop, true);
        }
    }
    #endregion

    #region Treats
    /// <summary>
    /// The cat goes for the treat now when interrupt is set or it has nothing else to do;
    /// otherwise when its current action ends.
    /// </summary>
    public void MoveToTreat(KittyTreat kittyTreat, bool interrupt)
    {
        treat = kittyTreat;
        // Otherwise the treat is only stored; for a cat playing on furniture, PropAnimComplete
        // calls Idle, which then starts the walk to the treat.
        if (interrupt || CurrentAction == CurrentActions.None || CurrentAction == CurrentActions.WalkingToRandom)
        {
            Idle();
        }
    }

    public KittyTreat GetTreat()
    {
        return treat;
    }

    public void HideTreat()
    {
        if (treat != null)
        {
            // Destroys the treat object itself, not just this cat's reference to it.
            Destroy(treat.gameObject);
            treat = null;
        }
    }

    public void TreatAnimComplete()
    {
        // Only a cat that reached the treat eats it; a late call in any other state leaves the
        // treat in place.
        if (CurrentAction == CurrentActions.RunningTreatAnim)
        {
            HideTreat();
            Idle();
        }
    }
    #endregion

    #region Hats
    public void AddHatToKitty(string hatId, bool showPayoff)
    {
        // The hat is saved with the cat before it is shown.
        Attributes.SetHat(hatId);
        PlayerKitties.Instance.SaveCats(false);
        ShowHat(hatId, showPayoff);
    }

    public void RemoveHatFromKitty(bool save)
    {
        // Setting an empty id is what removes the hat from the attributes.
        Attributes.SetHat(string.Empty);
        KittyHats hats = GetComponentInChildren<KittyHats>();
        if (hats != null)
        {
            hats.HideHats();
        }
        // Callers can skip the save here and save later themselves.
        if (save)
        {
            PlayerKitties.Instance.SaveCats(false);
        }
    }

    private void ShowHat(string hatId, bool showPayoff)
    {
        KittyHats hats = GetComponentInChildren<KittyHats>();
        if (hats != null)
        {
            hats.ShowHat(hatId, showPayoff);
        }
    }
    #endregion

    #region Menus
    public void ShowCatMenu()
    {
        // At most one cat menu is created; later calls leave the existing one alone.
        if (catMenu == null)
        {
            catMenu = Instantiate(catMenuPrefab, transform);
        }
    }

    public void UpdateCatMenu(CustomKittyAttributes attributes, string oldName)
    {
        // The menu is refreshed only when it exists and the name actually differs from oldName.
        if (catMenu != null && attributes.GeneratedOrUserDefinedName != oldName)
        {
            catMenu.UpdateCatMenuName(attributes);
        }
    }

    public void ShowHatMenu(HatMenu.SelectedDelegate selectedDelegate)
    {
        // Any existing hat menu is destroyed first, so only one is open and only the latest
        // delegate receives the selection.
        HideHatMenu();
        hatMenu = Instantiate(hatMenuPrefab, transform);
        hatMenu.SetSelectedDelegate(selectedDelegate);
    }

    public void HideHatMenu()
    {
        if (hatMenu != null)
        {
            Destroy(hatMenu.gameObject);
            hatMenu = null;
        }
    }

    public void ShowTreatsMenu(TreatsMenu.SelectedDelegate selectedDelegate)
    {
        // Same one-menu rule as for the hat menu.
        HideTreatsMenu();
        treatsMenu = Instantiate(treatsMenuPrefab, transform);
        treatsMenu.SetSelectedDelegate(selectedDelegate);
    }

    public void HideTreatsMenu()
    {
        if (treatsMenu != null)
        {
            Destroy(treatsMenu.gameObject);
            treatsMenu = null;
        }
    }
    #endregion

    public void ShowCat()
    {
        SetRenderersEnabled(true);
    }

    public void HideCat()
    {
        SetRenderersEnabled(false);
    }

    private void SetRenderersEnabled(bool visible)
    {
        // Includes renderers on this object and its active children; only drawing changes, so
        // movement and Update carry on while the cat is hidden.
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            renderer.enabled = visible;
        }
    }
}
