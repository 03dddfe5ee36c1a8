/*
 * One notification as read back: its integer id and its JSON string.
 */
namespace TorvaRa.Networking.UserNotifications
{
	public class MKUserNotification
	{
		public int id;
		public string json;
	}
}
