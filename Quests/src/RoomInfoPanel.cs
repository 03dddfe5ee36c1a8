/*
 * Each time the panel is enabled, it shows the room's occupancy and the number of cats without a
 * treat, then enables or disables the treat button. EnterRoom moves the camera into the room,
 * waits half a second, marks all treats as being given and opens the inventory on the treats
 * category. FadePanel changes only the alpha of the frame and info bar images. OnEnable reads room
 * and catsToTreat without null checks, so both must be assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections;

public class RoomInfoPanel : Panel {

    [SerializeField]
    RoomManager room;

    [SerializeField]
    TextMeshProUGUI kittieCount;
    [SerializeField]
    public KittyButton TreatButton;
    [SerializeField]
    public Image FrameBG;
    [SerializeField]
    public Image InfoBar;
    [SerializeField]
    TextMeshProUGUI catsToTreat;

    /// <summary>
    /// Only OnEnable writes the backing field inside this class, so after each enable this holds
    /// that enable's checkForBuffs result; setting it from outside does not update the label.
    /// </summary>
    public int CatsWithoutBuffs
    {
        get
        {
            return catsWithoutBuffs;
        }

        set
        {
            catsWithoutBuffs = value;
        }
    }

    int catsWithoutBuffs;

    string CountFormat
    {
        get
        {
            return "{0} / {1}";
        }
    }

    void OnEnable()
    {
        if ( kittieCount != null ) {
            // Shows current kitties out of capacity, e.g. "3 / 5" for 3 present with 4 slots plus
            // 1 additional.
            kittieCount.text = 
                string.Format ( 
                    CountFormat, 
                    room.GetTotalKittiesFromRoom(), 
                    (room.RoomKitties.TotalNumberOfCats + (int)room.AdditionalNumberOfCats)
                );
        }
        catsWithoutBuffs = checkForBuffs();
        catsToTreat.text = string.Format("{0} Cats", catsWithoutBuffs.ToString());
        // Also requires zero untreated cats; with an empty room checkForBuffs always returns 0, so
        // an empty room disables the button.
        if (room.RoomKitties.KittiesInRoom.Count == 0 && catsWithoutBuffs == 0 && TreatButton != null)
        {
            TreatButton.Interactable = false;
        }
        else if (TreatButton != null)
        {
            TreatButton.Interactable = true;
        }
    }

    /// <summary>
    /// Counts kitties in the room without a treat.
    /// </summary>
    public int checkForBuffs()
    {
        int counter = 0;

        for (int i = 0; i < room.RoomKitties.KittiesInRoom.Count; i++)
        {
            if(!room.RoomKitties.KittiesInRoom[i].Attributes.HasTreat)
            {
                counter++;
            }
        }
        return counter;
    }

    public void EnterRoom()
    {
        // Runs on HouseController so the wait survives this panel being disabled.
        HouseController.Instance.StartCoroutine(EnterRoomIE());
    }

    IEnumerator EnterRoomIE()
    {
        // If room or the camera instance is missing, the coroutine ends at once and neither the
        // treat flag nor the inventory is touched.
        if (room != null && MasterCamera.Instance != null)
        {
            MasterCamera.Instance.EnterRoomCam(room);
            // WaitForSecondsRealtime ignores Time.timeScale, so the half-second delay still passes
            // when the game is paused.
            yield return new WaitForSecondsRealtime(0.5f);
            TreatsManager.Instance.GivingAllTreats = true;
            PanelManager.Instance.GetPanel<InventoryPanel>().ShowWithCategory(Constants.InventoryCategory.Treats);
        }   

    }

    public void FadePanel(float alpha)
    {
        // Color is a struct, so a copy is edited and assigned back; setting .a directly on the
        // color property would not compile.
        Color framebgc = FrameBG.color;
        Color infobarc = InfoBar.color;
        framebgc.a = alpha;
        infobarc.a = alpha;
        FrameBG.color = framebgc;
        InfoBar.color = infobarc;
    }
}
