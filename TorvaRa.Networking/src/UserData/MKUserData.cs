using UnityEngine;
using System;
using System.Collections.Generic;
using TorvaRa.Networking.UserIdentification;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine.Events;

namespace TorvaRa.Networking.UserData
{
	/// <summary>
	/// Extension of the native PlayerPrefs system for simplified server save and loading of user data.
	/// 
	/// Tracks local save keys automatically and creates a local backup record of all changes in a central
	/// place waiting to be posted to the server.
	/// </summary>
	public static class MKUserData
	{
		/// <summary>
		/// Idle is the only state in which SaveToServer proceeds; Saving and ResolvingConflict
		/// block it until the save callback or the resolver's callback sets Idle again.
		/// </summary>
		public enum State
		{
			Idle,
			Saving,
			Loading,
			ResolvingConflict
		}

		/// <summary>
		/// Values are stored by these names in the serialized tracked-key map, so renaming a member
		/// breaks reading keys saved before the rename.
		/// </summary>
		public enum ValueTypes
		{
			Int,
			Float,
			String
		}

		//-------------------------------------------------
		// CONSTS, VARS
		// Extending some of the default prefs constants so we can keep our record keys reserved
		const string PENDING_CHANGES_KEY = "MKUserData_PendingChanges";
		/// <summary>
		/// Holds the JSON of trackedKeys, the key-to-type map that HarvestLocalData, DeleteAll and
		/// DeleteKey rely on; keys written straight to PlayerPrefs are never listed here.
		/// </summary>
		const string TRACKED_KEYS_PREF = "MKUserData_TrackedKeys";
		/// <summary>
		/// The last server version this device synced with; -1 marks a first save that has never
		/// loaded from the server.
		/// </summary>
		const string CLIENT_DATA_VERSION_KEY = "MKUserData_DataVersion";
		public const string APP_VERSION_KEY = "MKUserData_LastSavedAppVersion";
		public const string LAST_DATE_SAVED_KEY = "MKUserData_LastSavedDateTime";
		
		/// <summary>
		/// Changes not yet handed to a server save; always non-null with non-null changes and
		/// deleteKeys once PreparePendingChanges has run.
		/// </summary>
		static MKRequestUserDataChanges pendingChanges;
		static Dictionary<string, ValueTypes> trackedKeys;
		/// <summary>
		/// Only the first Save of a session stamps the app version and seeds the data version.
		/// </summary>
		static bool firstSave = true;
		static bool initialized;

		static UnityAction<List<string>> keyChangeListeners;

		/// <summary>
		/// Both this constructor and the load hook call Initialize, and the initialized flag makes
		/// the second call do nothing.
		/// </summary>
		static MKUserData()
		{
			if (!initialized)
				Initialize();
		}
		
		//-------------------------------------------------
		// PROPS
		// Track the pending changes in unsaved data and completed saves pending for response verification
		public static MKUserData.State CurrentState { get; private set; }
		/// <summary>
		/// Stored in PlayerPrefs rather than a field so the version survives restarts; reads 0 when
		/// the key has never been written.
		/// </summary>
		static int ClientDataVersion
		{
			get { return PlayerPrefs.GetInt(CLIENT_DATA_VERSION_KEY, 0); }
			set { PlayerPrefs.SetInt(CLIENT_DATA_VERSION_KEY, value); }
		}
		static bool HasClientDataVersion { get { return PlayerPrefs.HasKey(CLIENT_DATA_VERSION_KEY); } }
		public static int TotalTrackedKeys { get { return (trackedKeys == null ? 0 : trackedKeys.Count); } }
		/// <summary>
		/// Counts set keys plus queued deletes, so a key that was set and then deleted counts once,
		/// as a delete.
		/// </summary>
		public static int PendingChangesCount
		{
			get
			{
				if (pendingChanges == null) return 0;

				if (pendingChanges.deleteKeys == null)
					return pendingChanges.changes.TotalPrefs;

				return pendingChanges.changes.TotalPrefs + pendingChanges.deleteKeys.Count;
			}
		}
		
		//-------------------------------------------------
		// INIT
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void Initialize()
		{
			if (!initialized)
			{
				initialized = true;

				CurrentState = State.Idle;

				string trackedKeysString = PlayerPrefs.GetString(TRACKED_KEYS_PREF, string.Empty);

				if (string.IsNullOrEmpty(trackedKeysString))
				{
					trackedKeys = new Dictionary<string, ValueTypes>();
				}
				else
				{
					trackedKeys = JsonConvert.DeserializeObject<Dictionary<string, ValueTypes>>(trackedKeysString);
				}

				PreparePendingChanges();
			}
		}

