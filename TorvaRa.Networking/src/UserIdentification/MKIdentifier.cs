namespace TorvaRa.Networking.UserIdentification
{
	// One id of a user on one platform; userId names the user it belongs to, when known.
	public class MKIdentifier
	{
		public UserDataSyncServiceIdType type;
		public string id;
		public string userId;
	}
}
