namespace TorvaRa.Networking.UserData
{
	// serverData is null after an accepted save or when the server holds no data; otherwise it
	// is the server's full data, which the client treats as a conflict.
	public class MKUserDataResponse
	{
		public int serverVersion;
		public MKUserDataCollection serverData;
	}
}
