/*
 * Which copy of the user data wins a conflict: this device's or the server's.
 */
namespace TorvaRa.Networking.UserData
{
	public enum ConflictResolutionType
	{
		Local,
		Remote
	}
}
