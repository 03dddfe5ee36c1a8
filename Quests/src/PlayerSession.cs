/*
 * Collects XP and currency totals by source over a session and reports them as analytics events.
 * PlayerLevel.AddXP feeds XPGained, while CurrencyGained takes free-form source strings. When the
 * app pauses, the totals are logged and sent as session_end. On resume the timer and counters
 * reset and session_start is sent.
 */
using UnityEngine;
using System.Collections.Generic;
using TorvaRa;
using System;

public class PlayerSession : MonoBehaviour
{
	public static PlayerSession Instance
	{
		get;
		private set;
    }

    private Dictionary<string, int> xpGainedByType = new Dictionary<string, int>();
    private Dictionary<string, int> currencyGainedByType = new Dictionary<string, int>();
    private DateTime sessionStartTime;

    private void Awake()
	{
		if (Instance != null)
		{
			return;
		}
		Instance = this;
        sessionStartTime = DateTime.Now;
        // Seeding every XPSources name with 0 lets XPGained add without a missing key, and the
        // report lists every source even at zero.
        foreach (PlayerLevel.XPSources source in Enum.GetValues(typeof(PlayerLevel.XPSources)))
        {
            xpGainedByType[source.ToString()] = 0;
        }
    }

    public void XPGained (PlayerLevel.XPSources source, int amount)
    {
        xpGainedByType[source.ToString()] += amount;
    }

    public void CurrencyGained (string source, int amount)
    {
        // Currency sources are not known ahead of time, so keys are created on first use.
        if (!currencyGainedByType.ContainsKey(source))
        {
            currencyGainedByType.Add(source, 0);
        }

        currencyGainedByType[source] += amount;
    }

    private void ReportSessionGains ()
    {
        // Elapsed seconds since the start or the last resume, rounded to the nearest whole second.
        int sessionTime = Mathf.RoundToInt((float)(DateTime.Now - sessionStartTime).TotalSeconds);
        int totalXP = 0;
        foreach (string key in xpGainedByType.Keys)
        {
            totalXP += xpGainedByType[key];
        }

        int coinsGained = 0;
        int gemsGained = 0;
        foreach (string key in currencyGainedByType.Keys)
        {
            // Sorted by substring: quest_coins adds to the coins total. A key holding both markers
            // counts twice, and one holding neither appears only in session_currency.
            if (key.Contains("_coins"))
            {
                coinsGained += currencyGainedByType[key];
            }

            if (key.Contains("_gems"))
            {
                gemsGained += currencyGainedByType[key];
            }
        }

        var parameters = new Dictionary<string, object>();
        parameters.Add("session_duration", sessionTime.ToString());
        parameters.Add("level_index", PlayerLevel.Instance.Level.Value);
        parameters.Add("session_xp", AnalyticsUtils.DictionaryToJsonString(xpGainedByType));
        parameters.Add("total_xp", totalXP);
        parameters.Add("session_currency", AnalyticsUtils.DictionaryToJsonString(currencyGainedByType));
        parameters.Add("total_coins", coinsGained);
        parameters.Add("total_gems", gemsGained);

        foreach (string key in parameters.Keys)
        {
            MKLog.Log(key + ": " + parameters[key].ToString(), "green");
        }

        MKAnalytics.ReportKittyEvent("session_end", parameters);
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            ReportSessionGains();
        }
        else
        {
            // XP keys are reset to 0 rather than removed, so they stay seeded for XPGained.
            sessionStartTime = DateTime.Now;
            foreach (PlayerLevel.XPSources source in Enum.GetValues(typeof(PlayerLevel.XPSources)))
            {
                xpGainedByType[source.ToString()] = 0;
            }
            currencyGainedByType.Clear();

            var parameters = new Dictionary<string, object>();
            parameters.Add("level_index", PlayerLevel.Instance.Level.Value);
            MKAnalytics.ReportKittyEvent("session_start", parameters);
        }
        
    }
}
