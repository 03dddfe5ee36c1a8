using System;
using UnityEngine;
using Newtonsoft.Json;

namespace TorvaRa.Networking.UserData
{
	/// <summary>
	/// Provides tracking of save in progress by keeping local store and saving it until confirmed.
	/// </summary>
	internal class ServerSave
	{
		//////////////////////////////////////////
		// DELEGATES/PROPS
		public delegate void ServerSaveCompleteDelegate(bool success, int newVersion);
		public delegate void ServerSaveConflictDelegate(MKUserDataResponse serverData);

		// Current request being attempted
		public MKRequestUserDataChanges ChangeSet { get; private set; }

		// When any save is needed, we record its outstanding gesture into prefs, with each save overwriting the previous actions
		public const string SAVE_IN_PROGRESS_PREF = "MKUserData_ServerSaveInProgress";

		// Delegate to invoke when saving is done
		ServerSave.ServerSaveCompleteDelegate onComplete;
		ServerSave.ServerSaveConflictDelegate onConflict;

		/// <summary>
		/// Records the change set into prefs as outstanding and sends it to the server.
		/// 
		/// Binds with MKNet.SendPostRequest for actions to perform on save of a group of pending playerpref changes.
		/// </summary>
		public ServerSave(MKRequestUserDataChanges newChangeSet, ServerSaveCompleteDelegate onComplete, ServerSaveConflictDelegate onConflict)
		{
			// We want to always add the newest changes to the existing outstanding changes that may or may not still
			// be there or didn't get done, unless we're trying to do a full replace
			if (!newChangeSet.fullReplace)
			{
				// Changes left from an earlier save that never finished are sent again together
				// with this new set.
				ChangeSet = GetOutstandingChangeSet();

				if (ChangeSet != null)
				{
					// Newer changes are merged over the older outstanding ones.
					ChangeSet.Merge(newChangeSet);
					// Always use the latest version number rather than the one of the outstanding changeset
					ChangeSet.clientVersion = newChangeSet.clientVersion;
				}
			}

			if (ChangeSet == null)
			{
				ChangeSet = newChangeSet;
			}

			this.onComplete = onComplete;
			this.onConflict = onConflict;

			// On entry, if we're still in progress, resend outstanding action
			PlayerPrefs.SetString(SAVE_IN_PROGRESS_PREF, JsonConvert.SerializeObject(ChangeSet));

			MKNet.SendPostRequest("/userdata", null, ChangeSet, OnSaveRequestComplete);
		}

		void OnSaveRequestComplete(MKNet.Response result)
		{
			if (result.IsError)
			{
				if (MKNetLogSettings.Instance.UserData != LoggingMode.Off)
					Debug.LogError("[MKUserData] Failed to successfully save changes, keeping pending changes until next attempt.");

				if (onComplete != null)
					onComplete(false, -1);
			}
			else
			{
				MKUserDataResponse dataResponse = JsonConvert.DeserializeObject<MKUserDataResponse>(result.json);

				// If we got a valid response and the versions are in sync, we're all set
				if (dataResponse.serverData == null)
				{
					if (MKNetLogSettings.Instance.UserData == LoggingMode.Verbose)
						Debug.Log("[MKUserData] Server save of user data successful.");

					if (onComplete != null)
						onComplete(true, dataResponse.serverVersion);
				}
				else
				{
					if (MKNetLogSettings.Instance.UserData != LoggingMode.Off)
						Debug.LogError("[MKUserData] Conflict detected during server save, resolving with conflicftResolver.");

					if (onConflict != null)
						onConflict(dataResponse);
				}
			}
		}

		//////////////////////////////////////////
		// STATIC HELPERS
		public static void ClearOutStandingPref()
		{
			PlayerPrefs.DeleteKey(SAVE_IN_PROGRESS_PREF);
		}

		public static MKRequestUserDataChanges GetOutstandingChangeSet()
		{
			MKRequestUserDataChanges outstandingChanges = null;
			string outstandingChangesJson = PlayerPrefs.GetString(SAVE_IN_PROGRESS_PREF, string.Empty);

			// An empty new set has non-null changes, so with no outstanding save this returns an
			// empty set to merge into, not null.
			if (string.IsNullOrEmpty(outstandingChangesJson))
			{
				outstandingChanges = new MKRequestUserDataChanges();
			}
			else
			{
				outstandingChanges = JsonConvert.DeserializeObject<MKRequestUserDataChanges>(outstandingChangesJson);
			}

			if (outstandingChanges.changes == null)
			{
				return null;
			}

			return outstandingChanges;
		}
	}
}
