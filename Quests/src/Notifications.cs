/*
 * Keeps local push notifications in step with the player's opt-in, which is stored in player prefs
 * so it survives restarts. Awake reads that setting and, if it is on, sets up the UTNotifications
 * manager. Start, app pause and focus loss then rebuild the schedule. SetNotifications clears
 * every pending notification before it queues the daily list and the day-eight and day-thirty
 * entries, so repeated calls never stack duplicates. The manager field is only set in Initialise,
 * so every scheduling or cancelling path assumes Initialise has already run.
 */
using UnityEngine;
using System.Collections.Generic;
using UTNotifications;
using System;
using TorvaRa;

/// <summary>
/// Inspector-configured notification entry whose text is looked up at runtime from the translation
/// table by its ID.
/// </summary>
[Serializable]
public class Notification
{
	[SerializeField]
	string internalName;
	[SerializeField]
	string text; //we don't use this
	[SerializeField]
	NotificationID id;
	[SerializeField]
	string userProfile;
	[SerializeField]
	int daysTrigger;
	public string Text { get { return Translation.Get("Notifications/{0}/Text", id.ToString()); } }
	public NotificationID ID { get { return id; } }
	public string UserProfile { get { return userProfile; } }
	public int DaysTrigger { get { return daysTrigger; } set { daysTrigger = value; } }
}

public class Notifications : MonoBehaviour
{
	[SerializeField]
	string gcmSenderId = string.Empty;
	public string DeviceToken = string.Empty;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy only if it still points at this instance.
	/// </summary>
	public static Notifications Instance { get; private set; }

	bool initialised;
	const string infoShownPrefsKey = "Notifications_Info_Shown";

	Observable<bool> infoShown;
	public Observable<bool> InfoShown { get { return infoShown; } }

	[SerializeField]
	List<Notification> dailyNotifications;
	[SerializeField]
	Notification dayEightNotification;
	[SerializeField]
	Notification dayThirtyNotification;

	Manager ut;
	Parse.ParseInstallation parse;
	Observable<bool> firstPlay;

	string Title { get { return Translation.Get("Game/ShortTitle"); } }
	Observable<bool> active;

	void Awake()
	{
		Instance = this;

		// Both flags are backed by player prefs, so opting in persists across launches.
		active = new ObservablePrefBool("Notifications_Active", false);

		infoShown = new ObservablePrefBool( infoShownPrefsKey, false );

		// if the player has already activated notifications these will initialise here
		if((bool)active)
			Initialise ();
	}

	void Start()
	{
		if((bool)active)
			SetNotifications();
	}

	void OnApplicationPause(bool paused)
	{
		if(paused && (bool)active)
			SetNotifications();
	}

	void OnApplicationFocus(bool focus)
	{
		if(!focus && (bool)active)
			SetNotifications();
	}

	public bool Active { get { return active; } }


	public void ActivateNotifications()
	{
		// Initialise must come before SetNotifications, because SetNotifications needs the manager
		// and returns early unless active is already true.
		Initialise ();

		active.Value = true;
		SetNotifications();
	}

	public void DeactivateNotifications()
	{
		MKLog.Log( "Notifications are deactivated" );
		active.Value = false;

		CancelAllNotifications();
	}

	public void Initialise()
	{
		MKLog.Log ("Initialising Notifications", MKColor.green);

		if (initialised)
			return;

		ut = Manager.Instance;
		ut.OnSendRegistrationId += OnRegistrationID;
		ut.OnNotificationClicked += OnNotificationOpen;
		ut.Initialize (true, 0, false);
	
		initialised = true;

		MKLog.Log ("Notifications are active");
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Forwards to the UT manager with the translated short game title as the heading and the enum
	/// cast to int as the id.
	/// </summary>
	public void ScheduleNotification(DateTime dateTime, string text, NotificationID id, Dictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1)
	{
		ut.ScheduleNotification( dateTime, Title, text, (int)id, userData, notificationProfile, badgeNumber );
		MKLog.Log( "Scheduled notification: " + text + " for " + dateTime.ToString(), MKColor.green );
	}

	public void ScheduleNotification( Notification notification )
	{
		if ( notification == null )
		{
			MKLog.Log( "Notification is null in ScheduleNotification" );
			return;
		}

		// we get the play time elapsed today (count from midnight in case this is not first opening) 
		// and we add that to today and add the notification delay defined in the editor
		TimeSpan playTimeToday = DateTime.Now.AddSeconds( -Time.realtimeSinceStartup ).TimeOfDay;
		// Example: the app started at 09:15 and DaysTrigger is 2, so the notification fires the
		// day after tomorrow at 09:15.
		DateTime daysTrigger = DateTime.Today.Add( playTimeToday ).AddDays( notification.DaysTrigger );
		// The enum ID doubles as the platform notification id, which lets CancelNotification
		// target this entry later.
		ScheduleNotification( daysTrigger, notification.Text, notification.ID );
	}

	void OnNotificationOpen(ReceivedNotification notification)
	{
	}

	public void CancelNotification(NotificationID id)
	{
		ut.CancelNotification((int)id);
	}

	public void CancelAllNotifications()
	{
		ut.CancelAllNotifications();
	}

	public void SetNotifications()
	{
		if (!(bool)active)
			return;

		// Clearing first lets this be called on every pause or focus loss without queuing copies.
		CancelAllNotifications();

		// The spawner schedules its own notification after the clear, so it survives this rebuild.
		KittySpawner.Instance.SetKittyNotification();

		if (dailyNotifications != null)
			foreach (Notification n in dailyNotifications)
				ScheduleNotification( n );
		else
			MKLog.Log( "Daily Notifications was null" );

		ScheduleNotification( dayEightNotification );
		ScheduleNotification( dayThirtyNotification );

	}

	void OnRegistrationID(string providerName, string registrationId)
	{
		// The token is kept public and handed to AppsFlyer so uninstalls can be tracked.
		DeviceToken = registrationId;
		AppsFlyerController.Instance.RegisterUninstallToken(DeviceToken);
	}
}
