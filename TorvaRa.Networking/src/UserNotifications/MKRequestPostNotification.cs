/*
 * Request body of notifications, each a JSON string addressed to one target user's identifier.
 */
using TorvaRa.Networking.UserIdentification;

namespace TorvaRa.Networking.UserNotifications
{
	public class MKRequestPostNotification : MKRequestBody
	{
		public class Notification
		{
			public string json;
			public MKIdentifier targetUser;
		}

		public Notification[] notifications;
	}
}
