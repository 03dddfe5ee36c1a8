using System;
using UnityEngine;
using TorvaRa.Networking.UserData;

namespace TorvaRa.Networking.UserData
{
	/// <summary>
	/// This is a class designed to help along the upgrade from using normal PlayerPrefs over to using MKUserData preferences so they
	/// are cloud backed up with a server account and loaded/saved for the user.
	/// </summary>
	public static class PrefsPorter
	{
		//-------------------------------------------------
		// RECOVER KEYS
		public static void RecoverPreferenceKey(string key, Type type)
		{
			// bool is stored as an int to match SetBool; any type other than int, bool or float is
			// treated as a string.
			if(type == typeof(bool) || type == typeof(int))
				RecoverPreferenceKey(key, MKUserData.ValueTypes.Int);
			else if(type == typeof(float))
				RecoverPreferenceKey(key, MKUserData.ValueTypes.Float);
			else
				RecoverPreferenceKey(key, MKUserData.ValueTypes.String);
		}

		public static void RecoverPreferenceKey(string key, MKUserData.ValueTypes type)
		{
			// Only keys that already exist in PlayerPrefs are adopted, so the value read below is
			// always real and never a default.
			if (!PlayerPrefs.HasKey(key))
				return;

			switch(type)
			{
				case MKUserData.ValueTypes.Int:
					// Goes through the wrapper so the key becomes tracked and queued for upload;
					// an already tracked key with the same value is not queued again.
					MKUserData.SetInt(key, PlayerPrefs.GetInt(key));
					break;

				case MKUserData.ValueTypes.Float:
					MKUserData.SetFloat(key, PlayerPrefs.GetFloat(key));
					break;

				case MKUserData.ValueTypes.String:
					MKUserData.SetString(key, PlayerPrefs.GetString(key));
					break;
			}
		}
	}
}
