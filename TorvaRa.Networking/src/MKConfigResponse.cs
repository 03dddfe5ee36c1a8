#region — MKConfigResponse MK.Networking
namespace TorvaRa.Networking
{
	public class MKConfigResponse : IVersioned
	{
		public int version;
		// JSON object of string keys to string values.
		public string config;

		public int Version => version;
	}
}
#endregion
