/*
 * Fills FriendHouseData with a friend's furniture, grouped per room, and their cat collection,
 * then loads scene index 2. The data is read from two serialized test TextAssets, not fetched
 * using the passed ID. Parsing runs inside a coroutine on this component after a two-second
 * real-time wait.
 */
using Facebook.MiniJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FriendHouseLoader : MonoBehaviour
{
    public static FriendHouseLoader Instance { get; private set; }

    [SerializeField]
    TextAsset friendCatTest;
    [SerializeField]
    TextAsset friendRoomsTest;

    void Awake()
    {
        Instance = this;
    }

    public void LoadFriendData(string facebookID)
    {
        StartCoroutine(LoadDataIE());
    }

    IEnumerator LoadDataIE()
    {
        yield return new WaitForSecondsRealtime(2f);

        // The dictionary is replaced before parsing, so rooms from an earlier load are dropped. A
        // duplicate roomId in the JSON makes Add throw.
        FriendHouseData.FriendFurniture = new Dictionary<string, List<FurnitureAttributes>>();

        Dictionary<string, object> friendsFurnitureDict = Json.Deserialize(friendRoomsTest.ToString()) as Dictionary<string, object>;

        List<object> rooms = (List<object>)friendsFurnitureDict["Rooms"];

        foreach (var room in rooms)
        {
            var itemsDict = ((Dictionary<string, object>)room)["Items"];
            string json = Json.Serialize(itemsDict);
            string roomId = (string)((Dictionary<string, object>)room)["roomId"];
            // Each room's item array is serialized back to JSON and wrapped in an object under an
            // Items key before it is handed to JsonHelper.FromJson.
            FriendHouseData.FriendFurniture.Add(roomId, new List<FurnitureAttributes>(JsonHelper.FromJson<FurnitureAttributes>("{\"Items\":" + json + "}")));
        }

        FriendHouseData.FriendCatCollection = new List<CustomKittyAttributes>(JsonHelper.FromJson<CustomKittyAttributes>(friendCatTest.ToString()));

        LoadDataComplete();
    }

    void LoadDataComplete()
    {
        SceneManager.LoadScene(2);
    }
}
