/*
 * A callback that receives only whether the operation succeeded, with no data.
 */
#region — SuccessFailDelegate MK.Networking
namespace TorvaRa.Networking
{
	public delegate void SuccessFailDelegate(bool success);
}
#endregion
