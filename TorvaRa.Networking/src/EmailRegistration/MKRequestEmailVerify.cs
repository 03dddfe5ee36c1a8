/*
 * Request body pairing an email address with its verification code, both given to the constructor.
 */
namespace TorvaRa.Networking.EmailRegistration
{
	public class MKRequestEmailVerify : MKRequestBody
	{
		public string email;
		public string verificationCode;

		public MKRequestEmailVerify(string email, string verificationCode)
		{
			this.email = email;
			this.verificationCode = verificationCode;
		}
	}
}