		/// <summary>
		/// Restores the unsent changes from disk and fills any null parts, so callers can use
		/// pendingChanges.changes and deleteKeys without null checks.
		/// </summary>
		static void PreparePendingChanges()
		{
			string savedPendingChanges = PlayerPrefs.GetString(PENDING_CHANGES_KEY, string.Empty);
			if (!string.IsNullOrEmpty(savedPendingChanges))
				pendingChanges = JsonConvert.DeserializeObject<MKRequestUserDataChanges>(savedPendingChanges);

			if (pendingChanges == null)
				pendingChanges = new MKRequestUserDataChanges();

			if (pendingChanges.changes == null)
				pendingChanges.changes = new MKUserDataCollection();

			if (pendingChanges.deleteKeys == null)
				pendingChanges.deleteKeys = new List<string>();
		}
		
		//-------------------------------------------------
		// PUBLIC REQUEST
		// Return an MKUserDataCollection of current data in the UserData system.
		// **NOTE** if MKNetSettings.DeferPrefSaves is set to false this returns the current disk data, otherwise this
		// is a combination of changes since the last save and data already flushed to disk, effectively the
		// live view of the data, unsaved.
		public static MKUserDataCollection HarvestLocalData()
		{
			// Built from trackedKeys and the Get wrappers, so with deferred saves this reflects
			// unsaved values; keys written straight to PlayerPrefs are left out.
			MKUserDataCollection liveLocalData = new MKUserDataCollection();

			foreach (string key in trackedKeys.Keys)
			{
				switch (trackedKeys[key])
				{
					case MKUserData.ValueTypes.Int:
						liveLocalData.integers.Add(key, GetInt(key));
						break;

					case MKUserData.ValueTypes.Float:
						liveLocalData.floats.Add(key, GetFloat(key));
						break;

					case MKUserData.ValueTypes.String:
						liveLocalData.strings.Add(key, GetString(key));
						break;
				}
			}

			return liveLocalData;
		}

		// Delete existing data and replace it with named data from the server.
		public static void ReplaceWithRemoteData(MKUserDataCollection remoteData, int remoteVersion)
		{
			if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
				Debug.Log("[MKUserData] Replacing all local data with remote data.");

			// Sanity check of not deleting keys we're about to add later on a replace
			List<string> keysToKeep = new List<string>();
			// Only integer keys are gathered here; the loops below add float and string keys after
			// DeleteAll.
			foreach (string key in remoteData.integers.Keys)
				keysToKeep.Add(key);
			
			// DeleteAll queues every tracked key for deletion and calls Save; the Set calls below
			// take keys back off that delete list through TrackPrefKey.
			DeleteAll();

			foreach (string key in remoteData.integers.Keys)
			{
				SetInt(key, remoteData.integers[key]);
				if (!keysToKeep.Contains(key)) keysToKeep.Add(key);
			}
			foreach (string key in remoteData.floats.Keys)
			{
				SetFloat(key, remoteData.floats[key]);
				if (!keysToKeep.Contains(key)) keysToKeep.Add(key);
			}
			foreach (string key in remoteData.strings.Keys)
			{
				SetString(key, remoteData.strings[key]);
				if (!keysToKeep.Contains(key)) keysToKeep.Add(key);
			}

			// Tell any listeners that keys changed
			if (keyChangeListeners != null)
				keyChangeListeners.Invoke(keysToKeep);

			// Set after the writes so the local version matches the server data that was just
			// applied.
			ClientDataVersion = remoteVersion;
			// With deferred saves the values above are only queued, so they are written to disk
			// before the queue is cleared.
			Save();
			// Clears the changes the Set calls queued above, since they only copy the server's own
			// data back to it.
			pendingChanges.ClearAll();

			// Another Save persists the cleared queue; DeleteAll already saved once partway
			// through.
			Save();
		}
		
		//-------------------------------------------------
		// PREF WRAPPERS
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key">The identifier to set the value of.</param>
		/// <param name="value">The value to set the preference to.</param>
		public static void SetInt(string key, int value)
		{
			// A key is treated as present only when it is tracked, so an untracked PlayerPrefs
			// value is always overwritten and queued.
			bool isChangedValue = !HasKey(key) || GetInt(key) != value;

			if (isChangedValue)
			{
				// If not deferring saves, pending changes will be saved in this call
				if (!MKNetSettings.Instance.DeferPrefSaves)
				{
					// With deferred saves, the disk write happens later in Save from
					// pendingChanges.
					PlayerPrefs.SetInt(key, value);
				}

				// Always track our changes so the server can be updated and if an early write fails, can
				// be reattempted as a group
				pendingChanges.changes.SetInt(key, value);

				TrackPrefKey(key, MKUserData.ValueTypes.Int);
			}
		}

