/*
 * Has no constructor, so the receipt is set through its public field.
 */
namespace TorvaRa.Networking.IAPValidation
{
	public class MKRequestIAPValidate : MKRequestBody
	{
		public string receipt;
	}
}
