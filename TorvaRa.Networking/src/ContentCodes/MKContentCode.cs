/*
 * Carries one field, json, a string for the caller to interpret.
 */
namespace TorvaRa.Networking.ContentCodes
{
	public class MKContentCode
	{
		public string json;
	}
}
