/*
 * Defines a cat asset holding store flags, cost, template attributes, a lure combo, availability
 * windows and the rig prefab. AddKittyRig marks the player's saved cat with this catId as owned
 * and placed in the target room, loads its rig and hands it to AddKitty. AddKitty wires up the
 * KittyController, registers the cat with the room and drops it near the room centre on the nav
 * mesh. RemoveKitty and RemoveCat reverse this by leaving the room and destroying the object.
 * Sprites and translation terms are keyed by the attributes' catId.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

[CreateAssetMenu(fileName = "New Kitty Item.asset", menuName = "KittyKeeper/KittyItems/Kitty")]
public class KittyItem : ScriptableObject, iAvailabilityItemChecking
{
    [Header("IAP")]

    [SerializeField]
    private bool purchasable;

    [SerializeField]
    private string popupDescription;

    [Header("Special event")]

    [SerializeField]
    private bool specialEventItem;

    [SerializeField]
    private string specialEventId;

    [Header("Kitty adventures")]
    [SerializeField]
    private bool kittyAdventuresItem;

    [Header("Cost")]

    [SerializeField]
    protected ShopItemCost itemCost;

    [Header("Attributes")]

    [SerializeField]
    CustomKittyAttributes attributes;
    public bool Purchasable { get { return purchasable; } }

    public string PopupDescription { get { return popupDescription; } }

    public bool IsSpecialEventItem { get { return specialEventItem; } }

    public string SpecialEventId { get { return specialEventId; } }

    public bool IsKittyAdventuresItem { get { return kittyAdventuresItem; } }

    public ShopItemCost ItemCost { get { return itemCost; } }

    public CustomKittyAttributes Attributes { get { return attributes; } }


    [SerializeField]
    GameObject rig;

    public GameObject Rig { get { return rig; } }

    [SerializeField]
    LureCombo luresCombo;

    public LureCombo LuresCombo { get { return luresCombo; } }

    [SerializeField]
    string introduction;

    /// <summary>
    /// Flavour text told by the narrator. Translated.
    /// </summary>
    public string IntroductionTerm
    {
        get
        {
            // For example, catId tabby gives the term Cats/tabby/Introduction.
            return string.Format("Cats/{0}/Introduction", attributes.catId);
        }
    }

    /// <summary>
    /// Flavour text told by the narrator. Translated.
    /// </summary>
    public string Introduction
    {
        get
        {
            return Translation.Get(IntroductionTerm);
        }
    }

    [SerializeField]
    int multiplier;

    public int Multiplier { get { return multiplier; } }

    [SerializeField]
    List<AvailabilityItem> availabilityItems;

    /// <summary>
    /// When this cat is sold in the store
    /// </summary>
    public List<AvailabilityItem> AvailabilityItems
    {
        get
        {
            // The list is created on first read, so callers never receive null, even for assets
            // serialized without it.
            if (availabilityItems == null)
            {
                availabilityItems = new List<AvailabilityItem>();
            }

            return availabilityItems;
        }
    }

    [System.Serializable]
    public struct LureCombo
    {
        public int salmon; public int tuna; public int mackerel;

        public LureCombo(int salmon, int tuna, int mackerel)
        {
            this.salmon = salmon; this.tuna = tuna; this.mackerel = mackerel;
        }
    }

    public GameObject GenerateKitty()
    {
        // Builds a cat from this asset's template attributes. Unlike AddKittyRig, it neither
        // touches the player's saved cat nor places it in a room.
        return KittyGenerator.Instance.LoadKitty(attributes, false);
    }

    public void AddCatForScreenshot(GameObject kitty, RoomManager room)
    {
        // Passes a new CustomKittyAttributes built from the template rather than the template
        // itself, and marks the cat as not a hero cat.
        AddKitty(kitty, room, false, new CustomKittyAttributes(attributes));
    }

    public void RemoveCat(GameObject kitty, RoomManager room)
    {
        KittyController controller = kitty.GetComponent<KittyController>();
        // The room is told the cat has left before the object is destroyed.
        room.RoomKitties.LeaveRoom(controller);
        Destroy(kitty);
    }

    /// <summary>
    /// Expects KittyController, NavMeshAgent and Animator components on the object. The room
    /// registers the cat before it is positioned, and the cat is parented to the room while keeping
    /// its world position.
    /// </summary>
    GameObject AddKitty(GameObject kitty, RoomManager node, bool isHeroCat, CustomKittyAttributes useAttributes)
    {
        KittyController controller = kitty.GetComponent<KittyController>();

        controller.NavMeshAgent = kitty.GetComponent<NavMeshAgent>();
        controller.Animator = kitty.GetComponent<Animator>();
        controller.Room = node;
        controller.IsHeroCat = isHeroCat;
        controller.Attributes = useAttributes;

        //Add to room
        node.RoomKitties.EnterRoom(controller);

        //Set position to room
        kitty.transform.position = node.GetBounds(false).center;
        kitty.transform.SetParent(node.transform, true);

        controller.NavMeshAgent.areaMask = node.NavMeshMask;
        // The agent stays disabled while the transform is moved and is re-enabled afterwards, so
        // it does not act on the position while it is being set.
        controller.NavMeshAgent.enabled = false;
        // Integer Random.Range gives an offset of -2 to 1 on each axis. SamplePosition then snaps
        // the point to the nearest nav mesh spot within 1 unit on the room's areas; if none is
        // found, the unsnapped point is kept.
        Vector3 pos = kitty.transform.position + new Vector3(Random.Range(-2, 2), 0, Random.Range(-2, 2));
        NavMeshHit hit;
        if (NavMesh.SamplePosition(pos, out hit, 1f, controller.NavMeshAgent.areaMask))
        {
            pos = hit.position;
        }

        kitty.transform.position = pos;
        controller.NavMeshAgent.enabled = true;

        return kitty;
    }

    public GameObject AddKittyRig(RoomManager room = null, bool newCat = false)
    {
        // A null room falls back to the room whose number is stored in the template attributes.
        RoomManager targetRoom = room ?? HouseController.Instance.GetRoom(attributes.roomNumber);

        CustomKittyAttributes kitty = PlayerKitties.Instance.GetKitty(attributes.catId);

        // When the player has this cat, it is moved to the target room, marked owned and placed,
        // and the collection is saved before the rig loads.
        if (kitty != null)
        {
            kitty.roomNumber = targetRoom.RoomNumber;
            kitty.owned = true;
            kitty.placed = true;
            PlayerKitties.Instance.SaveCats(false);
        }

        GameObject catsRig = AddKitty(KittyGenerator.Instance.LoadKittyRig(kitty), targetRoom, true, kitty);

        // Only a newly acquired cat gets camera focus from the collection panel, run as a
        // coroutine on the master camera.
        if (catsRig != null && newCat) {
            MasterCamera.Instance.StartCoroutine(PanelManager.Instance.GetPanel<CollectionPanel>().SetCamNode(catsRig));
        }

        return catsRig;
    }

    /// <summary>
    /// Removes Cat by destroying it. If the cat does not get added back, this will break the collection.
    /// </summary>
    /// <param name="controller"></param>
    public void RemoveKitty(KittyController controller = null)
    {
        if (controller == null)
        {
            return;
        }

        // If the camera is currently following this cat, it returns to the room view first.
        if (MasterCamera.Instance.CurrentKittyCamKitty == controller)
            MasterCamera.Instance.ReturnToRoom(false);

        controller.Room.RoomKitties.LeaveRoom(controller);
        Destroy(controller.gameObject);
    }

    /// <summary>
    /// Returns a sprite from the resources folder
    /// </summary>
    /// <returns></returns>
    public Sprite GetSprite()
    {
        return SpriteLookup.GetResourceSprite("Kitties/" + attributes.catId);
    }

    /// <summary>
    /// Returns a thumb-nail sprite from the resources folder
    /// </summary>
    /// <returns></returns>
    public Sprite GetThumbnailSprite()
    {
        return SpriteLookup.GetResourceSprite("Kitties/Thumbs/" + attributes.catId + "-thumb");
    }

    public Sprite GetKittySilhouette()
    {
        return SpriteLookup.GetResourceSprite("UnfoundCats/Silhouette Unknown");
    }

    public void SavePhoto(CustomKittyAttributes kitty)
    {
        KittyGenerator.Instance.SaveCatImage(kitty);
    }

    /// <summary>
    /// Checks in the store if this cat is avaiable
    /// </summary>
    /// <returns></returns>
    public bool AvailableInStore()
    {
        // Availability is checked against server time rather than the device clock.
        System.DateTime serverNow = Utils.Date.GetServerTime();
        return AvailabilityItem.CheckAvailablitiesAt(AvailabilityItems, serverNow);
    }

    /// <summary>
    /// Checks in the store if this cat is avaiable
    /// </summary>
    /// <returns></returns>
    public bool AvailableInStoreAt(System.DateTime dateTime)
    {
        return AvailabilityItem.CheckAvailablitiesAt(AvailabilityItems, dateTime);
    }

    /// <summary>
    /// Adds an availability entry
    /// </summary>
    /// <param name="availabilityItem"></param>
    /// <returns></returns>
    public bool AddAvailability(AvailabilityItem availabilityItem)
    {
        return AvailabilityItem.AddAvailability(AvailabilityItems, availabilityItem);
    }

    public static bool IsOwned(KittyItem kittyItem)
    {
        // True when any cat in the player's collection shares this asset's catId.
        IEnumerable<CustomKittyAttributes> colEnum = PlayerKitties.Instance.CatCollection.Where(x => x.catId == kittyItem.attributes.catId);
        return colEnum != null && colEnum.Count() > 0;
    }
}
