/*
 * The action an MKRequestUser asks for; Existing is the default of a fresh request.
 */
namespace TorvaRa.Networking.UserIdentification
{
	public enum UserDataSyncServiceAction
	{
		Existing,
		Create,
		Assign,
		Reassign,
		Disconnect,
		Sync
	}
}
