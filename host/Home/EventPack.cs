// A special event's pack: the event offer panel and the HUD's event banner list the pack (Resources/SpecialOffers/HalloweenPack.json), each with its badge; the pack's furniture is among the shop's items.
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
            var pack = Resources.Load<SpecialOfferPackage>("SpecialOffers/HalloweenPack");
            var items = Scene<ItemManager>();
            foreach (ShopItem item in pack.ShopItems.Where(i => !items.ShopItems.Contains(i)))
            {
                Set(item, "furniturePrefab", Get<FurnitureItem>(items.ShopItems[0], "furniturePrefab"));
                items.ShopItems.Add(item);
            }
            PanelManager panels = sleeping.Select(o => o.GetComponent<PanelManager>()).First(c => c);
            var panel = panels.GetComponentInChildren<EventCatPanel>(true);
            var offer = new EventCatPanel.SpecialOfferPackageConfigurer();
            Set(offer, "specialOfferPackage", pack);
            Set(offer, "badgePrefab", Child(panel.transform, typeof(EventCatPanelPackageDisplayer)).GetComponent<EventCatPanelPackageDisplayer>());
            Set(panel, "specialOfferItems", new List<EventCatPanel.SpecialOfferPackageConfigurer> { offer });
            var banner = panels.GetComponentInChildren<HUDPanel>(true).EventDealBanner;
            // The banner stands hidden in the scene until an event's offer shows it.
            banner.gameObject.SetActive(false);
            var bannerOffer = new EventDealBanner.SpecialOfferPackageConfigurer();
            Set(bannerOffer, "specialOfferPackage", pack);
            Set(bannerOffer, "badgePrefab", Child(banner.transform, typeof(EventDealBannerItemsBadge)).GetComponent<EventDealBannerItemsBadge>());
            Set(banner, "specialOfferItems", new List<EventDealBanner.SpecialOfferPackageConfigurer> { bannerOffer });
        }
    }
}
