/*
 * A list of bundle entries, each a bundle name with a hash and a CRC, read by position or by name;
 * its version is exposed through IVersioned.
 */
using System;

namespace TorvaRa.Networking.AssetBundles
{
	public class MKBundleManifest : IVersioned
	{
		public class ManifestEntry
		{
			public string bundle;
			public string hash;
			public uint crc;
		}

		public int version;
		public string buildVersion;
		public ManifestEntry[] entries = new ManifestEntry[0];

		public int Version => version;

		public int Length => entries.Length;

		public ManifestEntry this[int index] => entries[index];

		/// <summary>
		/// Finds the first entry whose name matches, or null if none does; Contains relies on that
		/// null.
		/// </summary>
		public ManifestEntry this[string bundle] => Array.Find(entries, entry => entry.bundle == bundle);

		public bool Contains(string bundle)
		{
			return this[bundle] != null;
		}
	}
}
