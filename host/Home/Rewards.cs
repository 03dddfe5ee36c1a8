// The Home scene's reward parts as their prefabs hold them: the wheel and its slots, the daily cells, the card cells,
// the keepsakes, the chest cells, the cat collection and the inventory's cards, hats and treats tabs.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeRewards()
        {
            var spin = RewardsPanel<LuckySpinPanel>();
            spin.gameObject.AddComponent<Animator>();
            var wheel = (Image)RewardsField(spin, "wheel");
            wheel.gameObject.AddComponent<LuckySpin>();
            Set(spin, "segmentPositions", RewardsSlots(wheel.transform, 8));

            var daily = RewardsPanel<DailyRewardsPanel>();
            var day = ((Component)RewardsField(daily, "dailyRewardsCell")).gameObject;
            day.AddComponent<Image>();
            day.AddComponent<Animator>(); // the cell of the day pulses
            Set(daily, "highlightPositions", RewardsSlots(daily.transform, 6));
            ((Component)RewardsField(daily, "daySevenBackground")).gameObject.AddComponent<Animator>();

            var reveal = RewardsPanel<CardRevealPanel>();
            Set(reveal, "cells", RewardsSlots(reveal.transform, 3).Select(t => t.gameObject.AddComponent<KittyCardCell>()).ToArray());
        }

        // The living room's keepsake in its suitcase, and the keepsakes panel's scrolling list.
        static void BuildHomeRewardsKeepsakes()
        {
            Transform rooms = Get<Transform>(Scene<HouseController>(), "roomTransform");
            Set(rooms.Find("R01").GetComponent<RoomManager>(), "keepsake", Resources.Load<KeepsakeItem>("Keepsakes/KR01"));
            Set(Scene<KeepsakesManager>().OpenSuitcasePrefab, "isOpen", true);

            var keepsakes = RewardsPanel<CollectablePanel>();
            AssetsOf(keepsakes.gameObject);
            var scroll = new GameObject("Scroll").AddComponent<ScrollRect>();
            scroll.transform.SetParent(keepsakes.transform, false);
            Set(keepsakes, "scrollParent", RewardsSlots(RewardsSlots(scroll.transform, 1)[0], 1)[0]);
        }

        // Each chest cell of the map's popup knows its slot.
        static void BuildHomeRewardsChests()
        {
            var chests = Get<ChestRewardsPopup>(RewardsPanel<MapPanel>(), "chestRewardsPopup");
            var cells = Get<System.Collections.Generic.List<ChestCell>>(chests, "cells");
            for (int i = 0; i < cells.Count; i++) Set(cells[i], "index", i);
        }

        // The cat collection panel's one category, its cats as cells, its rarity tabs, its card that animates on assigning.
        static void BuildHomeRewardsCards()
        {
            var collection = RewardsPanel<InventoryCatCollectionPanel>();
            AssetsOf(collection.gameObject);
            var cats = ScriptableObject.CreateInstance<InventoryPanelCatCollectionContainer>();
            Set(cats, "cellPrefab", Prefab<InventoryCatCollectionCell>("CatCollectionCell").gameObject);
            Get<System.Collections.Generic.List<InventoryShopPanelCategoryContainer>>(collection, "containers").Add(cats);
            Get<System.Collections.Generic.List<InventoryShopPanelCategoryButton>>(collection, "categoryButtons").Add(Prefab<InventoryShopPanelCategoryButton>("Cats"));
            Set(collection, "subCategoryButtonPrefab", Prefab<InventoryShopPanelSubCategoryButton>("Tab").gameObject);
            // The card's Animate state: as it ends, the card is given to the cat.
            Get<Transform>(collection, "cardPanel").gameObject.AddComponent<Animator>().AddState("Animate", 1.5f, ScriptableObject.CreateInstance<KittyCardAssignBehaviour>());
            var preview = new GameObject("Preview").AddComponent<InventoryCatCollectionPreviewCell>();
            preview.transform.SetParent(collection.transform, false);
            Set(collection, "panelPreviewCell", preview);
            AssetsOf(RewardsPanel<KittyCardsPanel>().gameObject);

            // The inventory's cards tab (Constants.InventoryCategory.Cards), one cell a card.
            var inventory = RewardsPanel<InventoryPanel>();
            Get<WatchVideoCamera>(inventory, "watchAdButton").gameObject.AddComponent<KittyButton>();
            var cards = ScriptableObject.CreateInstance<InventoryPanelCardsContainer>();
            Set(cards, "cellPrefab", Prefab<InventoryCardCell>("CardCell").gameObject);
            var tabs = Get<System.Collections.Generic.List<InventoryShopPanelCategoryContainer>>(inventory, "containers");
            var tabButtons = Get<System.Collections.Generic.List<InventoryShopPanelCategoryButton>>(inventory, "categoryButtons");
            while (tabs.Count <= Constants.InventoryCategory.Cards) tabs.Add(null);
            while (tabButtons.Count <= Constants.InventoryCategory.Cards) tabButtons.Add(Prefab<InventoryShopPanelCategoryButton>("Tab" + tabButtons.Count));
            tabs[Constants.InventoryCategory.Cards] = cards;
            // Its hats tab (the second), one cell a hat owned.
            var hats = ScriptableObject.CreateInstance<InventoryPanelHatsContainer>();
            Set(hats, "cellPrefab", Prefab<InventoryHatCell>("HatCell").gameObject);
            tabs[1] = hats;
            // Its treats tab (Constants.InventoryCategory.Treats), one cell a treat.
            var treats = ScriptableObject.CreateInstance<InventoryPanelTreatsContainer>();
            Set(treats, "cellPrefab", Prefab<InventoryTreatsCell>("TreatsCell").gameObject);
            tabs[Constants.InventoryCategory.Treats] = treats;
        }

        static T RewardsPanel<T>() where T : Panel
        {
            return sleeping.Select(g => g.GetComponent<PanelManager>()).First(p => p != null).GetComponentInChildren<T>(true);
        }

        static Transform[] RewardsSlots(Transform parent, int count)
        {
            return Enumerable.Range(0, count).Select(i =>
            {
                var slot = new GameObject("Slot" + i).transform;
                slot.SetParent(parent, false);
                return slot;
            }).ToArray();
        }

        static object RewardsField(object target, string field)
        {
            return target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
        }
    }
}