		/// <summary>
		/// Returns the value corresponding to key in the preference file if it exists.
		/// </summary>
		/// <param name="key">The identifier to find.</param>
		/// <param name="defaultValue">The value to return if identifier is not found.</param>
		/// <returns>The value of the preference or default.</returns>
		public static int GetInt(string key, int defaultValue = 0)
		{
			// With deferred saves, the pending value takes priority because the disk copy may be
			// stale; with immediate writes, disk is already current.
			if (MKNetSettings.Instance.DeferPrefSaves && pendingChanges.changes.HasKey(key))
			{
				// If we're using deferred saves, in case we haven't actually saved meaning the
				// disk data is out of date, check pending first.
				return pendingChanges.changes.GetInt(key, defaultValue);
			}
			else
			{
				// CurrentDataSet should match differ if there are unsaved changes and deferred saving is on,
				// so we can get away with just checking the actual disk data now
				return PlayerPrefs.GetInt(key, defaultValue);
			}
		}

		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key">The identifier to set the value of.</param>
		/// <param name="value">The value to set the preference to.</param>
		public static void SetFloat(string key, float value)
		{
			// Float comparison is exact, so any difference at all counts as a change and is
			// queued.
			bool isChangedValue = !HasKey(key) || GetFloat(key) != value;

			if (isChangedValue)
			{
				// If not deferring saves, pending changes will be saved in this call
				if (!MKNetSettings.Instance.DeferPrefSaves)
				{
					PlayerPrefs.SetFloat(key, value);
				}

				// Always track our changes so the server can be updated and if an early write fails, can
				// be reattempted as a group
				pendingChanges.changes.SetFloat(key, value);

				TrackPrefKey(key, MKUserData.ValueTypes.Float);
			}
		}

		/// <summary>
		/// Returns the value corresponding to key in the preference file if it exists.
		/// </summary>
		/// <param name="key">The identifier to find.</param>
		/// <param name="defaultValue">The value to return if identifier is not found.</param>
		/// <returns>The value of the preference or default.</returns>
		public static float GetFloat(string key, float defaultValue = 0.0f)
		{
			if (MKNetSettings.Instance.DeferPrefSaves && pendingChanges.changes.HasKey(key))
			{
				// If we're using deferred saves, in case we haven't actually saved meaning the
				// disk data is out of date, check pending first.
				return pendingChanges.changes.GetFloat(key, defaultValue);
			}
			else
			{
				// CurrentDataSet should match differ if there are unsaved changes and deferred saving is on,
				// so we can get away with just checking the actual disk data now
				return PlayerPrefs.GetFloat(key, defaultValue);
			}
		}

		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key">The identifier to set the value of.</param>
		/// <param name="value">The value to set the preference to.</param>
		public static void SetString(string key, string value)
		{
			// The string version of this check also covers SetLong, SetBool, SetStringArray and
			// SetDateTime, which all write through SetString or SetInt.
			bool isChangedValue = !HasKey(key) || GetString(key) != value;

			if (isChangedValue)
			{
				// If not deferring saves, pending changes will be saved in this call
				if (!MKNetSettings.Instance.DeferPrefSaves)
				{
					PlayerPrefs.SetString(key, value);
				}

				// Always track our changes so the server can be updated and if an early write fails, can
				// be reattempted as a group
				pendingChanges.changes.SetString(key, value);

				TrackPrefKey(key, MKUserData.ValueTypes.String);
			}	
		}

		/// <summary>
		/// Returns the value corresponding to key in the preference file if it exists.
		/// </summary>
		/// <param name="key">The identifier to find.</param>
		/// <param name="defaultValue">The value to return if identifier is not found.</param>
		/// <returns>The value of the preference or default.</returns>
		public static string GetString(string key, string defaultValue = "")
		{
			if (MKNetSettings.Instance.DeferPrefSaves && pendingChanges.changes.HasKey(key))
			{
				// If we're using deferred saves, in case we haven't actually saved meaning the
				// disk data is out of date, check pending first.
				return pendingChanges.changes.GetString(key, defaultValue);
			}
			else
			{
				// CurrentDataSet should match differ if there are unsaved changes and deferred saving is on,
				// so we can get away with just checking the actual disk data now
				return PlayerPrefs.GetString(key, defaultValue);
			}
		}

