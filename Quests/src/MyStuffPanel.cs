/*
 * Shows a menu of buttons that each open another panel, and lets tutorial code narrow it to one
 * pulsing button with an animated tapping hand. ForceKeepsakeButton and ForceCollectionButton
 * disable every other button, including close, store a target in showHandTarget and call
 * TryShowHand. ReturnToNormal makes all seven buttons interactable again and stops both pulses.
 * When the panel is not active in the hierarchy, the hand target is kept and used on the next
 * OnShow. While LockCatVisits is set, each selection handler except the album one hides this menu
 * before opening the next panel; otherwise the next panel opens on top of it.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;

public class MyStuffPanel : Panel
{

    [SerializeField]
    private KittyButton catListButton;

    [SerializeField]
    private KittyButton keepsakesButton;

    [SerializeField]
    private KittyButton catCollectionButton;

    [SerializeField]
    private KittyButton photoAlbumButton;

    [SerializeField]
    private KittyButton catActivityButton;

    [SerializeField]
    private KittyButton createCatButton;

    [SerializeField]
    private KittyButton closeButton;

    /// <summary>
    /// The hand currently on screen, kept so that KillHand can hand it back to PawManager before a
    /// new one is made or the panel hides.
    /// </summary>
    private TutorialHand tutorialHand;
    /// <summary>
    /// Pending hand target, set by the Force methods and cleared once the hand is created, so each
    /// request plays the hand once.
    /// </summary>
    private RectTransform showHandTarget;

    protected override void OnShow()
    {
        base.OnShow();

        TryShowHand();
    }

    private void TryShowHand()
    {
        // Requiring activeInHierarchy puts off the hand until the panel is visible; OnShow calls
        // this again while the target is still set.
        if (showHandTarget != null && gameObject.activeInHierarchy)
        {
            // Removes any earlier hand so that two never run at once.
            KillHand();
            tutorialHand = PawManager.Instance.PlayTapHandOnUI(showHandTarget, 0.3f);
            tutorialHand.LoopDelay = 1.5f;
            showHandTarget = null;
        }
    }

    protected override void OnHide()
    {
        base.OnHide();

        KillHand();
    }

    public void OnCollectionSelected()
    {
        if (LockdownManager.Instance.LockCatVisits)
        {
            Hide();
        }

        PanelManager.Instance.ShowPanel(typeof(CatListPanel), false); // Don't hide the previous panel
    }

    public void OnKeepsakesSelected()
    {
        if (LockdownManager.Instance.LockCatVisits)
        {
            Hide();
        }

        CollectablePanel collectablePanel = PanelManager.Instance.GetPanel<CollectablePanel>();
        collectablePanel.Show(KeepsakesManager.Instance, Translation.Get("Panels/MyStuffPanel/Category/Keepsakes"));
    }

    /// <summary>
    /// Unlike the other handlers, this one always hides the menu before it configures the
    /// collection panel.
    /// </summary>
    public void OnAlbumSelected()
    {
        Hide();

        var collectionPanel = PanelManager.Instance.GetPanel<CollectionPanel>();
        collectionPanel.ConfigureItems();
    }

    // This is where the user can fetch pictures taken with the camera
    public void OnPhotosSelected()
    {
        if (LockdownManager.Instance.LockCatVisits)
        {
            Hide();
        }

        PanelManager.Instance.ShowPanel(typeof(PhotoAlbumPanel), false); // Don't hide the previous panel
    }

    public void OnActivitiesSelected()
    {
        if (LockdownManager.Instance.LockCatVisits)
        {
            Hide();
        }

        PanelManager.Instance.ShowPanel(typeof(CatPanel), false); // Don't hide the previous panel
    }

    public void OnScrapbookSelected()
    {
        if (LockdownManager.Instance.LockCatVisits)
        {
            Hide();
        }

        CollectablePanel collectablePanel = PanelManager.Instance.GetPanel<CollectablePanel>();
        collectablePanel.Show(ScrapbookController.Instance, Translation.Get("Panels/MyStuffPanel/Category/Scrapbook"));
    }

    public void ForceKeepsakeButton()
    {
        catListButton.Interactable = false;
        keepsakesButton.Interactable = true;
        keepsakesButton.Pulsing = true;
        // The cast needs the button to sit on a RectTransform; a plain Transform would throw
        // InvalidCastException.
        showHandTarget = (RectTransform)keepsakesButton.transform;
        TryShowHand();

        catCollectionButton.Interactable = false;
        photoAlbumButton.Interactable = false;
        catActivityButton.Interactable = false;
        createCatButton.Interactable = false;
        closeButton.Interactable = false;
    }

    public void ForceCollectionButton()
    {
        catCollectionButton.Interactable = true;
        catCollectionButton.Pulsing = true;
        showHandTarget = (RectTransform)catCollectionButton.transform;
        TryShowHand();

        catListButton.Interactable = false;
        keepsakesButton.Interactable = false;
        photoAlbumButton.Interactable = false;
        catActivityButton.Interactable = false;
        createCatButton.Interactable = false;
        closeButton.Interactable = false;
    }

    /// <summary>
    /// The hand is not removed here; that happens in OnHide or on the next TryShowHand.
    /// </summary>
    public void ReturnToNormal()
    {
        catListButton.Interactable = true;
        keepsakesButton.Interactable = true;
        keepsakesButton.Pulsing = false;
        catCollectionButton.Interactable = true;
        catCollectionButton.Pulsing = false;
        photoAlbumButton.Interactable = true;
        catActivityButton.Interactable = true;
        createCatButton.Interactable = true;
        closeButton.Interactable = true;
    }

    private void KillHand()
    {
        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand, true);
            tutorialHand = null;
        }
    }

    public override void OnBackPressed()
    {
        // Back is ignored while a Force method has locked the close button, so the player cannot
        // leave a forced step this way.
        if (closeButton.Interactable)
        {
            Hide();
        }
    }
}
