/*
 * Request body holding only the client's version, passed in at construction, like the manifest
 * request.
 */
#region — MKRequestConfig MK.Networking
namespace TorvaRa.Networking
{
	public class MKRequestConfig : MKRequestBody
	{
		public int clientVersion;

		public MKRequestConfig(int clientVersion)
		{
			this.clientVersion = clientVersion;
		}
	}
}
#endregion
