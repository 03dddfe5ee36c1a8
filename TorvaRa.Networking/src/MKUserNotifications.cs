/*
 * Posts, fetches and deletes the current user's notifications through the "usernotification"
 * endpoint. The single-item methods wrap their argument in a one-element array and call the batch
 * version. Bad input is rejected before any request is sent. Errors are logged unless the
 * Notifications log preference is Disabled, and the logging never decides whether a callback runs.
 * Post and delete report plain success or failure through an optional SuccessFailDelegate. Get
 * hands the deserialized list to its required callback, and only when the request succeeds.
 */
using TorvaRa.Networking.UserNotifications;
using TorvaRa.Networking.UserIdentification;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace TorvaRa.Networking
{
	public static class MKUserNotifications
	{
		public delegate void ProcessNotificationsDelegate(List<MKUserNotification> notifications);

		public static void PostNotification(MKRequestPostNotification.Notification notification, SuccessFailDelegate onComplete = null)
		{
			PostNotifications(new MKRequestPostNotification.Notification[] { notification }, onComplete);
		}

		/// <summary>
		/// The whole batch is checked before anything is sent, and the first bad entry rejects all
		/// of it. For example, with three notifications where the second has empty json, none are
		/// posted and onComplete(false) runs once.
		/// </summary>
		public static void PostNotifications(MKRequestPostNotification.Notification[] notifications, SuccessFailDelegate onComplete=null)
		{
			if(notifications == null || notifications.Length == 0)
			{
				if(MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
					Debug.LogError("Must specify one or more notifications.");
				if(onComplete != null) onComplete(false);
				return;
			}

			// sanity check all notifications
			for(int i = 0; i < notifications.Length; i++)
			{
				if(string.IsNullOrEmpty(notifications[i].json))
				{
					if(MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
						Debug.LogError("Cannot post notifications with null or empty json strings.");
					if(onComplete != null) onComplete(false);
					return;
				}

				if(notifications[i].targetUser == null)
				{
					if(MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
						Debug.LogError("Notification targetUser cannot be null.");
					if(onComplete != null) onComplete(false);
					return;
				}
			}

			var request = new MKRequestPostNotification
			{
				notifications = notifications
			};

			MKNet.SendPostRequest("usernotification", null, request, delegate(MKNet.Response result)
			{
				if(result.IsError && MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
					Debug.LogError("Post Failed: " + result.error);
				// onComplete gets the inverse of IsError. It runs whether or not logging is
				// disabled.
				if(onComplete != null) onComplete(!result.IsError);
			});
		}

		/// <summary>
		/// If there is no current user or no callback, the method logs and returns without sending
		/// a request or calling anything. deleteOnGet travels to the server as removeOnGet.
		/// </summary>
		public static void GetNotifications(bool deleteOnGet, ProcessNotificationsDelegate processNotification)
		{
			if(MKUserID.CurrentUser == null)
			{
				if(MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
					Debug.LogError("Unable to request notificaitons when MKUserID.CurrentUser is null.");
				return;
			}

			if(processNotification == null)
			{
				if(MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
					Debug.LogError("Must specify a processNotification callback to request notifications.");
				return;
			}

			var request = new MKRequestGetNotifications
			{
				removeOnGet = deleteOnGet
			};

			MKNet.SendPostRequest("usernotification", null, request, delegate(MKNet.Response result)
			{
				// On failure processNotification is never called, so a caller cannot tell a failed
				// fetch from one that has not yet answered.
				if(result.IsError)
				{
					if(MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
						Debug.LogError("Error: " + result.error);
				}
				else
				{
					// success
					var notifications = JsonConvert.DeserializeObject<List<MKUserNotification>>(result.json);
					processNotification(notifications);
				}
			});
		}

		public static void DeleteNotification(int id, SuccessFailDelegate onComplete = null)
		{
			DeleteNotifications(new int[] { id }, onComplete);
		}

		/// <summary>
		/// The ids are sent as given, and duplicates are not removed. For example,
		/// DeleteNotification(5) sends the list [5].
		/// </summary>
		public static void DeleteNotifications(int[] ids, SuccessFailDelegate onComplete = null)
		{
			if(ids == null || ids.Length == 0)
			{
				if(MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
					Debug.LogError("Must specify one or more id values.");
				if(onComplete != null) onComplete(false);
				return;
			}

			var request = new MKRequestRemoveNotifications
			{
				notificationIds = new List<int>(ids)
			};

			MKNet.SendPostRequest("usernotification", null, request, delegate(MKNet.Response result)
			{
				if(result.IsError && MKNetLogSettings.Instance.Notifications != MKNetLogSettings.LogPreference.Disabled)
					Debug.LogError("Delete Failed: " + result.error);
				if(onComplete != null) onComplete(!result.IsError);
			});
		}
	}
}
