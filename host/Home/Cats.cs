// The cats' panels as their prefabs hold them: each cell a panel instantiates is an asset, not a scene object.
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeCats()
        {
            var assets = new GameObject("CatPrefabs").transform;
            assets.gameObject.SetActive(false);
            Transform panels = sleeping.Select(g => g.GetComponent<PanelManager>()).First(p => p != null).transform;
            foreach (var (type, field) in new[] { ("ChooseCatPanel", "chooseCatPrefab"), ("ShopTreatsPanel", "shopTreatCellPrefab"), ("CollectionPanel", "collectionCellPrefab"), ("CollectionPanel", "collectionTabPrefab") })
            {
                Component panel = panels.Find(type).GetComponent(Game.GetType(type));
                var cell = (Component)panel.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel);
                cell.transform.SetParent(assets, false);
            }
            // The album's cells sit in the content of a scroll view (content, viewport, scroll rect).
            Transform content = Get<Transform>(panels.GetComponentInChildren<CollectionPanel>(true), "collectionScrollParent");
            var scroll = new GameObject("Scroll View").AddComponent<UnityEngine.UI.ScrollRect>().transform;
            scroll.SetParent(content.parent, false);
            var viewport = new GameObject("Viewport").transform;
            viewport.SetParent(scroll, false);
            content.SetParent(viewport, false);
            // A panel's cat preview holds the menus as prefabs, not as children that wake with the panel.
            foreach (KittyController cat in panels.GetComponentsInChildren<KittyController>(true))
                foreach (string menu in new[] { "catMenuPrefab", "hatMenuPrefab", "treatsMenuPrefab" })
                    Get<Component>(cat, menu).transform.SetParent(assets, false);
            // The treat shop pulses the count of the treat just bought.
            Component shop = panels.GetComponentInChildren<ShopTreatsPanel>(true);
            foreach (string count in new[] { "cookie", "cupcake", "jellyMice" }) Get<Transform>(shop, count).gameObject.AddComponent<Animator>();
            // The particles that a treat gives off as it is eaten.
            var particles = Prefab<ParticleSystem>("TreatParticles");
            TreatObject[] treatObjects = Scene<TreatsManager>().TreatObjects;
            for (int i = 0; i < treatObjects.Length; i++) treatObjects[i].particles = new[] { particles };
            // The point that a cat playing on furniture leaves it by for its treat.
            new GameObject("Treat_Entry").transform.SetParent(Get<GameObject>(Scene<TreatsManager>(), "treatsTransitionPoints").transform, false);
            // Each treat that a cat walks to and eats.
            foreach (string item in new[] { "Cookie", "Cupcake", "JellyMice" })
            {
                var treat = new GameObject(item).AddComponent<KittyTreat>();
                treat.transform.SetParent(assets, false);
                EngineLoop.Prefabs["Prefabs/Treats/" + item] = treat.gameObject;
            }
            // The generator names and describes each visitor from the name and bio lists.
            Set(Scene<KittyGenerator>(), "namesManager", Resources.Load<NamesManager>("NamesManager"));
            Set(Scene<KittyGenerator>(), "catBioManager", Resources.Load<CatBioManager>("CatBioManager"));
        }
    }
}
