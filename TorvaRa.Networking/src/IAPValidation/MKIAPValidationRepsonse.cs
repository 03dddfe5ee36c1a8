/*
 * The reply's shape: a single VerificationResult field and nothing more.
 */
namespace TorvaRa.Networking.IAPValidation
{
	public class MKIAPValidationRepsonse
	{
		public VerificationResult result;
	}
}
