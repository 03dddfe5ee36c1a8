/*
 * Request body with only the client's version, like the other version-carrying requests.
 */
namespace TorvaRa.Networking.UserData
{
	public class MKRequestUserDataLoad : MKRequestBody
	{
		public int clientVersion;

		public MKRequestUserDataLoad(int clientVersion)
		{
			this.clientVersion = clientVersion;
		}
	}
}
