/*
 * NotRegistered comes first, so it is the default of a fresh EmailStatus.
 */
namespace TorvaRa.Networking.EmailRegistration
{
	public enum EmailStatus
	{
		NotRegistered,
		Unverified,
		Verified
	}
}
