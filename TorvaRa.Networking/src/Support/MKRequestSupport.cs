/*
 * Request body of an email, a message and a MetaData of device details, each given to the
 * constructor.
 */
namespace TorvaRa.Networking.Support
{
	public class MKRequestSupport : MKRequestBody
	{
		public string email;
		public string message;
		public MetaData metaData;

		public MKRequestSupport(string email, string message, MetaData metaData)
		{
			this.email = email;
			this.message = message;
			this.metaData = metaData;
		}
	}
}