		//-------------------------------------------------
		// EXTENDED VALUE WRAPPERS
		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key">The identifier to set the value of.</param>
		/// <param name="value">The value to set the preference to.</param>
		public static void SetLong(string key, long value)
		{
			// Stored as text because PlayerPrefs has no long type; the key is tracked as a String.
			SetString(key, value.ToString());
		}

		/// <summary>
		/// Returns the value corresponding to key in the preference file if it exists.
		/// </summary>
		/// <param name="key">The identifier to find.</param>
		/// <param name="defaultValue">The value to return if identifier is not found.</param>
		/// <returns>The value of the preference or default.</returns>
		public static long GetLong(string key, long defaultValue = 0)
		{
			long result = defaultValue;

			// A stored value that does not parse, such as "abc", returns defaultValue and not 0.
			if (long.TryParse(GetString(key, defaultValue.ToString()), out result))
			{
				return result;
			}
			else
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Sets the value of the preference identified by key.
		/// 
		/// Note, this uses the Int PlayerPref system to store/load values because PlayerPref doesn't include Bool.
		/// </summary>
		/// <param name="key">The identifier to set the value of.</param>
		/// <param name="value">The value to set the preference to.</param>
		public static void SetBool(string key, bool value)
		{
			// Stored as an int, so GetInt on the same key returns 0 or 1.
			SetInt(key, (value ? 1 : 0));
		}

		/// <summary>
		/// Returns the value corresponding to key in the preference file if it exists.
		/// 
		/// Note, this uses the Int PlayerPref system to store/load values because PlayerPref doesn't include Bool.
		/// </summary>
		/// <param name="key">The identifier to find.</param>
		/// <param name="defaultValue">The value to return if identifier is not found.</param>
		/// <returns>The value of the preference or default.</returns>
		public static bool GetBool(string key, bool defaultValue = false)
		{
			int result = GetInt(key, (defaultValue ? 1 : 0));
			// Only a stored 1 counts as true; a stored 2 reads as false.
			return (result == 1);
		}

		/// <summary>
		/// Set the contents of an array as a string to be stored/loaded in PlayerPref.
		/// </summary>
		/// <param name="key">The identifier to set the value of.</param>
		/// <param name="value">The array value to set the preference to.</param>
		/// <param name="separator">An optional separator character for the array. Default is "," comma.</param>
		public static void SetStringArray(string key, string[] value, string separator = ",")
		{
			SetString(key, string.Join(separator, value));
		}

		/// <summary>
		/// Returns the value corresponding to key in the preference file if it exists.
		/// 
		/// Will split on "," unless separator is provided, note that if you change the separator you'll need
		/// to manually clear out any existing pref that uses the original separator to avoid mushing.
		/// </summary>
		/// <param name="key">The identifier to find.</param>
		/// <param name="separator"></param>
		/// <returns>The value of the preference or null.</returns>
		public static string[] GetStringArray(string key, string separator = ",")
		{
			string value = GetString(key, string.Empty);
			// A missing key yields a one-item array holding an empty string, not an empty array;
			// "a,,b" splits to three items.
			return value.Split(new string[]{ separator }, StringSplitOptions.None);
		}

		/// <summary>
		/// Sets the value of the preference identified by key.
		/// </summary>
		/// <param name="key">The identifier to set the value of.</param>
		/// <param name="value">The value to set the preference to.</param>
		public static void SetDateTime(string key, DateTime value)
		{
			// Stored in UTC using the current culture's default format, which TryParse later reads
			// back.
			SetString(key, value.ToUniversalTime().ToString());
		}

		/// <summary>
		/// Returns the value corresponding to key in the preference file if it exists.
		/// </summary>
		/// <param name="key">The identifier to find.</param>
		/// <param name="defValue">The value to return if identifier is not found.</param>
		/// <returns>The value of the preference or default.</returns>
		public static DateTime GetDateTime(string key, DateTime defValue = default)
		{
			string value = GetString(key, String.Empty);
			DateTime result;

			if (String.IsNullOrEmpty(value) || !DateTime.TryParse(value, out result))
				return defValue;

			// Converted back to local time so callers see the same kind of value they stored.
			return result.ToLocalTime(); // the value is stored in UTC above
		}
		
		//-------------------------------------------------
		// AGGREGATE EXTENDED ACTIONS
		public static void Save()
		{
			// As an example, you can use this to save builds and game versions
			if (firstSave)
			{
				// The app version is written through SetString, so it is tracked and synced like
				// any user key.
				firstSave = false;

				SetString(APP_VERSION_KEY, Application.version);

				// -1 can never equal a non-zero server version, so the first load with server data
				// goes through ProcessConflict.
				if (!HasClientDataVersion)
					ClientDataVersion = -1;   // forces a conflict resolution on the first server load
			}

			// This is our internal time tracker example, use this to confirm with the user that they
			// are loading the newest data, or for anti-cheat/hacking measures.
			SetDateTime(LAST_DATE_SAVED_KEY, System.DateTime.Now);

			// If we're deferring saves, it means our pendingChanges collection holds the truth not disk values.
			if (MKNetSettings.Instance.DeferPrefSaves)
			{
				// Save all unsaved data to disk from our pending changes.
				foreach (string key in pendingChanges.changes.integers.Keys)
					PlayerPrefs.SetInt(key, pendingChanges.changes.integers[key]);

				// These writes go straight to PlayerPrefs because the tracking calls already
				// happened in the Set wrappers.
				foreach (string key in pendingChanges.changes.floats.Keys)
					PlayerPrefs.SetFloat(key, pendingChanges.changes.floats[key]);

				foreach (string key in pendingChanges.changes.strings.Keys)
					PlayerPrefs.SetString(key, pendingChanges.changes.strings[key]);
			}
			
			// The queue is persisted on every Save, so changes made before an app restart are
			// still sent on the next SaveToServer.
			PlayerPrefs.SetString(PENDING_CHANGES_KEY, pendingChanges == null ? string.Empty : JsonConvert.SerializeObject(pendingChanges));
			PlayerPrefs.SetString(TRACKED_KEYS_PREF, trackedKeys == null ? string.Empty : JsonConvert.SerializeObject(trackedKeys));

			// Dump everything to disk or appropriate storage
			PlayerPrefs.Save();
		}

		// NOTE: this deletes all pending value changes not saved on the server and clears out the locally held data fully
		// ...to call Save after this, it will trigger the server update
		public static void DeleteAll(bool includeUntracked = false)
		{
			// Every tracked key joins the deletes already queued for the server; queued value
			// changes are dropped because the keys will no longer exist.
			pendingChanges.deleteKeys.AddRange(trackedKeys.Keys);
			pendingChanges.changes.integers.Clear();
			pendingChanges.changes.floats.Clear();
			pendingChanges.changes.strings.Clear();

			if (includeUntracked)
			{
				// Also removes untracked prefs and this class's own record keys, such as the data
				// version; Save below writes the queue and key list back.
				PlayerPrefs.DeleteAll();
			}
			else
			{
				foreach (string key in trackedKeys.Keys)
					PlayerPrefs.DeleteKey(key);
			}

			// Cleared only after the loop above has used the keys to delete them from PlayerPrefs.
			trackedKeys.Clear();

			Save();
		}

		/// <summary>
		/// Removes the given preference key from local storage and tracking, and queues the delete for the server.
		/// </summary>
		/// <param name="key">The key to clear.</param>
		public static void DeleteKey(string key)
		{
			// Untracked keys are ignored here, including any of them sitting in PlayerPrefs.
			if (trackedKeys.ContainsKey(key))
			{
				switch (trackedKeys[key])
				{
					case ValueTypes.Int:
						pendingChanges.changes.integers.Remove(key);
						break;

					case ValueTypes.Float:
						pendingChanges.changes.floats.Remove(key);
						break;

					case ValueTypes.String:
						pendingChanges.changes.strings.Remove(key);
						break;
				}


				// A later Set of the same key removes it from this list again in TrackPrefKey.
				pendingChanges.deleteKeys.Add(key);
				trackedKeys.Remove(key);

				PlayerPrefs.DeleteKey(key);
			}

		}

		/// <summary>
		/// Returns true if key exists in the preferences. 
		/// </summary>
		/// <param name="key">The key to look for.</param>
		public static bool HasKey(string key)
		{
			// Checks only the tracked map, not PlayerPrefs or the pending changes.
			return trackedKeys.ContainsKey(key);
		}

		public static void AddKeyChangeListener(UnityAction<List<string>> listener)
		{
			keyChangeListeners += listener;
		}

		public static void RemoveKeyChangeListener(UnityAction<List<string>> listener)
		{
			keyChangeListeners -= listener;
		}

		/// <summary>
		/// Removes the key from the delete queue so that re-setting a deleted key sends the new
		/// value and not the delete; a later Set of another type overwrites the stored type.
		/// </summary>
		static void TrackPrefKey(string key, MKUserData.ValueTypes type)
		{
			if (pendingChanges.deleteKeys.Contains(key))
				pendingChanges.deleteKeys.Remove(key);

			if (trackedKeys.ContainsKey(key))
				trackedKeys[key] = type;
			else
				trackedKeys.Add(key, type);

			// if not deferring saves, save all data to disk
			if (!MKNetSettings.Instance.DeferPrefSaves)
				PlayerPrefs.SetString(TRACKED_KEYS_PREF, trackedKeys == null ? string.Empty : JsonConvert.SerializeObject(trackedKeys));
		}
		
		//-------------------------------------------------
		// SERVER SAVE/LOAD OPERATIONS
		public delegate void ConflictResolutionCallback(ConflictResolutionType resolutionChoice);
		/// <summary>
		/// The resolver must call back exactly once; until it does, CurrentState stays
		/// ResolvingConflict and SaveToServer refuses to run.
		/// </summary>
		public delegate void ConflictResolverDelegate(MKUserDataCollection localData, MKUserDataCollection remoteData, ConflictResolutionCallback callback);

		// Interested parties are listening to this and shouldn't proceed with certain things until a server data
		// load is finished
		public static event SuccessFailDelegate onServerLoadComplete;
		public static event SuccessFailDelegate onServerSaveComplete;

		// Save data for next load
		public const string LAST_SAVE_DEVICE_ID = "MKUserData_LastSavedDeviceID";

		/// <summary>
		/// The conflictResolution delegate is only called if MKUserData detects differences in local and remote data.
		/// 
		/// The delegate is provided the two sets of requested data (either as stored for the full save, or overridden)
		/// and must call back with the input taken as conflict resolution info.
		/// 
		/// conflictResolver(MKUserDataCollection localData, MKUserDataCollection remoteData, ConflictResolutionCallback callback)
		/// </summary>
		public static ConflictResolverDelegate conflictResolver;

		// Bootstrap this when any of the classes are first called
		static bool initializedServerBits = false;
		/// <summary>
		/// The only reference to the save in flight; its ChangeSet is what gets merged back if the
		/// upload fails.
		/// </summary>
		static ServerSave saveInProgress;

		// This will trigger a load of server data and any conflict resolution that may need to be done if the UserID
		// is already set. If the UserID isn't set, listen to onUserSet and trigger it after, that's what this does.
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void InitializeServerBits()
		{
			if (!initializedServerBits)
			{
				initializedServerBits = true;

				// Registered once only; a null user is reported as a failed load so listeners
				// waiting on the load are not left waiting.
				MKUserID.onUserSet += delegate (MKUser user)
				{
					if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
						Debug.Log("[MKUserData] User set detected, requesting data load from server.");
					
					if (user != null)
					{
						LoadFromServer();
					}
					else if (onServerLoadComplete != null)
					{
						onServerLoadComplete.Invoke(false);
					}

				};

			}
		}
		
		// Download the set of playerprefs for this user that are stored on the server and load them locally.
		// This will basically clobber any local prefs/data, so use sparingly.
		public static void LoadFromServer()
		{
			if (MKUserID.CurrentUser == null)
			{
				if (onServerLoadComplete != null)
					onServerLoadComplete.Invoke(false);

				return;
			}

			// A conflict cannot be handled without a resolver, so the load is refused before any
			// request is sent.
			if (conflictResolver == null)
			{
				if (MKNetLogSettings.Instance.UserData != LoggingMode.Off)
					Debug.LogError("[MKUserData] Unable to process LoadFromServer until conflictResolver is specified.");

				if (onServerLoadComplete != null)
					onServerLoadComplete.Invoke(false);

				return;
			}

			CurrentState = State.Loading;

			if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
				Debug.Log("[MKUserData] Sending MKRequestUserDataLoad.");

			// Sends the local version so the server can tell whether this device is behind.
			MKRequestUserDataLoad request = new MKRequestUserDataLoad(ClientDataVersion);

			MKNet.SendPostRequest("/userdata", null, request, OnServerLoadResponse);
		}

		static void OnServerLoadResponse(MKNet.Response result)
		{
			if (result.IsError)
			{
				Debug.LogError(result.error);

				CurrentState = State.Idle;

				if (onServerLoadComplete != null)
					onServerLoadComplete.Invoke(false);
			}
			else
			{
				MKUserDataResponse dataResponse = JsonConvert.DeserializeObject<MKUserDataResponse>(result.json);

				if (dataResponse != null)
				{
					if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
						Debug.Log("[MKUserData] Server data returned, checking for conflcits.");

					// check for version number conflict
					// IF the local version is still -1, this is the first time, no data in the local system is valid
					// UNLESS there is no server data, in which case our default state is fine, do no replacement
					if (ClientDataVersion != dataResponse.serverVersion && dataResponse.serverVersion != 0)
					{
						// we know there is server data because serverData doesn't return null
						
						if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
							Debug.Log("[MKUserData] Conflict detected, processing via conflictResolver.");

						ProcessConflict(HarvestLocalData(),
								dataResponse.serverData,
								dataResponse.serverVersion,
								conflictResolver,
								delegate(ConflictResolutionType resolutionType)
								{
									// Load completion is reported only after the resolver chooses;
									// in the automatic case it is reported once ProcessConflict
									// has started the upload.
									if (onServerLoadComplete != null)
										onServerLoadComplete.Invoke(true);
								});
					}
					else
					{
						if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
							Debug.Log("[MKUserData] No conflicts, all good.");

						CurrentState = State.Idle;

						if (onServerLoadComplete != null)
							onServerLoadComplete.Invoke(true);
					}
				}
				else
				{
					if (MKNetLogSettings.Instance.UserData != LoggingMode.Off)
						Debug.LogError("[MKUserData] Failed to cast response.");
					
					CurrentState = State.Idle;

					if (onServerLoadComplete != null)
						onServerLoadComplete.Invoke(false);
				}
			}
		}

		// Upload a playerpref dataset to the server. This tries to be intelligent in the case you don't provide
		// counters and version info by doing auto calculations. Still, if this failes to detect correctly, the
		// app should handle double sending data and doing conflict resolution on it's own.
		/// <summary>
		/// Triggers a save to the server of all local data and checks for conflicts with the server master if any.
		/// 
		/// If conflictResolver is not specified, the save is only applied locally and an error is logged.
		/// </summary>
		public static void SaveToServer()
		{
			// Stamps the device on the data so a later one-version conflict from this same device
			// can be resolved without asking.
			SetString(LAST_SAVE_DEVICE_ID, SystemInfo.deviceUniqueIdentifier);

			// Save runs before the checks below, so local data is always flushed even when the
			// server upload is refused.
			Save();

			if (CurrentState != State.Idle)
			{
				if (MKNetLogSettings.Instance.UserData != LoggingMode.Off)
					Debug.LogError("[MKUserData] Unable to process SaveToServer until ongoing save or conflcit operations are complete.");

				return;
			}

			if (MKUserID.CurrentUser == null)
			{
				if (MKNetLogSettings.Instance.UserData != LoggingMode.Off)
					Debug.LogError("[MKUserData] Unable to process SaveToServer as MKUserID.CurrentUser is null.");

				return;
			}

			if (conflictResolver == null)
			{
				if (MKNetLogSettings.Instance.UserData != LoggingMode.Off)
					Debug.LogError("[MKUserData] Unable to process SaveToServer until conflictResolver is specified. Save opperation has been applied locally only.");

				return;
			}
			
			// Setup Collection
			pendingChanges.clientVersion = ClientDataVersion;
			
			// Set before ServerSave sends, so a second SaveToServer call made before the response
			// is refused.
			CurrentState = State.Saving;
			
			if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
				Debug.Log("[MKUserData] Performing server save action.");

			// This is the serversave opperation handler, we watch our dispatches instead
			saveInProgress = new ServerSave(pendingChanges, OnServerSaveComplete, ConflictDuringSave);

			// Clear out pending changes because we're gettin ready to send them. We do this at this stop rather than in
			// onComplete because callbacks can and should be async, so we need to unblock saves ASAP. If the save fails
			// we'll update the PendingChanges to keep them for next attempt.
			PlayerPrefs.SetString(PENDING_CHANGES_KEY, string.Empty);
			// The cleared queue is flushed now so a restart does not send the same changes again
			// as new ones.
			PlayerPrefs.Save();

			// pendingChanges now points to a new empty set, while the set being sent stays with
			// saveInProgress.
			pendingChanges = null;
			PreparePendingChanges();
		}
		
		// For successful saves, update our local version number bc the server did and clear out the outstanding request
		static void OnServerSaveComplete(bool success, int newServerVersion)
		{
			ServerSave completedSave = saveInProgress;
			saveInProgress = null;

			if (success)
			{
				// Adopting the server's new version keeps the next load or save from looking like
				// a conflict.
				ClientDataVersion = newServerVersion;
			}
			else
			{
				// On unsuccessful saves, we need to merge our current outstanding changes with
				// all new ones. If we're doing a full replace though, we can ignore the previous changeset
				MKRequestUserDataChanges mergedChanges = completedSave.ChangeSet;
				// The failed set is the base and newer changes are merged over it, so newer values
				// take priority.
				mergedChanges.Merge(pendingChanges);
				pendingChanges = mergedChanges;
				saveInProgress = null;

				PlayerPrefs.SetString(PENDING_CHANGES_KEY, pendingChanges == null ? string.Empty : JsonConvert.SerializeObject(pendingChanges));
				PlayerPrefs.Save();
			}

			CurrentState = State.Idle;
			// The in-progress copy is cleared whether the save worked or failed; on failure the
			// changes have already been moved back into pendingChanges.
			ServerSave.ClearOutStandingPref();

			if (onServerSaveComplete != null)
				onServerSaveComplete.Invoke(success);
		}

		static void ConflictDuringSave(MKUserDataResponse serverResponse)
		{
			// No success or failure is reported here; the resolver's choice decides the outcome.
			saveInProgress = null;
			ServerSave.ClearOutStandingPref();

			// Current data is server copy plus any newly accumulated changes
			ProcessConflict(HarvestLocalData(),
					serverResponse.serverData,
					serverResponse.serverVersion,
					conflictResolver,
					delegate(ConflictResolutionType resolutionType)
					{
						// If resolution explicitly chose the server, bubble up the response that the save opperation failed
						// intentionally so caller can knew if save succeeded or was overridden
						if (resolutionType == ConflictResolutionType.Remote)
						{
							if (onServerSaveComplete != null)
								onServerSaveComplete.Invoke(false);
						}

						// else, we've already called save expecting success/failure inside ProcessConflict

					});
		}

		static void ProcessConflict(MKUserDataCollection localData, MKUserDataCollection remoteData, int remoteVersion, ConflictResolverDelegate onConflictDetected, ConflictResolutionCallback onComplete)
		{
			// If the version is exactly one off (so doesnt trigger a full replace, the data will be partially
			// overwritten in unsaved conflicts) and if the remote data has an ID and its the same as our current
			// device, default to local data without asking. This is to prevent multiple overlapping saves from 
			// the same device causing the user to be prompted to confirm what should be clear cut single player
			// progress.
			if (ClientDataVersion != -1 && Mathf.Abs(remoteVersion - ClientDataVersion) == 1 &&
				remoteData.HasKey(LAST_SAVE_DEVICE_ID) && remoteData.GetString(LAST_SAVE_DEVICE_ID)
				== SystemInfo.deviceUniqueIdentifier)
			{
				if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
					Debug.LogWarning("[MKUserData] Detected single version diff but save was from this device. Resolving automatically with local data.");

				// Set to Idle first, because SaveToServer refuses to run in any other state.
				CurrentState = State.Idle;

				pendingChanges.changes = localData;
				// A full replace stops ServerSave from merging in an older outstanding changeset.
				pendingChanges.fullReplace = true;

				SaveToServer();

				if (onComplete != null)
					onComplete(ConflictResolutionType.Local);
			}
			else
			{
				CurrentState = State.ResolvingConflict;
				
				// Inform the conflictResolver and pack what we want to know into params so no
				// one else knows how to talk to this
				onConflictDetected(localData, remoteData, delegate(ConflictResolutionType resolutionType)
					{
						if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
							Debug.Log("[MKUserData] Conflict resolver resolved with " + resolutionType.ToString());

						// Reset before acting, so the SaveToServer or ReplaceWithRemoteData call
						// below is not blocked.
						CurrentState = State.Idle;
                
						switch (resolutionType)
						{
							case ConflictResolutionType.Local:
								
								// Blow away all server data and replace it with our local version
								pendingChanges.changes = localData;
								pendingChanges.fullReplace = true;

								SaveToServer();

								break;

							case ConflictResolutionType.Remote:

								// Blow away all local data and replace it with the server version
								// ... any new saves will start over on our side ...
								ReplaceWithRemoteData(remoteData, remoteVersion);

								break;
						}

						if (onComplete != null)
							onComplete(resolutionType);
					});
			}
		}
	}
}
