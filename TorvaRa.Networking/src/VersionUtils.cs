#region — VersionUtils MK.Networking
namespace TorvaRa.Networking
{
	public static class VersionUtils
	{
		// Reduces a version to "major.minor.patch" of the leading digits of each part, so "1.4b" becomes "1.4.0".
		public static string GetSafeVersionString(string version)
		{
			int[] parts = new int[3];
			string[] split = (version ?? string.Empty).Split('.');

			for (int i = 0; i < parts.Length && i < split.Length; i++)
			{
				int digits = 0;
				while (digits < split[i].Length && char.IsDigit(split[i][digits]))
					digits++;

				int.TryParse(split[i].Substring(0, digits), out parts[i]);
			}

			return string.Join(".", parts);
		}

		// Packs the safe version into one comparable number: "1.4.2" becomes 1004002.
		public static int GetVersionInteger(string version)
		{
			string[] parts = GetSafeVersionString(version).Split('.');
			return int.Parse(parts[0]) * 1000000 + int.Parse(parts[1]) * 1000 + int.Parse(parts[2]);
		}
	}
}
#endregion
