/*
 * Keeps the player's GDPR acceptance flag both in memory and in player prefs under a single key.
 * The flag is loaded on Awake, and the object survives scene loads.
 */
using UnityEngine;
using TorvaRa;

public class GDPR : Singleton<GDPR>
{
    const string gdprPrefsKey = "PlayerManager_GDPR";

    public bool AcceptedGdpr { get; set; }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        LoadGDPR();
    }

    /// <summary>
    /// Loads the GDPR flag
    /// </summary>
    public bool LoadGDPR()
    {
        AcceptedGdpr = MKPlayerPrefs.GetBool(gdprPrefsKey, false);

        return AcceptedGdpr;
    }

    /// <summary>
    /// Saves GDPR flag
    /// </summary>
    /// <param name="accept"></param>
    public void SaveGDPR(bool accept)
    {
        AcceptedGdpr = accept;

        MKPlayerPrefs.SetBool(gdprPrefsKey, accept);
        // The prefs are saved straight after the value is set, so the choice is written without
        // waiting for some later save.
        MKPlayerPrefs.Save(true);
    }
}
