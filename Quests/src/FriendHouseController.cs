using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Builds a friend's house view from FriendHouseData: clears debris from renovated rooms and places
/// the friend's cats.
/// </summary>
public class FriendHouseController : MonoBehaviour
{
    [SerializeField]
    private List<RoomManager> roomsRenovated;
    [SerializeField]
    private GameObject roof;
    [SerializeField]
    private ItemPlacement itemPlacement;
    [SerializeField]
    private Transform roomTransform;

    private Dictionary<string, bool> renovatedRoomsDict = new Dictionary<string, bool>();

    public static FriendHouseController Instance { get; private set; }

    public List<RoomManager> RoomsRenovated => roomsRenovated;

    public GameObject Roof => roof;

    public ItemPlacement ItemPlacement => itemPlacement;
    
    private void Awake()
    {
        Instance = this;
        // Reset so a reloaded scene starts without room keys left from before.
        renovatedRoomsDict = new Dictionary<string, bool>();
    }

    private void Start()
    {
        PlayerKitties.Instance.LoadFriendCats(FriendHouseData.FriendCatCollection);

        foreach (string key in FriendHouseData.FriendFurniture.Keys)
        {
            // Add throws on a repeated key; Keys from a dictionary are already distinct.
            renovatedRoomsDict.Add(key, true);

            // GetRoom returns null when no room under roomTransform matches the key, and the next
            // line would then throw.
            RoomManager room = GetRoom(key);
            room.RoomUnlock.RemoveDebris();
            // Appends to the serialized list, so rooms set in the inspector stay and renovated
            // ones are added after them.
            roomsRenovated.Add(room);
        }

        // Restores normal speed in case the scene was entered with time paused.
        Time.timeScale = 1f;
    }
    
    /// <summary>
    /// Place the kitty gameObject in a random position within the room.
    /// </summary>
    /// <param name="cat">The cat prefab gameobject.</param>
    /// <param name="node">The root game object of the room.</param>
    public void AddCat(GameObject cat, RoomManager node, CustomKittyAttributes attributes = null)
    {
        KittyController kc = cat.GetComponent<KittyController>();
        // some cats have previously saved attributes, should be set here
        if (attributes != null)
            kc.Attributes = attributes;

        kc.Room = node;
        node.RoomKitties.EnterRoom(kc);

        // Starts from the room's bounds centre so the random offset below stays near the room.
        cat.transform.position = node.GetBounds(false).center;
        cat.transform.SetParent(node.transform, true);

        kc.NavMeshAgent.areaMask = node.NavMeshMask;
        // The agent is off while the cat is moved, so the agent cannot override the new position.
        kc.NavMeshAgent.enabled = false;

        // The int overload of Random.Range excludes the upper bound, so each offset is -2, -1, 0
        // or 1.
        Vector3 navMeshLocation = cat.transform.position 
            + new Vector3(Random.Range(-2, 2), 0, Random.Range(-2, 2));

        // If no NavMesh point lies within 1 unit in the room's areas, the unsnapped offset
        // position is kept.
        if (NavMesh.SamplePosition(navMeshLocation, out NavMeshHit hit, 1f, kc.NavMeshAgent.areaMask))
            navMeshLocation = hit.position;

        cat.transform.position = navMeshLocation;
            
        kc.NavMeshAgent.enabled = true;
    }

    /// <summary>
    /// Gets the room for a given key based
    /// on the rooms under the room transform.
    /// </summary>
    /// <param name="key">Room number of the room.</param>
    /// <returns>Instance of the room.</returns>
    public RoomManager GetRoom(string key)
    {
        RoomManager room = roomTransform.GetComponentsInChildren<RoomManager>()
            .FirstOrDefault(x => x.RoomNumber.Equals(key));

        return room;
    }

    private void OnDestroy()
    {
        // Clears the static reference so it does not point at a destroyed object.
        Instance = null;
    }
}
