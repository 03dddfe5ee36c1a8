using System.Collections.Generic;

namespace TorvaRa.Networking.UserData
{
	// Changed values and deleted keys since the last server save; with fullReplace the server
	// replaces all its data with changes.
	public class MKRequestUserDataChanges : MKRequestBody
	{
		public MKUserDataCollection changes = new MKUserDataCollection();
		public List<string> deleteKeys = new List<string>();
		public int clientVersion;
		public bool fullReplace;

		public void ClearAll()
		{
			changes = new MKUserDataCollection();
			deleteKeys = new List<string>();
			fullReplace = false;
		}

		// Applies the newer set over this one, so its values and deletes win; a newer full
		// replace drops everything held here.
		public void Merge(MKRequestUserDataChanges newer)
		{
			if (newer.fullReplace)
			{
				ClearAll();
				fullReplace = true;
			}

			foreach (var pair in newer.changes.integers)
			{
				changes.SetInt(pair.Key, pair.Value);
				deleteKeys.Remove(pair.Key);
			}

			foreach (var pair in newer.changes.floats)
			{
				changes.SetFloat(pair.Key, pair.Value);
				deleteKeys.Remove(pair.Key);
			}

			foreach (var pair in newer.changes.strings)
			{
				changes.SetString(pair.Key, pair.Value);
				deleteKeys.Remove(pair.Key);
			}

			foreach (string key in newer.deleteKeys)
			{
				changes.integers.Remove(key);
				changes.floats.Remove(key);
				changes.strings.Remove(key);

				if (!deleteKeys.Contains(key))
					deleteKeys.Add(key);
			}
		}
	}
}
