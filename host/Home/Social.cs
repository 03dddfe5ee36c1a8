// The friends panels' scene objects: the friend rows, the two tabs, and the loader of a friend's house
// with the friend's data that the scene holds as text assets.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeSocial()
        {
            var panels = Scene<PanelManager>();
            var connect = panels.GetComponentInChildren<FriendsConnectPanel>(true);
            Set(connect, "friendItemPrefab", Prefab<FacebookFriendCell>("FriendItem").gameObject);

            var friends = panels.GetComponentInChildren<FriendsPanel>(true);
            Set(friends, "friendCellPrefab", Prefab<FacebookFriendCell>("FriendCell"));
            var tabs = Get<List<FriendsTabButton>>(friends, "tabs");
            foreach (string name in new[] { "FriendsTab", "InviteTab" })
            {
                var tab = new GameObject(name).AddComponent<FriendsTabButton>();
                tab.transform.SetParent(friends.transform, false);
                tabs.Add(tab);
            }

            var loader = Add<FriendHouseLoader>();
            Set(loader, "friendCatTest", Resources.Load<TextAsset>("FriendHouse/Cats"));
            Set(loader, "friendRoomsTest", Resources.Load<TextAsset>("FriendHouse/Rooms"));
        }
    }
}
