using System;
using System.Collections.Generic;
using System.Globalization;

namespace TorvaRa
{
    // The game's analytics events, sent as Unity Analytics custom events.
    public static class MKAnalytics
    {
        public static void ReportKittyEvent(string eventName, Dictionary<string, object> parameters = null)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, parameters);
        }

        // The player's age in sessions and in days played, kept with the player's saved data.
        // The first read in a run counts that run as a session, and today as a day played if it
        // is a new day.
        public static class SessionManager
        {
            const string SESSION_COUNT_KEY = "MKAnalytics_SessionCount";
            const string DAYS_PLAYED_KEY = "MKAnalytics_DaysPlayed";
            const string LAST_DAY_PLAYED_KEY = "MKAnalytics_LastDayPlayed";

            static SessionManager()
            {
                MKPlayerPrefs.SetInt(SESSION_COUNT_KEY, MKPlayerPrefs.GetInt(SESSION_COUNT_KEY) + 1);

                string today = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (MKPlayerPrefs.GetString(LAST_DAY_PLAYED_KEY) != today)
                {
                    MKPlayerPrefs.SetString(LAST_DAY_PLAYED_KEY, today);
                    MKPlayerPrefs.SetInt(DAYS_PLAYED_KEY, MKPlayerPrefs.GetInt(DAYS_PLAYED_KEY) + 1);
                }
            }

            public static int SessionCount
            {
                get { return MKPlayerPrefs.GetInt(SESSION_COUNT_KEY); }
            }

            public static int DaysPlayed
            {
                get { return MKPlayerPrefs.GetInt(DAYS_PLAYED_KEY); }
            }
        }
    }
}
