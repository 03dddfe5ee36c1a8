using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cats in one room. A room holds totalNumberOfCats, plus the extra slots the player bought
/// (kept by RoomManager as a pref and handed over in its Start).
/// </summary>
public class RoomKitties : MonoBehaviour
{
    [SerializeField] private int totalNumberOfCats = 3;

    private RoomManager room;
    private List<KittyController> kittiesInRoom = new List<KittyController>();

    public List<KittyController> KittiesInRoom { get { return kittiesInRoom; } }
    public int TotalNumberOfCats { get { return totalNumberOfCats; } }
    public ObservablePrefInt AdditionalNumberOfCats { get; set; }

    public void SetRoom(RoomManager room)
    {
        this.room = room;
    }

    // units counts every bought slot, the ones owned before included.
    public void SetAdditionalCats(int units)
    {
        AdditionalNumberOfCats.Value = units;
    }

    public void EnterRoom(KittyController kitty)
    {
        if (!kittiesInRoom.Contains(kitty))
        {
            kittiesInRoom.Add(kitty);
        }
        kitty.Room = room;
    }

    public void LeaveRoom(KittyController kitty)
    {
        kittiesInRoom.Remove(kitty);
    }

    public bool ContainsCat(string catId)
    {
        return kittiesInRoom.Exists(x => x.Attributes != null && x.Attributes.catId == catId);
    }
}
