/*
 * Anything with an integer version, such as the config reply and the bundle manifest.
 */
#region — IVersioned MK.Networking
namespace TorvaRa.Networking
{
	public interface IVersioned
	{
		int Version { get; }
	}
}
#endregion
