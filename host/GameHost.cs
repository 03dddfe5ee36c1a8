// Plays the Unity player's part: registers the scenes, builds each scene's objects, runs frames and takes taps.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Host
{
    public partial class GameHost
    {
        /// <summary>
        /// Each step of Wait advances the engine by this fixed amount, so Wait(1f) runs about
        /// thirty ticks, whatever the real time taken.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        /// <summary>
        /// The game's assembly; BuildHome, Tap and Convert look up the game's types in it by their
        /// plain names.
        /// </summary>
        static readonly Assembly Game = typeof(SplashScreenLoader).Assembly;

        // The scene singletons of Home, in the order that their objects stand in the scene.
        static readonly string[] HomeManagers =
        {
            "PlayerDataManager", "PlayerManager", "PlayerInventory", "PlayerSession", "MasterCamera",
            "AppsFlyerController", "FacebookManager", "SocialManager", "PurchaseManager", "Notifications", "LockdownManager",
            "KittyManager", "KittyGenerator", "KittySpawner", "CatLevelManager", "ItemManager", "HatManager", "HardwareManager",
            "TreatsManager", "LuresManager", "CandyManager", "ExplorationManager",
            "LocationManager", "SpecialEventManager", "KittyQuestManager", "StoryChainController",
            "StoryMomentManager", "CharacterManager", "KittyChestsManager", "KittyCardManager", "DailyRewardsManager",
            "LuckySpinManager", "PassiveRewardsManager", "TreeRewardsManager", "KeepsakesManager",
            "ScrapbookController", "KittyAdventuresManager", "ToysManager",
            "ToyInteractionManager", "RoomFurnitureLoader", "RoomSelectionManager", "PawManager", "ParticleStorms",
            "SpriteLookup", "HouseController",
        };

        public GameHost(string dataPath)
        {
            // Set before Start, so that everything the game saves or loads from the first frame on
            // uses dataPath.
            Application.persistentDataPath = dataPath;
        }

        public bool Quit { get; private set; }

        public void Start()
        {
            // The numbers are the scene indices that LoadScene and a loader's nextLevelToLoad
            // refer to; each build method runs when its scene is loaded.
            SceneManager.RegisterScene(0, "Splash", BuildSplash);
            SceneManager.RegisterScene(1, "Home", BuildHome);
            SceneManager.RegisterScene(2, "FriendHouse", BuildFriendHouse);
            SceneManager.RegisterScene(3, "ToyHome", BuildToyHome);
            SceneManager.RegisterScene(4, "DeleteAllData", BuildDeleteAllData);
            SceneManager.LoadScene(0);
            Wait(FrameTime);
        }

        public void Wait(float seconds)
        {
            // Each step first waits, for up to ten seconds, until no web request is in flight, and
            // then ticks the engine once.
            for (float t = 0f; t < seconds; t += FrameTime)
            {
                // The backend answers within a frame, as a near server would.
                SpinWait.SpinUntil(() => UnityWebRequest.InFlight == 0, 10000);
                EngineLoop.Tick(FrameTime);
            }
        }

        static void BuildSplash()
        {
            Add<SceneTransitionCanvas>();
            Add<GDPR>();
            var loader = Add<SplashScreenLoader>();
            // Index 1 is Home, as registered in Start.
            loader.nextLevelToLoad = 1;
            // Add(false) builds the panel's object inactive and keeps it out of sleeping, so Wake
            // leaves it hidden until the game shows it.
            Set(loader, "GDPRPanel", Add<GDPRPanel>(false));
            Set(loader, "StartPanel", Add<Animator>(false).gameObject);
            Set(loader, "mkNetLoader", Add<MKNetLoader>());
            Set(loader, "infoPanel", Add<InfoPanel>(false));
            // Wake comes last, so that every field is already set when the first Awake reads it.
            Wake();
        }

        /// <summary>
        /// The objects of the scene being built, still inactive; the Home parts find their
        /// components here through Scene&lt;T&gt;() before anything has woken.
        /// </summary>
        static readonly System.Collections.Generic.List<GameObject> sleeping = new System.Collections.Generic.List<GameObject>();

        // A scene object: a component on its own root GameObject, woken with the rest of the scene.
        static T Add<T>(bool active = true) where T : Component
        {
            return (T)Add(typeof(T), active);
        }

        static Component Add(Type type, bool active = true)
        {
            var gameObject = new GameObject(type.Name);
            // Deactivating before AddComponent keeps the component's Awake from running until
            // Wake.
            gameObject.SetActive(false);
            // An inactive object is never listed, so Wake never turns it on.
            if (active) sleeping.Add(gameObject);
            return gameObject.AddComponent(type);
        }

        // Wakes the scene's objects together, as a scene load does: every Awake, then every Start.
        static void Wake()
        {
            // Objects wake in the order they were added, so for Home the managers wake in the
            // order of HomeManagers; the list is then cleared, so the next scene starts building
            // from an empty list.
            foreach (GameObject gameObject in sleeping) gameObject.SetActive(true);
            sleeping.Clear();
        }

        // What the scene file would hold in a serialized field.
        static void Set(object target, string field, object value)
        {
            FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // If the field already holds a live component, its GameObject is destroyed before
            // being replaced, so the replaced object doesn't stay in the scene; an unknown field
            // name leaves info null and throws here.
            if (info.GetValue(target) is Component blank && blank) Object.DestroyImmediate(blank.gameObject);
            info.SetValue(target, value);
        }

        static void BuildHome()
        {
            foreach (string name in HomeManagers)
            {
                Type type = Game.GetType(name);
                // A name that the assembly doesn't hold is skipped rather than failing the scene.
                if (type == null) continue;
                var component = Add(type);
                var data = Resources.Load<TextAsset>(name);
                // A TextAsset named like the manager, if there is one, overwrites its serialized
                // fields before it wakes.
                if (data != null) JsonUtility.FromJsonOverwrite(data.text, component);
            }
            var panels = Add<PanelManager>();
            // Every concrete, non-generic Panel subclass gets an inactive child of its own under
            // the PanelManager; these children are never added to sleeping, so they stay hidden
            // after Wake.
            foreach (Type type in Game.GetTypes().Where(t => t.IsSubclassOf(typeof(Panel)) && !t.IsAbstract && !t.IsGenericType))
            {
                var panel = new GameObject(type.Name);
                panel.SetActive(false);
                panel.transform.SetParent(panels.transform);
                panel.AddComponent(type);
            }
            // The rest of the scene, a part a file: host/Home/*.cs, each a static BuildHome<Part>().
            foreach (MethodInfo part in typeof(GameHost).GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Where(m => m.Name.StartsWith("BuildHome") && m.Name != "BuildHome").OrderBy(m => m.Name))
            {
                // The parts run in order of their names, so a part that needs another's work must
                // sort after it, as BuildHomeStoreEventPack does after BuildHomeHouse.
                part.Invoke(null, null);
            }
            Wake();
        }

        // One tap a line: "Type.Method [args]", "type Type.field [text]" (what the player types into that input field),
        // "wait N" or "quit".
        public void Tap(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            if (words[0] == "quit") { Quit = true; return; }
            // The seconds are parsed with the invariant culture, so "wait 0.5" always means half a
            // second.
            if (words[0] == "wait") { Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); return; }
            // A lone "type" with no path is treated as an ordinary method path.
            bool typing = words[0] == "type" && words.Length > 1;
            string path = typing ? words[1] : words[0];
            int dot = path.LastIndexOf('.');
            // The path splits at its last dot: "MapPanel.OnMysteryIsland" gives the type MapPanel
            // and the member OnMysteryIsland; a path without a dot finds no type and ends in the
            // error below.
            Type type = dot > 0 ? Game.GetType(path.Substring(0, dot)) : null;
            // The first live object of that type is the one tapped.
            Object target = type == null ? null : Object.FindObjectsOfType(type).FirstOrDefault();
            if (typing)
            {
                FieldInfo field = target == null ? null : type.GetField(path.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field?.GetValue(target) is TMPro.TMP_InputField input)
                {
                    // The rest of the line, empty allowed, is the field's text.
                    string[] parts = line.TrimStart().Split(new[] { ' ' }, 3);
                    input.text = parts.Length > 2 ? parts[2] : "";
                    Wait(FrameTime);
                    return;
                }
            }
            // A method is matched by name and by a parameter count equal to the number of words
            // after the path; among several such overloads, the first one found is taken.
            MethodInfo method = target == null || typing ? null : type.GetMethods().FirstOrDefault(m => m.Name == path.Substring(dot + 1) && m.GetParameters().Length == words.Length - 1);
            if (method == null)
            {
                Debug.LogError("[Host] Nothing answers " + line);
                return;
            }
            // Each word is converted to the type of the parameter in its place.
            object[] args = method.GetParameters().Select((p, i) => Convert(words[i + 1], p.ParameterType)).ToArray();
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // As Unity does with a button's handler: the exception is logged and the game goes on.
                Debug.LogException(e.InnerException);
            }
            Wait(FrameTime);
        }

        static object Convert(string word, Type type)
        {
            // Enum names ignore case, a Type parameter is looked up by name in the game's
            // assembly, and anything else is converted with the invariant culture, so "1.5"
            // becomes the float 1.5.
            if (type.IsEnum) return Enum.Parse(type, word, true);
            if (type == typeof(Type)) return Game.GetType(word);
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }
    }
}
