/*
 * Request body listing notification ids, the ints that MKUserNotification carries in id.
 */
using System.Collections.Generic;

namespace TorvaRa.Networking.UserNotifications
{
	public class MKRequestRemoveNotifications : MKRequestBody
	{
		public List<int> notificationIds;
	}
}
