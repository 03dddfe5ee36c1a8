/*
 * A banner offering the special-event package that contains a given kitty, with a countdown to the
 * current event's end. ShowSpecialEventOffer stores the kitty and event, hides every package
 * badge, then shows the first package that contains the kitty. Update drives the countdown, and
 * once time runs out it hides both the banner and the event cat panel. OnSelect opens that panel
 * for the stored kitty unless LockForFtu is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System.Linq;

public class EventDealBanner : MonoBehaviour
{
    // Make sure the offer does not display until FTU is finished showing a special event cat
    public bool LockForFtu { get; set; }

    [SerializeField]
    private TextMeshProUGUI timeLeft;

    private SpecialEvent currEvent;

    private KittyItem kitty;

    [SerializeField]
    private List<SpecialOfferPackageConfigurer> specialOfferItems;

    /// <summary>
    /// A null serialized list is lazily replaced with an empty one, so the lookups and loops below
    /// work on a list.
    /// </summary>
    private List<SpecialOfferPackageConfigurer> SpecialOfferItems => specialOfferItems ?? (specialOfferItems = new List<SpecialOfferPackageConfigurer>());

    private SpecialOfferPackageConfigurer FindSpecialOfferPackage(KittyItem kitty)
    {
        return SpecialOfferItems.FirstOrDefault(x => x.ContainsKitty(kitty));
    }

    public bool ShowSpecialEventOffer(KittyItem kitty)
    {
        this.kitty = kitty;
        currEvent = SpecialEventManager.Instance.GetCurrentEvent();

        // A null or already-owned kitty gets no offer, and the banner is hidden.
        if (kitty == null || PlayerKitties.Instance.ContainsKittyId(kitty.Attributes.catId))
        {
            gameObject.SetActive(false);
            return false;
        }
        
        // All badges are hidden first, so only the matching package's badge stays visible.
        foreach (var specialOfferConfigurer in SpecialOfferItems)
        {
            specialOfferConfigurer.Show(false);
        }

        var offerToShow = FindSpecialOfferPackage(kitty);

        if (offerToShow == null)
        {
            gameObject.SetActive(false);
            return false;
        }

        gameObject.SetActive(true);
        // The banner stays active here even when this returns false because the package has no
        // badge.
        return offerToShow.Show(true);
    }

    private void ElapsedTimeCheck(TimeSpan elapsedTime)
    {
        // A non-negative remaining time is shown as the countdown; a negative one means the event
        // is over.
        if (elapsedTime.TotalHours >= 0)
        {
            timeLeft.text = Utils.Date.TimeFormat(elapsedTime);
            return;
        }

        OfferExpired();
    }

    private void Update()
    {
        // An end date left at DateTime.MinValue runs no countdown and no expiry.
        if (currEvent != null && currEvent.EndDate > DateTime.MinValue)
        {
            ElapsedTimeCheck(currEvent.TimeRemaining());
        }
    }

    public void OfferExpired(KittyItem kitty = null)
    {
        PanelManager.Instance.GetPanel<EventCatPanel>().Hide();

        gameObject.SetActive(false);
    }

    public void OnSelect()
    {
        if (kitty == null)
        {
            return;
        }
        if( LockForFtu )
        {
            return;
        }

        PanelManager.Instance.GetPanel<EventCatPanel>().ShowWithKitty(kitty);
    }

    [Serializable]
    public class SpecialOfferPackageConfigurer
    {
        [SerializeField] private SpecialOfferPackage specialOfferPackage;
        public SpecialOfferPackage SpecialOfferPackage => specialOfferPackage;

        [SerializeField] private EventDealBannerItemsBadge badgePrefab;
        public EventDealBannerItemsBadge BadgePrefab => badgePrefab;

        public bool ContainsKitty(KittyItem kitty) => specialOfferPackage.ContainsKitty(kitty);

        public bool Show(bool show)
        {
            if (badgePrefab == null)
            {
                return false;
            }
            
            if (show)
            {
                badgePrefab.Configure(specialOfferPackage.KittyItems, specialOfferPackage.ShopItems, specialOfferPackage.ShopHatItems);
            }
            badgePrefab.Show(show);
            return true;
        }
    }
}
