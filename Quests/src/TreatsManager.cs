/*
 * Routes giving a treat according to the camera mode. In house view the player picks a room, then
 * a cat; in room view, a cat; in kitty view the treat spawns at once. GiveTreat sets the
 * givingTreat lock and picks treatIdx. SpawnTreat releases the lock, and AddTreatToRoom uses
 * treatIdx to choose the prefab. The cancel paths also clear the lock. ConfigureForFTU switches to
 * single-cat tutorial mode until ReturnToNormal is called. A completed spawn places the prefab,
 * sends the cat to it, triggers quest and story progress and, after the tutorials, spends one
 * treat.
 */
using UnityEngine;
using System;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

public class TreatsManager : MonoBehaviour
{
	[Header("Items")]
	[SerializeField] private List<TreatItem> treats;  //-- Cat Treats available in the game

	[Header("Prefabs")]
	[SerializeField] private TreatObject[] treatObjects;

	[Header("Particles")]
	[SerializeField] private ParticleSystem auraParticles;
	[SerializeField] private ParticleSystem heartParticles;

	/// <summary>
	/// Pref-backed flag, false by default, that records whether the first-play dialogue has
	/// appeared; it persists across sessions.
	/// </summary>
	private Observable<bool> firstPlayDialogueShown;

    /// <summary>
    /// Must contain a child named "Treat_Entry"; its local z sets how far behind a cat the treat
    /// spawns during a prop animation.
    /// </summary>
    [SerializeField] private GameObject treatsTransitionPoints;
    private bool tutorialMode = false;
    
    /// <summary>
    /// Chosen in GiveTreat or GiveTreatsAll and read by AddTreatToRoom to index the prefab list. A
    /// whole GiveTreatsAll batch shares one value.
    /// </summary>
    private int treatIdx;

    /// <summary>
    /// One-shot flag from ConfigureForFTU, cleared by the next AddTreatToRoom.
    /// </summary>
    private bool forceRotation = false;
    private string targetTreatCat;

    /// <summary>
    /// Set when GiveTreat starts a flow. While set, further GiveTreat calls return at once. It is
    /// cleared by SpawnTreat or by a cancel.
    /// </summary>
    private bool givingTreat = false;
    private bool givingAllTreats  = false;


	public static TreatsManager Instance { get; private set; }

	public List<TreatItem> Treats { get { return treats; } }
	public TreatObject[]   TreatObjects { get { return treatObjects; } }
	public ParticleSystem AuraParticles { get { return auraParticles; } }
	public ParticleSystem HeartParticles { get { return heartParticles; } }


    public bool TutorialMode    { get{ return tutorialMode; }       set { tutorialMode=value; } }
    public bool GivingAllTreats { get{ return givingAllTreats; }    set { givingAllTreats=value; } }


	void Awake()
	{
		// A later instance leaves Instance unchanged and does not create its own pref flag.
		if(Instance != null)
			return;
		Instance = this;

		this.firstPlayDialogueShown = new ObservablePrefBool("Treats_First_Play_Furniture_Shown", false);
	}

	public TreatItem GetRandomItem()
	{
		// The integer Range excludes its upper bound, so with 4 treats the index is 0 to 3; the
		// list must not be empty.
		int index = UnityEngine.Random.Range(0, Treats.Count);

		return Treats[index];
	}

	public TreatItem GetTreatWithName(string name = null)
	{
		if(string.IsNullOrEmpty(name)){
			return null;
		}

		// Returns the first treat whose TreatId equals the name, or null when there is none or the
		// name is null or empty.
		return treats.FirstOrDefault(x => x.TreatId == name);
	}

	public TreatObject? GetTreatObjectWithKey(string key = null)
	{
		if (string.IsNullOrEmpty(key)) {
			return null;
		}
	         
		// Only a null or empty key gives null. An unmatched key gives a default TreatObject from
		// FirstOrDefault, so HasValue is still true.
		return treatObjects.FirstOrDefault(x => x.key == key);
	}

