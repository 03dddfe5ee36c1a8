// The economy's scene data: the level table that the PlayerManager object's PlayerLevel holds, and what each room's
// RoomUnlock asks for its renovation (Resources/Rooms/<room>.json), the renovation's hardware cell a prefab. Runs after the house is built.
using UnityEngine;

namespace Host
{
    public partial class GameHost
    {
        static void BuildHomeRenovation()
        {
            foreach (GameObject gameObject in sleeping)
            {
                var level = gameObject.GetComponent<PlayerLevel>();
                if (level) JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("PlayerLevel").text, level);
                foreach (RenovatePanel panel in gameObject.GetComponentsInChildren<RenovatePanel>(true)) AssetsOf(panel.gameObject);
                foreach (RoomManager room in gameObject.GetComponentsInChildren<RoomManager>(true))
                {
                    var data = Resources.Load<TextAsset>("Rooms/" + room.RoomNumber);
                    if (data != null) JsonUtility.FromJsonOverwrite(data.text, room.GetComponent<RoomUnlock>());
                }
            }
        }
    }
}
