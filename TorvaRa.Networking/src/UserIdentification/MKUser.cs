/*
 * A user's id and name; CreateIdentifier stamps a new identifier of any type with this user's id.
 */
namespace TorvaRa.Networking.UserIdentification
{
	public class MKUser
	{
		public string userId;
		public string name;

		public MKIdentifier CreateIdentifier(UserDataSyncServiceIdType type, string id)
		{
			return new MKIdentifier()
			{
				type = type,
				id = id,
				userId = userId
			};
		}
	}
}