	public void FurnitureInteractionWithTreatComplete() {

		// The flag is set before the dialogue is shown, so later completions never show it again.
		if(!this.firstPlayDialogueShown) {
			this.firstPlayDialogueShown.Value = true;

			Singleton<PanelManager>.Instance.GetPanel<DialoguePanel>().ShowDialogue(
				DialoguePanel.DialogueCharacters.Jude,
				new DialogueComponent {
					expression = DialoguePanel.Expressions.Neutral,
					text = Translation.Get("Treats/Manager/FirstPlayOnFurnitureWithBonus/Dialogue"),
					term = "Treats/Manager/FirstPlayOnFurnitureWithBonus/Dialogue",
					modal = false
				}, null);
		}
	}

    public ParticleSystem GenerateParticleEffect(ParticleSystem particleSystem, Transform parent){

        ParticleSystem particlesInstance = Instantiate ( 
            particleSystem, 
            parent
        );

        // Instantiated as a child of the parent, then moved to the parent's position and rotation.
        // The caller owns the returned instance.
        particlesInstance.transform.position = parent.position;
        particlesInstance.transform.rotation = parent.rotation;


        return particlesInstance;
    }

    private void SelectCat(TreatItem treat){
        
        List<KittyController> availableKitties = KittiesWithoutTreats(HouseController.Instance.CurrentRoom);

        // Furniture editing stays locked while a cat is being picked; SpawnTreat or the panel
        // delegate unlocks it.
        ItemPlacement.Instance.LockFurnitureEditing = true;

        foreach(KittyController kc in availableKitties) {
            // Tapping any listed kitty's menu hides every menu, makes that kitty the selection and
            // spawns the treat.
            kc.ShowTreatsMenu(delegate(KittyController selected) {
                // Hide panel and delegate
                foreach (KittyController k in availableKitties)
                {
                    k.HideTreatsMenu();
                }

                // Assign selected kitty
                PlayerKitties.Instance.SelectedKitty = selected.Attributes;


                SpawnTreat(treat);

                Singleton<PanelManager>.Instance.GetPanel<SelectCatPanel>().Hide();
            });
        }
        

        SelectCatPanel selectCatPanel = Singleton<PanelManager>.Instance.GetPanel<SelectCatPanel>();

        if (selectCatPanel != null){
            
            // Configure SelectCatPanel to show
            selectCatPanel.SetCancelEnabled(!tutorialMode);
            // The panel path builds the list again, so KittiesWithoutTreats runs a second time,
            // including its treat-clearing step.
            selectCatPanel.SetCatSelectionDelegate( delegate (KittyController selected){
                
                // Hide panel and delegate
                foreach (KittyController k in KittiesWithoutTreats(HouseController.Instance.CurrentRoom))
                {
                    k.HideTreatsMenu();
                }

                // Assign selected kitty
                if(selected != null && selected.Room == HouseController.Instance.CurrentRoom) {
                    PlayerKitties.Instance.SelectedKitty = selected.Attributes;

                    SpawnTreat(treat);
                } else {
                    OnCancelled();
                    givingTreat=false;
                }


                ItemPlacement.Instance.LockFurnitureEditing =false;

            });

            selectCatPanel.Show();
        }
    }

    public void OnCancelled() {

		PlayerTreats.Instance.SelectedTreat = null;
        SetHUDButtonsVisible(true);
    }

    public List<KittyController> KittiesWithoutTreats(RoomManager room) {

        List<KittyController> kittys = new List<KittyController>();

        // Single Selection Mode
        if(tutorialMode) {
            
            // In tutorial mode only the single target cat is offered, whatever room is passed.
            CustomKittyAttributes attr;

            // The "LAST_COMMON" value picks the last Common cat in the collection; any other value
            // is matched against catId.
            if(targetTreatCat == "LAST_COMMON") {
                attr = PlayerKitties.Instance.CatCollection.LastOrDefault(x=>x.rarity == KittyController.Rarity.Common);
            } else {
                attr = PlayerKitties.Instance.CatCollection.FirstOrDefault(x=>x.catId==targetTreatCat);
            }


            // The target cat's object must be found in a room, because its KittyController is read
            // without a null check.
            if(attr != null) {
                kittys.Add(
                    HouseController.Instance.FindCatInRooms(attr.catId).GetComponent<KittyController>()
                ); 
            }
        }

        // Multi Selection Mode
        else {
            // Example: A has no treat, B's treat is complete and C's is still running. A and B are
            // returned, and B's treat is cleared as a side effect.
            foreach (KittyController controller in room.RoomKitties.KittiesInRoom)
            {   
                // Add all kitties without a treat
                if (string.IsNullOrEmpty(controller.Attributes.treatId)){
                    kittys.Add(controller);
                }
                
                // Kitty treat is still in 3D space from prop mode, but treat bonus is complete.
                else if (controller.Attributes.IsTreatComplete() && !string.IsNullOrEmpty(controller.Attributes.treatId)){
                    
                    // Clear the treat
                    controller.Attributes.ClearTreat();

                    // Let the user select the Kitty
                    kittys.Add(controller);
                }
            }
            
        }

        return kittys;
    }

