/*
 * Two server kinds; Default comes first, so it is the value of an unset field.
 */
#region — ServerType MK.Networking
namespace TorvaRa.Networking
{
	public enum ServerType
	{
		Default,
		IAPVerification
	}
}
#endregion
