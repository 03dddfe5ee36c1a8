/*
 * Request body holding only the email address, set by its constructor.
 */
namespace TorvaRa.Networking.EmailRegistration
{
	public class MKRequestEmailStatus : MKRequestBody
	{
		public string email;

		public MKRequestEmailStatus(string email)
		{
			this.email = email;
		}
	}
}
