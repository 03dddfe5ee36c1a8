/*
 * Keeps one lure record per location, saved as a JSON array in player prefs under a single key.
 * LoadLures must run before GetLure or UpdateLure. On first run it creates a record for every
 * regular location; otherwise it restores the saved array. Both paths then append any missing
 * island locations and save. UpdateLure overwrites all five counts of the matching record and
 * saves right away.
 */
using System.Collections.Generic;
using TorvaRa;
using System.Linq;
using UnityEngine;

public class PlayerLures : MonoBehaviour
{
    public static PlayerLures Instance
    {
        get;
        private set;
    }

    const string prefsKey = "PlayerLures_Collection";

    [SerializeField]
    private List<Lures> luresCollection;

    public List<Lures> LuresCollection { get { return luresCollection; } }

    private void Awake()
    {
        if (Instance != null)
        {
            return;
        }
        Instance = this;
    }

    public void LoadLures()
    {
        // Starting from a new list keeps a repeated load from duplicating records.
        luresCollection = new List<Lures>();

        if (!MKPlayerPrefs.HasKey(prefsKey))
        {
            foreach (var location in LocationManager.Instance.Locations)
            {
                Lures lure = new Lures(location.Id);
                luresCollection.Add(lure);
            }

            AddIslandLocations();
            SaveLures();
        }
        else
        {
            string save = MKPlayerPrefs.GetString(prefsKey, string.Empty);
            luresCollection = new List<Lures>(JsonHelper.FromJson<Lures>(save));
            // Saving after the load stores any island records that were just added.
            AddIslandLocations();
            SaveLures();
        }
    }

    private void AddIslandLocations()
    {
        foreach (var item in LocationManager.Instance.IslandLocations)
        {
            // Matched by location id, so island records that already exist keep their counts.
            Lures lure = luresCollection.FirstOrDefault(x=>x.location == item.Id);
            if (lure == null)
            {
                luresCollection.Add(new Lures(item.Id));
            }
        }
    }

    public void SaveLures()
    {
        string save = JsonHelper.ToJson(luresCollection.ToArray());

        MKPlayerPrefs.SetString(prefsKey, save);
        MKPlayerPrefs.Save();
    }

    public Lures GetLure(string location)
    {
        return luresCollection.FirstOrDefault(x=>x.location == location);
    }

    public void UpdateLure(string location, int salmon, int tuna, int mackerel, int island, int candy)
    {
        Lures lure = luresCollection.FirstOrDefault(x=>x.location == location);

        // An unknown location is ignored and nothing is saved.
        if (lure == null)
        {
            return;
        }

        lure.salmon = salmon;
        lure.tuna = tuna;
        lure.mackerel = mackerel;
        lure.island = island;
        lure.candy = candy;

        SaveLures();
    }
}
