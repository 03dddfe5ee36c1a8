/*
 * Three dictionaries keyed by name, one per value type, with getters that fall back to a given
 * default and setters that add or overwrite. A key can sit in more than one dictionary at once,
 * because no setter clears the other two.
 */
using System.Collections.Generic;

namespace TorvaRa.Networking.UserData
{
	public class MKUserDataCollection
	{
		public Dictionary<string, int> integers = new Dictionary<string, int>();
		public Dictionary<string, float> floats = new Dictionary<string, float>();
		public Dictionary<string, string> strings = new Dictionary<string, string>();

		/// <summary>
		/// Counts entries across all three dictionaries, so a key stored as both an int and a
		/// string counts twice.
		/// </summary>
		public int TotalPrefs => integers.Count + floats.Count + strings.Count;

		/// <summary>
		/// True if the key is in any of the three, whatever its type.
		/// </summary>
		public bool HasKey(string key)
		{
			return integers.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key);
		}

		public int GetInt(string key, int defaultValue)
		{
			return integers.TryGetValue(key, out int value) ? value : defaultValue;
		}

		public float GetFloat(string key, float defaultValue)
		{
			return floats.TryGetValue(key, out float value) ? value : defaultValue;
		}

		public string GetString(string key, string defaultValue = "")
		{
			return strings.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public void SetInt(string key, int value)
		{
			integers[key] = value;
		}

		public void SetFloat(string key, float value)
		{
			floats[key] = value;
		}

		public void SetString(string key, string value)
		{
			strings[key] = value;
		}
	}
}
