/*
 * Inventory version of the shared inventory/shop panel. It adds a rewarded-ad button that grants
 * treats, a speech bubble and pulse that advertise the button, and a way to page in more keepsake
 * photos. Update checks every frame whether an ad may be shown. The play delegate installed by
 * UpdateWatchButton grants treats and stamps the watch time, which restarts the cooldown that
 * Update checks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

using TorvaRa;

public class InventoryPanel : InventoryShopBasePanel
{
    [SerializeField]
    private WatchVideoCamera watchAdButton;
    public WatchVideoCamera WatchAdButton { get { return watchAdButton; } }

    [SerializeField]
    private GameObject kittieCount;
    public GameObject KittieCount { get { return kittieCount; } }

    [SerializeField]
    private TextMeshProUGUI kittieCountText;
    public TextMeshProUGUI KittieCountText { get { return kittieCountText; } }

    [SerializeField]
    private Image speechBubble;

    [SerializeField]
    private KittyButton showMorePhotosButton;
    public KittyButton ShowMorePhotosButton { get { return showMorePhotosButton; } }

    public int BasePhotoCount { get; set; }

    /// <summary>
    /// Installs the reward the ad button runs: it adds the configured reward amount to one random
    /// treat and records the current time as the last watch.
    /// </summary>
    public void UpdateWatchButton()
    {
        watchAdButton.SetPlayDelegate(() => {
            OfferTreats(PlayerDataManager.Instance.Ads.TreatRewardAmount);
            DataController.Instance.lastWatchTreatsPanelAdDate.Value = DateTime.Now;
        });
    }

    protected override void OnShow()
    {
        base.OnShow();
        BasePhotoCount = PlayerDataManager.Instance.Inventory.BasePhotoCount;
    }

    protected override void OnHide()
    {
        base.OnHide();
        TreatsManager.Instance.GivingAllTreats = false;
        kittieCount.gameObject.SetActive(false);
    }

    void Update()
    {
        // Ads are allowed only once free play or the FTU is done and the cooldown since the last
        // watch has run out. Once they are allowed, the stored date is reset to DateTime.MinValue,
        // so the check keeps passing until the next watch writes DateTime.Now.
        watchAdButton.CanShowAds = StoryMomentManager.Instance.IsFreePlayMomentOrCompletedFTU() && Utils.Date.HasCooldownExpired(DataController.Instance.lastWatchTreatsPanelAdDate, PlayerDataManager.Instance.Ads.TreatPanelAdWatchCooldown);
        if (watchAdButton.CanShowAds) {
            DataController.Instance.lastWatchTreatsPanelAdDate.Value = DateTime.MinValue;
        }

        speechBubble.gameObject.SetActive(watchAdButton.CanShowAds);

        watchAdButton.GetComponent<KittyButton>().Pulsing = watchAdButton.CanShowAds;
    }

    /// <summary>
    /// Picks one random treat, adds amount to the player's count of it and saves. If the player has
    /// no entry for that treat, nothing is added or saved, but the particle storm and cell refresh
    /// still run. With the default amount of 0, only the visuals and the refresh happen.
    /// </summary>
    void OfferTreats(int amount = 0)
    {
        string treatId = TreatsManager.Instance.GetRandomItem().TreatId;
        Treat treat = PlayerTreats.Instance.GetTreat(treatId);
        if (treat != null) {
            treat.amount += amount;

            PlayerTreats.Instance.SaveTreats();
        }
        // The storm shows the treat chosen above.
        Singleton<ParticleStorms>.Instance.SpawnTreatsStorm(watchAdButton.GetScreenSpace(), 32, TreatsManager.Instance.GetTreatWithName(treatId), null);

        // Rebuilds the cells so the shown counts match the new amount.
        Refresh();
    }

    public void ShowMorePhotos()
    {
        // Only the keepsakes category can page in more photos; in any other category the call does
        // nothing.
        if (currentInventoryCategoryContainer is InventoryPanelKeepsakesContainer) {
            (currentInventoryCategoryContainer as InventoryPanelKeepsakesContainer).ShowMorePhotos();
        }
    }
}
