// The Home scene's house: the cameras, the rooms with their nodes, and the prefabs that the scene instantiates
// (a kitty, its rigs, a piece of furniture, the room badges), kept under an inactive holder so that they never wake.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using Object = UnityEngine.Object;

namespace Host
{
    public partial class GameHost
    {
        static Transform prefabs;
        // The house's rooms and where each stands; the toy home has a toy room for each.
        static readonly (string number, float x)[] houseRooms = { ("R01", 0f), ("R02", 12f), ("FY02", 24f) };

        static void BuildHomeHouse()
        {
            prefabs = new GameObject("Prefabs").transform;
            prefabs.gameObject.SetActive(false);

            foreach (GameObject manager in sleeping) AssetsOf(manager);

            var camera = Scene<MasterCamera>();
            Get<Camera>(camera, "mainCam").gameObject.tag = "MainCamera";
            Get<Camera>(camera, "uiCam").gameObject.name = "UICamera";

            var kitty = Prefab<KittyController>("Kitty");
            kitty.gameObject.AddComponent<DragKitty>();
            kitty.gameObject.AddComponent<BoxCollider>(); // where a tap or a drag hits the cat
            Node(kitty.transform, "CatCamera");
            AssetsOf(kitty.gameObject);
            // Each menu over a cat draws on a world-space canvas of its own.
            foreach (string menu in new[] { "catMenuPrefab", "hatMenuPrefab", "treatsMenuPrefab" })
                new GameObject("Canvas").AddComponent<Canvas>().transform.SetParent(Get<Component>(kitty, menu).transform, false);
            Set(Scene<KittyGenerator>(), "kittyPrefab", kitty.gameObject);
            foreach (KittyItem item in Scene<KittyManager>().Kitties) Set(item, "rig", kitty.gameObject);

            // The cat's controller: the states whose behaviours report back, eating a treat and playing on each piece of furniture.
            var animator = kitty.GetComponent<Animator>();
            animator.AddState("Treat", 3f, ScriptableObject.CreateInstance<KittyTreatAnimBehaviour>(), ScriptableObject.CreateInstance<KittyTreatExitAnimBehaviour>(), ScriptableObject.CreateInstance<KittyTreatCompleteBehaviour>());

            var items = Scene<ItemManager>();
            foreach (var (id, trigger) in new[] { ("00001a", "Sofa"), ("00002a", "Lamp") })
            {
                var furniture = Prefab<FurnitureItem>("Furniture");
                Set(furniture, "furnitureBuffer", furniture.gameObject.AddComponent<BoxCollider>());
                Set(furniture, "interactionTrigger", trigger);
                animator.AddState(trigger, 5f, ScriptableObject.CreateInstance<KittyFurnitureAnimBehaviour>());
                var item = Resources.Load<ShopFurnitureItem>("Furniture/" + id);
                Set(item, "furniturePrefab", furniture);
                items.ShopItems.Add(item);
            }

            EngineLoop.Prefabs["Prefabs/TreeParticles"] = Prefab<ParticleSystem>("TreeParticles").gameObject;

            // The yard's trees, where the yard rewards hang.
            Transform trees = Get<Transform>(Scene<TreeRewardsManager>(), "externalTreesParent");
            for (int i = 0; i < 6; i++)
            {
                var tree = new GameObject("Tree_Forest_" + i).AddComponent<TreeReward>();
                tree.transform.SetParent(trees, false);
                tree.transform.position = new Vector3(-20f, 0f, 4f * i);
            }

            // The map's chest popup has a cell for each of the five chests.
            var chests = Get<ChestRewardsPopup>(Scene<PanelManager>().GetComponentInChildren<MapPanel>(true), "chestRewardsPopup");
            for (int i = 0; i < 5; i++) Get<System.Collections.Generic.List<ChestCell>>(chests, "cells").Add(Prefab<ChestCell>("ChestCell"));
            foreach (ChestCell cell in Get<System.Collections.Generic.List<ChestCell>>(chests, "cells")) cell.transform.SetParent(chests.transform, false);

            var badge = Prefab<RenovateInfo>("RenovateInfo").gameObject;
            var house = Scene<HouseController>();
            Transform rooms = Get<Transform>(house, "roomTransform");
            Set(house, "itemPlacement", house.gameObject.AddComponent<ItemPlacement>());
            foreach (var (number, x) in houseRooms)
            {
                var room = Room(rooms, number, x);
                Set(room, "renovateInfoPrefab", badge);
                AssetsOf(room.gameObject);
                Get<RoomSelectionOverlay>(room, "roomSelectionOverlay").gameObject.AddComponent<MeshRenderer>();
                room.RoomInfoPanel.gameObject.AddComponent<Canvas>();
                room.RoomInfoPanel.gameObject.SetActive(false);
                Set(room.RoomInfoPanel, "room", room);
                room.gameObject.SetActive(true);
            }
        }

        // A room of the house, asleep until the caller has set its parts.
        static RoomManager Room(Transform rooms, string number, float x)
        {
            var go = new GameObject(number);
            go.SetActive(false);
            go.transform.SetParent(rooms, false);
            go.transform.position = new Vector3(x, 0f, 0f);
            var room = go.AddComponent<RoomManager>();
            Set(room, "roomNumber", number);
            Set(room, "roomSize", new Vector2(10f, 10f));
            Set(room, "keepsake", null);
            return room;
        }

        // A reference to a prefab is an asset, not an object of the scene.
        static void AssetsOf(GameObject owner)
        {
            foreach (MonoBehaviour component in owner.GetComponents<MonoBehaviour>())
            {
                foreach (FieldInfo field in Fields(component.GetType()).Where(f => f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    object value = field.GetValue(component);
                    GameObject go = value as GameObject ?? (value as Component)?.gameObject;
                    if (go != null && go.transform.parent == owner.transform) go.transform.SetParent(prefabs, false);
                }
            }
        }

        // A component of the scene not yet woken.
        static T Scene<T>() where T : Component
        {
            return sleeping.Select(g => g.GetComponent<T>()).First(c => c != null);
        }

        static T Prefab<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(prefabs, false);
            return go.AddComponent<T>();
        }

        static CameraNode Node(Transform parent, string name)
        {
            var node = new GameObject(name).AddComponent<CameraNode>();
            node.transform.SetParent(parent, false);
            return node;
        }

        static T Get<T>(object target, string field) where T : class
        {
            return Fields(target.GetType()).First(f => f.Name == field).GetValue(target) as T;
        }

        static FieldInfo[] Fields(Type type)
        {
            return type.BaseType == null ? new FieldInfo[0] : type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Concat(Fields(type.BaseType)).ToArray();
        }
    }
}