    /// <summary>
    /// Runs last in every give flow. It restores the HUD, unlocks furniture editing and releases
    /// the give lock, even when the treat is null. Then it places the treat for Jude in the
    /// tutorial or for the selected cat.
    /// </summary>
    private void SpawnTreat(TreatItem treat, bool forceGive=false){
        
        // Make sure UI is up
        SetHUDButtonsVisible(true);

        // Unlock Item Placement
        ItemPlacement.Instance.LockFurnitureEditing =false;

        // Release givin lock
        givingTreat = false;

        // Abandon treatment if treat object is null
        if(treat == null) {
            return;
        }

        // Fetch the prefab for this treat
        TreatObject? treatObject = TreatsManager.Instance.GetTreatObjectWithKey(treat.TreatId);
        // Needs PlayerKitties' SelectedKitty to be set, because its catId is read to find the cat.
        if (treatObject.HasValue){
            
            // Get Selected Kitty GameObject
            GameObject kittyGO = HouseController.Instance.FindCatInRooms(PlayerKitties.Instance.SelectedKitty.catId);

            // Ready for Jude's Treats! Jude is actually in the room when showing treats.
            if(tutorialMode && HouseController.Instance.FindJudeInTutorialRoom() != null){
                
                GameObject judeGO = HouseController.Instance.FindJudeInTutorialRoom().gameObject;
                if (judeGO != null){

                    // Spawn the treat ready for Jude to eat
                    TreatObject obj = treatObject.Value;
                    AddTreatToRoom(ref judeGO, treat, obj);
                }
            }

            else if (kittyGO != null){

                // If the cat was in the middle of giving the treat, just cancel it
                if(InTreatAnimation(kittyGO.GetComponent<KittyController>())) {
                    // A cat already walking to or eating a treat is sent out of kitty view and the
                    // give is retried after a delay. Forced gives from GiveTreatsAll skip that
                    // cat.
                    if(!forceGive) {
                        PlayerTreats.Instance.SelectedTreat = null;

                        // Leave the kitty cam
                        if(MasterCamera.Instance.CurrentCamType == CameraNode.CameraNodeTypes.Kitty) {
                            MasterCamera.Instance.ReturnToRoom();
                        }

                        // Coroutines need an active component, so an inactive manager drops the
                        // retry.
                        if(this.isActiveAndEnabled) {
                            StartCoroutine(GiveTreatIE(treat));
                        }
                    }
                } else {
                    
                    // Spawn the treat ready for the selected cat to eat
                    TreatObject obj = treatObject.Value;
                    AddTreatToRoom(ref kittyGO, treat, obj);

                    // Update the Kitty Attributes

                        var kittyAttributes = PlayerKitties.Instance.CatCollection.FirstOrDefault(x=>x.catId==PlayerKitties.Instance.SelectedKitty.catId);
                        if (kittyAttributes != null){

                        // Stores the treat and the shared treatIdx on the stored cat attributes,
                        // then saves them.
                        kittyAttributes.SetTreat(
                                    treat,
                                    treatIdx
                                );

                        // Save Cats ticks the cat-data, which ticks treat time instantly as well
                        PlayerKitties.Instance.SaveCats();
                        }

                }
            }
        }
    }

    /// <summary>
    /// The 0.4-second wait gives the camera time to return to the room. The lock is already free,
    /// so GiveTreat can take it again.
    /// </summary>
    private IEnumerator GiveTreatIE(TreatItem treat) {
        // Wait a moment before trying again.
        yield return new WaitForSeconds(0.4f);

        GiveTreat(treat);
    }

