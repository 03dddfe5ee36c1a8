/*
 * Request body of an action, with the identifier and the user it applies to.
 */
namespace TorvaRa.Networking.UserIdentification
{
	public class MKRequestUser : MKRequestBody
	{
		public UserDataSyncServiceAction action;
		public MKIdentifier identifier;
		public MKUser user;
	}
}
