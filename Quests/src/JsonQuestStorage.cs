/*
 * Saves the quest dictionary as one JSON string in MKPlayerPrefs under the key given to the
 * constructor, and reads it back, returning an empty dictionary when nothing is stored.
 */
using System.Collections.Generic;
using TorvaRa;
using TorvaRa.Quests;
using Newtonsoft.Json;
using UnityEngine;

public class JsonQuestStorage : QuestSystem.IStorageAdapter
{
    /// <summary>
    /// Auto type handling writes a $type entry wherever the concrete class differs from the
    /// declared IQuest, which lets deserialization rebuild each concrete quest type.
    /// </summary>
    static JsonSerializerSettings SETTINGS = new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto
    };
    
    private string playerPrefsKey;

    public JsonQuestStorage(string playerPrefsKey)
    {
        this.playerPrefsKey = playerPrefsKey;
    }

    public Dictionary<long, IQuest> LoadQuests()
    {
        string json = MKPlayerPrefs.GetString(playerPrefsKey, string.Empty);

        if (string.IsNullOrEmpty(json))
        {
            return new Dictionary<long, IQuest>();
        }
        
        return JsonConvert.DeserializeObject<Dictionary<long, IQuest>>(json, SETTINGS);
    }

    public void SaveQuests(Dictionary<long, IQuest> quests)
    {
        string json = JsonConvert.SerializeObject(quests, SETTINGS);
        MKPlayerPrefs.SetString(playerPrefsKey, json);
    }
}