	public void GiveTreat(TreatItem treat){

        // Only one give flow may run at a time.
        if(givingTreat){
            return;
        }

        // Lock givin treat
        givingTreat = true;

		PlayerTreats.Instance.SelectedTreat = treat;

        TreatObject? treatObject = TreatsManager.Instance.GetTreatObjectWithKey(treat.TreatId);
        // The integer Range excludes its upper bound, so with 3 prefabs the index is 0 or 1; with
        // 1 prefab Range(0,0) returns 0.
        treatIdx = UnityEngine.Random.Range(0,treatObject.Value.items.Length-1);


        // Transient Behavior
        SetHUDButtonsVisible(false);

        // The camera mode decides how much choosing is left: room then cat, cat only, or none.
        switch (MasterCamera.Instance.CurrentCamType){
           
            // Room Selection/House View
            case CameraNode.CameraNodeTypes.Pan:
                SelectRoom( treat );
                break;

            // Kitty Selection for current room
            case CameraNode.CameraNodeTypes.Room:
                SelectCat( treat );
                break;

            // Kitty is already selected, just give the treat
            case CameraNode.CameraNodeTypes.Kitty:
                SpawnTreat( treat );
                break;

            default:
                break;
            }
	}

    /// <summary>
    /// Gives one treat to every kitty in the current room that has no treat. Each spawn is forced,
    /// so kitties already busy with a treat are skipped. Each spawn also spends one treat after the
    /// tutorials.
    /// </summary>
    public void GiveTreatsAll(Treat t,TreatItem treat){

        RoomManager room = HouseController.Instance.CurrentRoom;

        if(treat == null){
            return;
        }


        List<KittyController> kittys = new List<KittyController>();

        kittys = room.RoomKitties.KittiesInRoom;

         
        PlayerTreats.Instance.SelectedTreat = treat;

        TreatObject? treatObject = TreatsManager.Instance.GetTreatObjectWithKey(treat.TreatId);
        treatIdx = UnityEngine.Random.Range(0,treatObject.Value.items.Length-1);


        // When the held amount is at or below the value checkForBuffs returns, the treats shop
        // opens and nothing is given.
        if (t.amount <= room.RoomInfoPanel.checkForBuffs()){
            Singleton<PanelManager>.Instance.GetPanel<ShopTreatsPanel>().Show();
        }else{
            foreach(KittyController k in kittys){
                // Each kitty is made the selection in turn, because SpawnTreat reads the selected
                // kitty.
                if(t != null && !k.Attributes.HasTreat){
                    PlayerKitties.Instance.SelectedKitty = k.Attributes;

                    SpawnTreat(treat,true);
                }
            }
        }               
        

        

    }

    private void SelectRoom(TreatItem treat){

        RoomSelectorPanel selectorPanel = Singleton<PanelManager>.Instance.GetPanel<RoomSelectorPanel>();
        if (selectorPanel != null){
            selectorPanel.ConfigureForTreats();
            // Confirming a room enters its room camera and moves on to cat selection. Cancelling
            // deselects the treat, restores the HUD and frees the lock.
            selectorPanel.SetConfirmDelegate(delegate (RoomManager room ) { 

				// The coroutine runs on MasterCamera, so it does not depend on this component
				// being active.
				MasterCamera.Instance.StartCoroutine(SetCamNode(room, treat));

            }, delegate () { 
                
                OnCancelled();

                // Release givi lock
                givingTreat = false;
            });
        }
    }
        /// <summary>
        /// Waits until the end of the frame, then enters the room camera. The cat list is built
        /// only after EnterRoomCam has been called for the chosen room.
        /// </summary>
        private IEnumerator SetCamNode(RoomManager room, TreatItem treat) {
            yield return new WaitForEndOfFrame();

            MasterCamera.Instance.EnterRoomCam(room);

            // Proceed to select a cat
            SelectCat(treat);
        }

