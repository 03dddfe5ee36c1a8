/*
 * Shows one owned cat in a list with a find button. On press, it either opens the map on the
 * location the cat is exploring or switches the camera to follow the cat in the house. The find
 * button is shown only for cats that are placed or exploring, and the caller-supplied action runs
 * first on every press.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System;
using System.Collections;
using TorvaRa;

public class CatListCell : MonoBehaviour
{
    [SerializeField]
    private Image catImage;
    [SerializeField]
    private TextMeshProUGUI catName;
    [SerializeField]
    private KittyButton findButton;
    [SerializeField]
    private Image exploreImage;

    private CustomKittyAttributes attributes;

    public Action findDelegate;

    public void Configure(CustomKittyAttributes attributes)
    {
        this.attributes = attributes;
        catName.text = attributes.Name;
        catImage.sprite = attributes.GetCatThumbSprite();

        exploreImage.gameObject.SetActive(attributes.exploring);
        findButton.gameObject.SetActive(attributes.placed || attributes.exploring);
    }

    public void SetFindDelegate(Action findDelegate)
    {
        this.findDelegate = findDelegate;
    }

    public void OnFind()
    {
        if (findDelegate != null)
        {
            findDelegate();
        }

        // Exploring cats are shown on the map through their location object. Other cats are
        // searched for among the house rooms by catId.
        if (attributes.exploring)
        {
            MapPanel mapPanel = PanelManager.Instance.GetPanel<MapPanel>();
            if (mapPanel != null)
            {
                mapPanel.Configure(attributes.locationObject);
            }
        }
        else
        {
            // The coroutine that follows is started on the camera object rather than on this cell,
            // so it still completes if the cell is disabled or destroyed in the meantime.
            GameObject newKitty = HouseController.Instance.FindCatInRooms(attributes.catId);

            //wait for kitty camera to shoot camera location and then set kitty camera
            MasterCamera.Instance.StartCoroutine(SetCamNode(newKitty));
        }
    }

    private IEnumerator SetCamNode(GameObject newKitty)
    {
        //wait for camera to get camcontrol and call Shoot
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterKittyCam(newKitty.GetComponentInChildren<KittyController>(), false);
    }

    private void OnDestroy()
    {
        // Only unpacked sprites have their texture destroyed, because a packed sprite shares its
        // atlas texture with other sprites.
        if(catImage != null && catImage.sprite != null && catImage.sprite.texture != null && !catImage.sprite.packed)
        {
            Destroy(catImage.sprite.texture);
            catImage.sprite = null;
        }
    }
}
