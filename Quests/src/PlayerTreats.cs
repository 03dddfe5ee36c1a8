/*
 * Stores the player's treat counts as a JSON array in player prefs. LoadTreats must run first.
 * With no saved key it creates a Treat for each entry the TreatsManager lists, starting each at 5,
 * and saves. Otherwise it restores the saved array. UpdateTreat passes the amount to the matching
 * Treat and saves.
 */
using System.Collections.Generic;
using TorvaRa;
using System.Linq;
using UnityEngine;

public class PlayerTreats : MonoBehaviour
{
    public static PlayerTreats Instance
    {
        get;
        private set;
    }

    const string prefsKey = "PlayerTreats_Collection";

    [SerializeField]
    private List<Treat> treatsCollection;

    public List<Treat> TreatsCollection { get { return treatsCollection; } }

    public TreatItem SelectedTreat { get; set; }

    private void Awake()
    {
        if (Instance != null)
        {
            return;
        }
        Instance = this;
    }

    public void LoadTreats()
    {
        treatsCollection = new List<Treat>();

        if (!MKPlayerPrefs.HasKey(prefsKey))
        {
            foreach (var location in TreatsManager.Instance.Treats)
            {
                Treat treat = new Treat(location.TreatId, 5);
                treatsCollection.Add(treat);
            }

            SaveTreats();
        }
        else
        {
            string save = MKPlayerPrefs.GetString(prefsKey, string.Empty);
            // The loaded array is used as is; no entries are added from the manager's list.
            treatsCollection = new List<Treat>(JsonHelper.FromJson<Treat>(save));
        }
    }

    public void SaveTreats()
    {
        string save = JsonHelper.ToJson(treatsCollection.ToArray());

        MKPlayerPrefs.SetString(prefsKey, save);
        MKPlayerPrefs.Save();
    }

    public Treat GetTreat(string name)
    {
        return treatsCollection.FirstOrDefault(x=>x.name == name);
    }

    public void UpdateTreat(string name, int amount)
    {
        Treat treat = treatsCollection.FirstOrDefault(x=>x.name == name);
        // An unknown name is ignored and nothing is saved.
        if (treat == null)
        {
            return;
        }

        treat.UpdateAmount(amount);
        SaveTreats();
    }
}
