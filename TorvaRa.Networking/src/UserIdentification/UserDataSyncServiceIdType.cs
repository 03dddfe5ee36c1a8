namespace TorvaRa.Networking.UserIdentification
{
	// OriginalDevice and MKNet are the library's own ids; the rest are third-party platforms.
	public enum UserDataSyncServiceIdType
	{
		OriginalDevice,
		MKNet,
		Facebook
	}
}
