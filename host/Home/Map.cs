// The map under its panel: a MapLocation for each of the LocationManager's locations (Resources/Locations/<Name>.json),
// each with anchors for the cats exploring there, the zoomed view of a location, and the panels that send a cat out
// (the menu over a cat, the HUD's map button, the cat selection, the lure rows) or greet it back.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeMap()
        {
            var map = Scene<PanelManager>().GetComponentInChildren<MapPanel>(true);
            var manager = map.MapManager;

            var zoomed = new GameObject("ZoomedView");
            zoomed.SetActive(false);
            zoomed.transform.SetParent(map.transform, false);
            var view = zoomed.AddComponent<MapZoomedView>();
            AssetsOf(zoomed);
            // Each list of findables stands in a section of its own, shown or hidden whole.
            foreach (string field in new[] { "rareCatsContainer", "furnitureContainer", "hatContainer", "chestsContainer" })
            {
                var section = new GameObject(field + "Section").transform;
                section.SetParent(zoomed.transform, false);
                Get<Transform>(view, field).SetParent(section, false);
            }
            Get<MapFindableCell>(view, "mapFindableCellPrefab").gameObject.AddComponent<Image>();
            Set(view, "kittyIconPrefab", Prefab<MapKittyIcon>("MapKittyIcon").gameObject);
            Set(manager, "zoomedLocation", view);
            Set(map, "zoomedView", zoomed.transform);

            // The event's findables, listed over the map.
            var findables = new GameObject("FindableItemsPanel");
            findables.SetActive(false);
            findables.transform.SetParent(map.transform, false);
            var list = findables.AddComponent<FindableItemsPanel>();
            AssetsOf(findables);
            Get<MapFindableCell>(list, "mapFindableCellPrefab").gameObject.AddComponent<Image>();
            Set(map, "findableItemsPanel", list);
            // The event's panel over the map is a button.
            map.EventsPanel.gameObject.AddComponent<KittyButton>();
            // The island map and its way back stay hidden until the island is shown (MapPanel.OnMysteryIsland).
            map.IslandMap.gameObject.SetActive(false);
            Get<KittyButton>(map, "returnToMapButton").gameObject.SetActive(false);

            // The HUD's primary buttons, in the order of HUDPanel.Buttons.
            var hud = Scene<PanelManager>().GetComponentInChildren<HUDPanel>(true);
            var buttons = Get<List<KittyButton>>(hud, "buttons");
            for (int i = buttons.Count; i < 4; i++)
            {
                var button = new GameObject(((HUDPanel.Buttons)i).ToString()).AddComponent<KittyButton>();
                button.transform.SetParent(hud.transform, false);
                buttons.Add(button);
            }

            // The menu over a cat plays its closing.
            var menu = Get<CatMenu>(Get<GameObject>(Scene<KittyGenerator>(), "kittyPrefab").GetComponent<KittyController>(), "catMenuPrefab");
            if (!menu.GetComponent<Animator>()) menu.gameObject.AddComponent<Animator>();

            // The cat list scrolls: a scroll rect over a viewport over the cells.
            var select = Scene<PanelManager>().GetComponentInChildren<CatSelectionPanel>(true);
            var scroll = new GameObject("Scroll").AddComponent<ScrollRect>().transform;
            scroll.SetParent(select.transform, false);
            var viewport = new GameObject("Viewport").transform;
            viewport.SetParent(scroll, false);
            Get<Transform>(select, "catListScrollParent").SetParent(viewport, false);

            AssetsOf(select.gameObject);
            AssetsOf(Scene<PanelManager>().GetComponentInChildren<ExplorationPanel>(true).gameObject);

            // A lure row for each fish, in the order of LuresPanel.Fish.
            var lures = Scene<PanelManager>().GetComponentInChildren<LuresPanel>(true);
            AssetsOf(lures.gameObject);
            var cells = new LuresCell[4];
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i] = new GameObject(((LuresPanel.Fish)i).ToString()).AddComponent<LuresCell>();
                cells[i].transform.SetParent(lures.transform, false);
            }
            Set(lures, "luresCells", cells);

            foreach (LocationItem item in Scene<LocationManager>().Locations)
            {
                var go = new GameObject(item.Id);
                go.transform.SetParent(manager.transform, false);
                var location = go.AddComponent<MapLocation>();
                Set(location, "locationItem", item);
                // The icon on the map lists the cats there; only the zoomed view's icons have an ad button.
                Set(location.KittyIcon, "watchButton", null);
                var anchors = new RectTransform[3];
                for (int i = 0; i < anchors.Length; i++)
                {
                    anchors[i] = (RectTransform)new GameObject("Anchor" + i).transform;
                    anchors[i].SetParent(go.transform, false);
                }
                Set(location.MapZoomedAnchors, "kittyAnchors", anchors);
                // Its zone on the map is a button too.
                location.ZoneImage.gameObject.AddComponent<KittyButton>();
                Get<List<MapLocation>>(manager, "mapLocations").Add(location);
            }
        }
    }
}
