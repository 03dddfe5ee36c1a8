#region — MKResponseData MK.Networking
namespace TorvaRa.Networking
{
	// Envelope of every reply; responseData is a JSON string holding the reply's own JSON.
	public class MKResponseData
	{
		public long serverTimestamp;
		public object responseData;
	}
}
#endregion