    private void AddTreatToRoom(ref GameObject kittyGO,TreatItem treat, TreatObject obj){

        KittyController controller = kittyGO.GetComponent<KittyController>();
        // The inverse of identity is identity, so the cat's rotation is reset; the flag is then
        // cleared for the next spawn.
        if(forceRotation) {
            controller.transform.rotation = Quaternion.Inverse(Quaternion.identity);
        }
        forceRotation = false;
        
        // Spawn Pos and Rotation
        Vector3 spawnPos = controller.transform.position;
        // Spawn the treat in front of the cat, unless it was running a prop animation. In that case, spawn it in the down stage
        bool walking = (controller.CurrentAction != KittyController.CurrentActions.RunningPropAnim);

        // A cat that is not in a prop animation gets the treat one unit ahead. Otherwise the treat
        // is moved back by Treat_Entry's local z, so a z of 0.5 puts it half a unit behind.
        if (walking) {
            spawnPos += controller.transform.forward;
        }else {
            spawnPos -= controller.transform.forward * treatsTransitionPoints.transform.Find("Treat_Entry").localPosition.z;
        }

        // Load and Spawn Prefab
        GameObject treatAsset    = Resources.Load<GameObject>("Prefabs/Treats/" + obj.items[treatIdx]);
        // Only the cat's yaw is kept, so the treat stands upright and faces the same way as the
        // cat.
        Vector3 forwardDir       = controller.transform.eulerAngles; 
        forwardDir.z = forwardDir.x = 0;

        GameObject treatInstance = Instantiate(
            treatAsset, 
            spawnPos, 
            Quaternion.Euler(forwardDir)
            );

        // Raycast down to establish spawn height
        spawnPos = treatInstance.transform.position;
        // The room's ground height replaces the spawn height, so the treat rests on the floor
        // whatever the cat's height.
        spawnPos.y = HouseController.Instance.CurrentRoom.GroundHeight();
        treatInstance.transform.position = spawnPos;

        KittyTreat kt = treatInstance.GetComponent<KittyTreat>();
        kt.TreatID = treat.TreatId;

        //Tell Ftu we are giving a cat a treat
        FtuTriggerQuestFactory.FtuTriggerQuest.TriggerFTUQuestProgress(FtuTriggerQuestFactory.FTUQuestTrigger.GiveCatTreat);

        // Giving to the cat whose catId equals BootsIdentifier also triggers its own tutorial
        // quest step.
        if(controller.Attributes.catId == PlayerKitties.Instance.BootsIdentifier) {
            FtuTriggerQuestFactory.FtuTriggerQuest.TriggerFTUQuestProgress(FtuTriggerQuestFactory.FTUQuestTrigger.GiveBootsTreat);
        }

        // Give A Treat to cat
        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(
            StoryMomentManager.MomentTriggers.GiveTreat
        );


        // Always use this version of MoveToTreat so it actually counts down while you are inside the house
        controller.MoveToTreat(kt, true);

        // Reduce treat quantity
        if(StoryMomentManager.Instance.AllTutorialGroupsCompleted()) {

            // Treats given during the tutorials are not consumed; afterwards the stored count
            // drops by one and is saved.
            Treat trt = PlayerTreats.Instance.GetTreat(treat.TreatId);
            if(trt!=null){
                trt.amount--;
                PlayerTreats.Instance.SaveTreats();
            }
        }
    }

    public bool InTreatAnimation(KittyController kitty) {
        // True while the cat is either walking to a treat or eating one; SpawnTreat uses it to
        // decide on a retry.
        return kitty.CurrentAction == KittyController.CurrentActions.WalkingToTreat ||
            kitty.CurrentAction == KittyController.CurrentActions.RunningTreatAnim;
    }

    /// <summary>
    /// Does nothing in tutorial mode. Otherwise it toggles the currency buttons, the HUD buttons
    /// and the quest UI together.
    /// </summary>
    private void SetHUDButtonsVisible(bool visible) {
        
        // Transient Behaviour
        if(!tutorialMode){

            // Hide any other interface elements.
            HUDPanel hudPanel = Singleton<PanelManager>.Instance.GetPanel<HUDPanel>();
            hudPanel.SetCurrencyButtonsEnabled(visible);

            if(visible) {
                hudPanel.ShowButtons(true);
            } else {
                hudPanel.HideButtons(true);
            }

            Singleton<PanelManager>.Instance.GetPanel<QuestPopupPanel>().SetQuestUIVisible(visible, visible);
        }
    }


    // FTU Trigger
    public void ConfigureForFTU(string targetTreatCat, bool forceRotation=false) {
        // Tutorial mode stays on until ReturnToNormal is called, and it also stops the HUD from
        // hiding or showing.
        this.targetTreatCat = targetTreatCat;
        this.forceRotation = forceRotation;
        tutorialMode = true;
    }
    public void ReturnToNormal() {
        // Only the mode flag is reset; targetTreatCat keeps its value but is not read outside
        // tutorial mode.
        tutorialMode = false;
    }
}
