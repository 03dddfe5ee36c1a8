using System.Runtime.CompilerServices;
using UnityEngine;
using TorvaRa.Networking.UserData;
using TorvaRa.Networking.UserIdentification;

namespace TorvaRa
{
    // The game's saved values. They are MKUserData's tracked preferences, so they are kept on
    // this device and copied to the player's MKNet account.
    public static class MKPlayerPrefs
    {
        // MKUserData reads its tracked keys on first use; Init makes that happen before the
        // managers read their values.
        public static void Init()
        {
            RuntimeHelpers.RunClassConstructor(typeof(MKUserData).TypeHandle);
        }

        // A key written straight to PlayerPrefs by the networking library (such as
        // "MKNet_UserID") counts too.
        public static bool HasKey(string key)
        {
            return MKUserData.HasKey(key) || PlayerPrefs.HasKey(key);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return MKUserData.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            MKUserData.SetInt(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return MKUserData.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            MKUserData.SetString(key, value);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return MKUserData.GetBool(key, defaultValue);
        }

        public static void SetBool(string key, bool value)
        {
            MKUserData.SetBool(key, value);
        }

        public static void DeleteKey(string key)
        {
            MKUserData.DeleteKey(key);
        }

        // Every Save writes the values to disk. saveToDisk marks the saves that matter (a new
        // cat, a purchase, a wipe): those also go to the server once a player is signed in and
        // no other save or conflict is in progress; otherwise they wait for the next such save.
        public static void Save(bool saveToDisk = false)
        {
            MKUserData.Save();

            if (saveToDisk && MKUserID.CurrentUser != null && MKUserData.conflictResolver != null
                && MKUserData.CurrentState == MKUserData.State.Idle)
            {
                MKUserData.SaveToServer();
            }
        }

        // Wipes the player's progress (every tracked key) and queues the deletes for the server;
        // the MKNet identity and device settings kept in plain PlayerPrefs stay.
        public static void ClearPrefs()
        {
            MKUserData.DeleteAll();
        }
    }
}
