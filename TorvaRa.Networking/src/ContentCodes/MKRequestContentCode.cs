/*
 * Request body carrying the one content code string passed to its constructor.
 */
namespace TorvaRa.Networking.ContentCodes
{
	public class MKRequestContentCode : MKRequestBody
	{
		public string contentCode;

		public MKRequestContentCode(string contentCode)
		{
			this.contentCode = contentCode;
		}
	}
}
