/*
 * Request body of one flag, removeOnGet, which is false unless set.
 */
namespace TorvaRa.Networking.UserNotifications
{
	public class MKRequestGetNotifications : MKRequestBody
	{
		public bool removeOnGet;
	}
}
