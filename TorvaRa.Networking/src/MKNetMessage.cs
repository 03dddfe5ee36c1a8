/*
 * Wraps one request body, which may be any MKRequestBody subclass.
 */
#region — MKNetMessage MK.Networking
namespace TorvaRa.Networking
{
	public class MKNetMessage
	{
		public MKRequestBody body;
	}
}
#endregion
