/*
 * Request body of an email, a first and last name and whether to send a verification email, each
 * copied from the matching constructor argument.
 */
namespace TorvaRa.Networking.EmailRegistration
{
	public class MKRequestRegisterEmail : MKRequestBody
	{
		public string email;
		public string firstName;
		public string lastName;
		public bool sendVerificationEmail;

		public MKRequestRegisterEmail(string email, string firstName, string lastName, bool sendVerificationEmail)
		{
			this.email = email;
			this.firstName = firstName;
			this.lastName = lastName;
			this.sendVerificationEmail = sendVerificationEmail;
		}
	}
}
