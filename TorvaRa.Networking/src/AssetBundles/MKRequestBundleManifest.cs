/*
 * A request body holding only the client's version, given at construction.
 */
namespace TorvaRa.Networking.AssetBundles
{
	public class MKRequestBundleManifest : MKRequestBody
	{
		public int clientVersion;

		public MKRequestBundleManifest(int clientVersion)
		{
			this.clientVersion = clientVersion;
		}
	}
}
