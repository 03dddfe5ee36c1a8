// The special events' packs: the event offer panel and the HUD's event banner list each pack (Resources/SpecialOffers/HalloweenPack.json, ChristmasPack.json), each with its badge; the packs' furniture is among the shop's items.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        // Named to run after the house's part, which fills the shop's items.
        static void BuildHomeStoreEventPack()
        {
            var items = Scene<ItemManager>();
            PanelManager panels = sleeping.Select(o => o.GetComponent<PanelManager>()).First(c => c);
            var panel = panels.GetComponentInChildren<EventCatPanel>(true);
            var banner = panels.GetComponentInChildren<HUDPanel>(true).EventDealBanner;
            // The banner stands hidden in the scene until an event's offer shows it.
            banner.gameObject.SetActive(false);
            var offers = new List<EventCatPanel.SpecialOfferPackageConfigurer>();
            var bannerOffers = new List<EventDealBanner.SpecialOfferPackageConfigurer>();
            foreach (string name in new[] { "HalloweenPack", "ChristmasPack" })
            {
                var pack = Resources.Load<SpecialOfferPackage>("SpecialOffers/" + name);
                foreach (ShopItem item in pack.ShopItems.Where(i => !items.ShopItems.Contains(i)))
                {
                    Set(item, "furniturePrefab", Get<FurnitureItem>(items.ShopItems[0], "furniturePrefab"));
                    items.ShopItems.Add(item);
                }
                var offer = new EventCatPanel.SpecialOfferPackageConfigurer();
                Set(offer, "specialOfferPackage", pack);
                Set(offer, "badgePrefab", Child(panel.transform, typeof(EventCatPanelPackageDisplayer)).GetComponent<EventCatPanelPackageDisplayer>());
                offers.Add(offer);
                var bannerOffer = new EventDealBanner.SpecialOfferPackageConfigurer();
                Set(bannerOffer, "specialOfferPackage", pack);
                Set(bannerOffer, "badgePrefab", Child(banner.transform, typeof(EventDealBannerItemsBadge)).GetComponent<EventDealBannerItemsBadge>());
                bannerOffers.Add(bannerOffer);
            }
            Set(panel, "specialOfferItems", offers);
            Set(banner, "specialOfferItems", bannerOffers);
        }
    }
}
