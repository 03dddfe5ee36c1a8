/*
 * Builds a toy interaction in the ToyHome scene. StartToyInteraction picks the prefab for the
 * requested type and the room for the id, spawns the prefab at the room's spawn point, and passes
 * the kitty to its ToyInteraction.Configure. CompleteToyInteraction loads Home, which the launcher
 * reacts to.
 */
using TorvaRa;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ToyInteractionManager : MonoBehaviour
{
    public static ToyInteractionManager Instance;

    [SerializeField] private List<ToyRoom> toyRooms;

    [SerializeField] private ToyInteractionItem[] toyInteractions;

    private void Awake()
    {
        Instance = this;
    }

    public void StartToyInteraction(ToyInteractionTypes type, string roomId, CustomKittyAttributes kittyAttributes)
    {
        //locate the item and room part of the args
        ToyInteractionItem toyInteractionItem = GetToyInteractionItem(type);
        // GetRoom returns null for an unknown id, and the next line would then throw, so roomId
        // must match a ToyRoom in the list.
        ToyRoom room = GetRoom(roomId);

        //spawn the necessary interaction and activate any needed material changes or particle effects
        GameObject interactionObject = Instantiate(toyInteractionItem.toyInteractionPrefab, room.InteractionSpawnPoint.position, Quaternion.identity, null);
        // The prefab must carry a ToyInteraction component, whose Configure sets up the camera and
        // kitty.
        ToyInteraction toyInteraction = interactionObject.GetComponent<ToyInteraction>();
        toyInteraction.Configure(kittyAttributes);
    }

    public void CompleteToyInteraction()
    {
        SceneManager.LoadScene(Utils.Scenes.Home);
    }

    private ToyInteractionItem GetToyInteractionItem(ToyInteractionTypes type)
    {
        foreach (var item in toyInteractions)
        {
            if(item.type == type)
            {
                return item;
            }
        }

        // An unmatched type falls back to the first entry, which needs a non-empty array.
        return toyInteractions[0];
    }

    private ToyRoom GetRoom(string roomId)
    {
        foreach (var room in toyRooms)
        {
            if(room.RoomId == roomId)
            {
                return room;
            }
        }

        return null;
    }

    [System.Serializable]
    private struct ToyInteractionItem
    {
        public GameObject toyInteractionPrefab;
        public ToyInteractionTypes type;
    }

    public enum ToyInteractionTypes
    {
        Cucumber,
        Ferrari,
        FluffyOnAStick,
        JackInABox,
        LaserPointer,
        Roomba,
        SkateBoard
    }
}
