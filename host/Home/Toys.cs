// Scene 3, the toy home: the cat catalogue and generator, a camera, the panel whose exit goes home, and the
// toy interaction manager with a toy room for each room of the house and the laser pointer. The launcher
// that loads it, and the toy catalogue with its panel, live in Home.
using System.Linq;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeToys()
        {
            Add<ToyInteractionLauncher>();
            Scene<ToysManager>().Toys.Add(Resources.Load<ToyItem>("Toys/TOY0001"));
            var panel = Scene<PanelManager>().GetComponentInChildren<ToyPanel>(true);
            Set(panel, "toyCellPrefab", Prefab<ToyCell>("ToyCell"));
            var scroll = new GameObject("Scroll").transform;
            scroll.SetParent(panel.transform, false);
            Set(panel, "scrollParent", scroll);
        }

        static void BuildToyHome()
        {
            prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);

            var camera = Add<Camera>();
            camera.gameObject.tag = "MainCamera";

            AddKitties();
            Add<ToyUIPanel>();

            var laser = Prefab<ToyInteractionLaserPointer>("LaserPointer");
            foreach (string part in new[] { "cameraPos", "laser", "kittySpawnPoint" })
            {
                var node = new GameObject(part).transform;
                node.SetParent(laser.transform, false);
                Fields(laser.GetType()).First(f => f.Name == part).SetValue(laser, node);
            }
            Set(laser, "laserClampRadius", 3f);

            var manager = Add<ToyInteractionManager>();
            var items = (System.Array)Get<object>(manager, "toyInteractions");
            var itemType = items.GetType().GetElementType();
            var entry = System.Activator.CreateInstance(itemType);
            itemType.GetField("toyInteractionPrefab").SetValue(entry, laser.gameObject);
            itemType.GetField("type").SetValue(entry, ToyInteractionManager.ToyInteractionTypes.LaserPointer);
            var array = System.Array.CreateInstance(itemType, 1);
            array.SetValue(entry, 0);
            Set(manager, "toyInteractions", array);

            var rooms = Get<System.Collections.Generic.List<ToyRoom>>(manager, "toyRooms");
            foreach (var (number, _) in houseRooms)
            {
                var room = Add<ToyRoom>();
                room.gameObject.name = number;
                Set(room, "roomId", number);
                var spawn = new GameObject("InteractionSpawnPoint").transform;
                spawn.SetParent(room.transform, false);
                Set(room, "interactionSpawnPoint", spawn);
                rooms.Add(room);
            }
            Wake();
        }
    }
}
