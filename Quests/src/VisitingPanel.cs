/*
 * Prompts the player to go to a visiting cat. Go spawns the cat, wakes it and moves the camera to
 * it. PrepareForFTU locks the close button, pulses Go and queues a tap hand, and ReturnToNormal
 * undoes the first two. The panel forwards its show and hide to the onPanelShown and onPanelHidden
 * events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorvaRa;

public class VisitingPanel : Panel
{
    public delegate void PanelDelegate();
     
    [SerializeField]
    private KittyButton closeButton;

    [SerializeField]
    private KittyButton goButton;

    private TutorialHand tutorialHand;

    private bool showHand;

    /// <summary>
    /// Passed to KittySpawner.AddCat by OnGo; PrepareForFTU sets it and ReturnToNormal clears it.
    /// </summary>
    private bool shouldPulseAlertNextShow;

    public event PanelDelegate onPanelShown;

    public event PanelDelegate onPanelHidden;

    protected override void OnShow()
    {
        base.OnShow();
        if (onPanelShown != null)
        {
            onPanelShown();
        }
        TryShowHand();
    }

    protected override void OnHide()
    {
        base.OnHide();
        if (onPanelHidden != null)
        {
            onPanelHidden();
        }
        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand, true);
            tutorialHand = null;
        }
    }

    public void OnGo()
    {
        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.GoToVisitingCat, false);
        KittySpawner.Instance.AddCat(shouldPulseAlertNextShow, true);
        List<CustomKittyAttributes> visitingCats = HouseController.Instance.GetVisitingCats().ToList();
        // Takes the first visiting cat, so the house must report at least one after AddCat,
        // otherwise indexing throws.
        GameObject visitingKitty = HouseController.Instance.FindCatInRooms(visitingCats[0].catId);
        if (visitingKitty != null)
        {
            visitingKitty.GetComponent<KittyController>().ForceNonSleepingIdle();
            MasterCamera.Instance.StartCoroutine(SetCamNode(visitingKitty));
        }
        Hide();
    }

    private IEnumerator SetCamNode(GameObject newKitty)
    {
        yield return new WaitForEndOfFrame();
        MasterCamera.Instance.EnterKittyCam(newKitty.GetComponentInChildren<KittyController>(), false);
    }

    public void PrepareForFTU()
    {
        closeButton.Interactable = false;
        goButton.Pulsing = true;
        shouldPulseAlertNextShow = true;
        showHand = true;
        TryShowHand();
    }

    public void ReturnToNormal()
    {
        closeButton.Interactable = true;
        goButton.Pulsing = false;
        shouldPulseAlertNextShow = false;
    }

    /// <summary>
    /// showHand is consumed only while the panel is active, so a PrepareForFTU call made while
    /// hidden shows the hand at the next OnShow.
    /// </summary>
    private void TryShowHand()
    {
        if (showHand && gameObject.activeInHierarchy)
        {
            showHand = false;
            tutorialHand = PawManager.Instance.PlayTapHandOnUI(goButton.transform as RectTransform, 0.3f, 1f);
            tutorialHand.LoopDelay = 1.5f;
        }
    }

    /// <summary>
    /// Back closes the panel only when the close button is enabled, which is not the case during
    /// FTU.
    /// </summary>
    public override void OnBackPressed()
    {
        if (closeButton.Interactable)
        {
            Hide();
        }
    }
}
