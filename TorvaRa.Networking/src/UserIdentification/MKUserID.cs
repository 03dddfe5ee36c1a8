/*
 * Finds, creates and holds the current user for this device by posting requests to the "users"
 * endpoint. Initialize starts a chain of lookups: first by the ID saved in PlayerPrefs, then by
 * the device ID, then, only in RecoverOrCreateNew mode, a Create request. Each callback in the
 * chain either sends the next request or calls FinalizeInitialization, which stores the user and
 * fires the pending completion callback. The static flags initializing and initialized, the stored
 * initMode and onInitComplete are shared by that chain and by a connection-change handler that
 * retries the lookup. Third-party linking, disconnecting, syncing and identifier linking all go
 * through the two SendRequest overloads, which decode the reply as a bool or as a user.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using TorvaRa.Networking.UserIdentification;
using TorvaRa.Networking;
using Newtonsoft.Json;

namespace TorvaRa.Networking.UserIdentification
{
	public static class MKUserID
    {
		/// <summary>
		/// Receives null when the link request fails, otherwise the list parsed from the response
		/// body.
		/// </summary>
		public delegate void IdentifierListDelegate( List<MKIdentifier> identifiers );

		// Local
		static bool initializing = false;
		/// <summary>
		/// PlayerPrefs key holding the userId of the last user passed to SetUser; TryGetUser reads
		/// it before anything else.
		/// </summary>
		private const string GENERIC_ID_PREFS_KEY = "MKNet_UserID";
        /// <summary>
        /// Reset to false by each Initialize and set to true by FinalizeInitialization; it is read
        /// only to decide whether to subscribe the connection handler.
        /// </summary>
        static bool initialized = false;
        /// <summary>
        /// Held from Initialize until FinalizeInitialization, which calls it once and then clears
        /// it.
        /// </summary>
        static SuccessFailDelegate onInitComplete;

        public enum InitMode
        {
            /// <summary>
            /// Ends with a null user when neither the saved ID nor the device ID finds anyone.
            /// </summary>
            RecoverOnly,
            /// <summary>
            /// Sends a Create request with the device identifier when both lookups find nothing.
            /// </summary>
            RecoverOrCreateNew
        }
        /// <summary>
        /// Read by DeviceUserCallback, including during retries started by the connection handler,
        /// which use the mode of the last Initialize.
        /// </summary>
        static InitMode initMode;

		/// <summary>
		/// Built once from SystemInfo.deviceUniqueIdentifier; used as the identifier of the Create
		/// request.
		/// </summary>
		static readonly MKIdentifier deviceIdentifier = new MKIdentifier()
		{
			type = UserDataSyncServiceIdType.OriginalDevice,
			id = SystemInfo.deviceUniqueIdentifier
		};
		public static MKIdentifier DeviceIdentifier
		{
			get
			{
				return deviceIdentifier;
			}
		}

		/// <summary>
		/// Raised by SetUser on every assignment, including when the user becomes null.
		/// </summary>
		public static event UserDelegate onUserSet;

		/// <summary>
		/// The current user.
		/// </summary>
		public static MKUser CurrentUser
		{
			// Null until a lookup, creation or third-party reassignment sets a user through
			// SetUser.
			get;
			private set;
		}

		/// <summary>
		/// Kept in step with CurrentUser by SetUser: an MKNet identifier whose id and userId are
		/// both the current userId, or null.
		/// </summary>
		public static MKIdentifier CurrentUserIdentifier
		{
			get;
			private set;
		}

		/*	INITIALIZATION

				Must be called before user is required. Should probably be called once early on.
				Supply mode, and then wait for the complete callback to determine when user has been found
				or created.
		*/

		#region initialization

		public static void Initialize( InitMode initMode, SuccessFailDelegate onInitComplete )
        {
            // A second call made while a lookup is running returns without storing its callback,
            // so that callback is never invoked.
            if(initializing)
            {
                if (MKNetLogSettings.Instance.UserID != LoggingMode.None)
                    Debug.LogError("[MKUserID] Initialization in progress, wait for complete callback before calling Initialize again.");
                return;
            }
            
            // On the first call initialized is still false, so the handler is added; after the
            // first FinalizeInitialization it is true and later calls skip this block, leaving a
            // single subscription.
            if(!initialized)
            {
                // Attempt to get user when connection state changes
                MKConnect.onConnectedStateChanged += (bool connected) =>
                {
                    // A retry runs only while no user is known and no initialization is in
                    // progress. By then onInitComplete has already been cleared, so such a retry
                    // reports its result only through onUserSet.
                    if(connected && CurrentUser == null && !initializing)
                    {
                        // TryGetUser, only if we are not already initializing (as a result of of that connection signal)
                        TryGetUser();
                    }
                };
            }

            MKUserID.initMode = initMode;
            initializing = true;
            initialized = false;
            MKUserID.onInitComplete = onInitComplete;
            TryGetUser();
        }

        static void TryGetUser()
        {
            // Have generic ID already
            string testID = PlayerPrefs.GetString(GENERIC_ID_PREFS_KEY, string.Empty);
            // With a saved ID the server is asked for that user. With none, the code calls
            // ExistingUserCallback(true, null) directly, which that callback treats the same as
            // "server has no such user", and moves on to the device lookup.
            if (string.IsNullOrEmpty(testID) == false)
            {
                if(MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
                    Debug.Log("[MKUser] Attempting to get user from existing ID.");

                MKRequestUser getExisting = new MKRequestUser()
                {
                    action = UserDataSyncServiceAction.Existing,
                    identifier = new MKIdentifier()
                    {
                        type = UserDataSyncServiceIdType.MKNet,
                        id = testID
                    }
                };

                SendRequest(getExisting, ExistingUserCallback);
            }

            // No ID - try to recover based on device ID
            else
            {
                ExistingUserCallback(true, null);
            }
        }

        static void ExistingUserCallback(bool success, MKUser user)
        {
            // A failed request ends initialization with no user rather than falling back to the
            // device lookup. Because SetUser(null) leaves PlayerPrefs untouched, the saved ID is
            // tried again on the next attempt.
            if (success == false)
            {
                FinalizeInitialization(null);
                return;
            }
            // Successfully recovered an existing user
            if (user != null)
            {
                FinalizeInitialization(user);
                return;
            }

            // User didn't exist, try to get based on device ID
            if (MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
                Debug.Log("[MKUser] Attempting to recover by device ID: "+SystemInfo.deviceUniqueIdentifier);

            // Second lookup, keyed by the device ID and typed OriginalDevice.
            MKRequestUser getExisting = new MKRequestUser()
            {
                action = UserDataSyncServiceAction.Existing,
                identifier = new MKIdentifier()
                {
                    type = UserDataSyncServiceIdType.OriginalDevice,
                    id = SystemInfo.deviceUniqueIdentifier
                }
            };

            SendRequest(getExisting, DeviceUserCallback);
        }

        static void DeviceUserCallback(bool success, MKUser user)
        {
            if (success == false)
            {
                FinalizeInitialization(null);
                return;
            }
            // Sucessully recovered user by device ID
            if (user != null)
            {
                FinalizeInitialization(user);
                return;
            }

            // Stop here if we shouldn't create a new user
            if (initMode == InitMode.RecoverOnly)
            {
                FinalizeInitialization(user);
                return;
            }

            // No user found for device
            if (MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
                Debug.Log("[MKUser] No user for device ID, creating new user.");

            // Creates a user tied to this device's identifier.
            MKRequestUser createUser = new MKRequestUser()
            {
                action = UserDataSyncServiceAction.Create,
                identifier = DeviceIdentifier
            };

            SendRequest(createUser, NewUserCallback);
        }

        static void NewUserCallback(bool success, MKUser user)
        {
            // Error creating new user
            if (success == false)
            {
                FinalizeInitialization(null);
                return;
            }
            // Successfully created new user
            if (user != null)
            {
                FinalizeInitialization(user);
                return;
            }

            // Reached when the request succeeded but returned no user. The single-user SendRequest
            // also turns a user with an empty userId into null, so such a reply ends up here as
            // well.
            if (MKNetLogSettings.Instance.UserID != LoggingMode.None)
                Debug.LogError("[MKUser] Something's gone very wrong, unable to obtain user data or create new user.");
            FinalizeInitialization(null);
        }

        static void FinalizeInitialization(MKUser user)
        {
            // SetUser runs before the flags change, so onUserSet listeners still see initializing
            // as true.
            SetUser(user);

            initializing = false;
            initialized = true;
			if (onInitComplete != null)
			{
				// The bool passed tells whether a user was obtained. Clearing the callback
				// afterwards stops a later reconnect-driven finalize from calling it again.
				onInitComplete(CurrentUser != null);
				onInitComplete = null;
			}
        }

        #endregion

        /*	LOGIN/LOGOUT

				Functions to assosiate new IDs to current device user, or to look up existing user
				based on ID.
		*/
		#region login/logout
		
		public static void AuthenticatedWithThirdParty( UserDataSyncServiceIdType platform, string id, SuccessFailDelegate onComplete )
		{
			// Don't use this function for original device and mknet IDs
			if(platform == UserDataSyncServiceIdType.OriginalDevice || platform == UserDataSyncServiceIdType.MKNet)
			{
                // These two identifier types belong to the initialization chain; rejecting them
                // here keeps this path to third-party IDs only.
                if(MKNetLogSettings.Instance.UserID != LoggingMode.None)
                    Debug.LogError("[MKUser] AuthenticatedWithThirdParty will not process User or Device platform values.");
				if(onComplete != null)
                    onComplete(false);
                return;
			}

			if(string.IsNullOrEmpty(id))
			{
                if(MKNetLogSettings.Instance.UserID != LoggingMode.None)
                    Debug.LogError("[MKUser] Cannot authenticate with null or blank ID value.");
				if(onComplete != null)
					onComplete(false);
				return;
			}
					
			/* Check if this ID exists already on a different user, if so, we need to reassign the device ID to the
				 user that already exists on the server, and then setUser it to local
			*/
			if(MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
				Debug.Log(string.Format("[MKUser] AuthenticationCallback: Requesting existing user for platform - {0}   with ID: {1}",platform.ToString(),id));
			// Asks which user, if any, already owns this platform ID; the reply selects one of the
			// four branches below.
			MKRequestUser getExisting = new MKRequestUser()
			{
				action = UserDataSyncServiceAction.Existing,
				identifier = new MKIdentifier()
				{
					type = platform,
					id = id
				}
			};
			
			SendRequest(getExisting, new SingleUserDelegate((bool requestSuccess, MKUser conflictingUser) =>
			{
				// Request failed
				if(requestSuccess == false)
				{
                    if(MKNetLogSettings.Instance.UserID != LoggingMode.None)
                        Debug.LogError("[MKUser] Failed to associated id on server, try again later.");
					if(onComplete != null)
						onComplete(false);
				}

				// ID belongs to a different user on the server
				else if(conflictingUser != null && (CurrentUser == null || conflictingUser.userId != CurrentUser.userId))
				{
					// The ID belongs to a user other than the current one, or to any user while no
					// user is set. Example: the current user is A and the lookup returns B; the
					// device ID is reassigned to B and B becomes the current user.
					if(MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
						Debug.Log("[MKUser] AuthenticationCallback: Conflicting user found for this ID platform pair, reassigning device ID to existing user.");
					
					// Reassign device ID to conflicting user
					MKRequestUser assignDevice = new MKRequestUser()
					{
						action = UserDataSyncServiceAction.Reassign,
						identifier = conflictingUser.CreateIdentifier(UserDataSyncServiceIdType.OriginalDevice,SystemInfo.deviceUniqueIdentifier)
					};
					
					SendRequest(assignDevice, new SuccessFailDelegate((bool assignSuccess) =>
					{
						if(assignSuccess && MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
							Debug.Log("[MKUser] Assignment complete.");
                        else if(!assignSuccess && MKNetLogSettings.Instance.UserID != LoggingMode.None)
                            Debug.LogError("[MKUser] Failed to assign to new user.");
                        // SetUser runs whatever assignSuccess is; only onComplete carries the
                        // outcome of the reassignment.
                        SetUser(conflictingUser);
						if(onComplete != null)
							onComplete(assignSuccess);
					}));
				}
				
				// User already exists locally
				else if(conflictingUser != null && conflictingUser.userId == CurrentUser.userId)
				{
					// Reached only with a non-null CurrentUser, because the branch above takes
					// every conflicting user while CurrentUser is null.
					if(MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
						Debug.Log("[MKUser] AuthenticationCallback: Platform ID already associated with local user.");
					
					if(onComplete != null)
						onComplete(true);
				}
				
				// No account on the server and no local user to attach the ID to
				else if(CurrentUser == null)
				{
					// No user owns the ID and none is set locally, so there is nothing to attach
					// it to.
					if(MKNetLogSettings.Instance.UserID != LoggingMode.None)
						Debug.LogError("[MKUser] No current user to associate id with.");
					if(onComplete != null)
						onComplete(false);
				}

				// All good, no conflicting user
				else
				{
					if(MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
						Debug.Log("[MKUser] AuthenticationCallback: all good, assigning new id value to current user and triggering sync");
					
					// No other user owns the ID, so it is attached to the current user.
					AssignID(CurrentUser, platform, id, (bool assignSuccess) =>
					         {
						if(onComplete != null)
							onComplete(assignSuccess);
					});
				}
			}));
		}
		
		public static void DisconnectThirdParty( UserDataSyncServiceIdType platform, string id, SuccessFailDelegate onComplete )
		{
			// With no current user nothing is sent and onComplete is not called.
			if(CurrentUser != null)
			{
				MKRequestUser disconnect = new MKRequestUser()
				{
					action = UserDataSyncServiceAction.Disconnect,
					identifier = CurrentUser.CreateIdentifier(platform,id)
				};
				
				SendRequest(disconnect, onComplete);
			}
		}

        /// <summary>
        /// Sends an Assign request built from the user's own identifier for this platform and ID.
        /// It reports the server's bool result to onComplete.
        /// </summary>
        private static void AssignID( MKUser user, UserDataSyncServiceIdType platform, string id, SuccessFailDelegate onComplete )
        {
            if(MKNetLogSettings.Instance.UserID == LoggingMode.Verbose)
                Debug.Log(string.Format("[MKUser] Assigning {0} ID to user {1}.",platform.ToString(),user.name));

            // Assign new ID to user via API
            MKRequestUser assign = new MKRequestUser()
            {
                action = UserDataSyncServiceAction.Assign,
                identifier = user.CreateIdentifier(platform,id)
            };
            SendRequest(assign, (bool success) =>
            {
                if(MKNetLogSettings.Instance.UserID == LoggingMode.Verbose && success)
                    Debug.Log("[MKUser] Assignment sucessful.");
                else if(MKNetLogSettings.Instance.UserID != LoggingMode.None && success == false)
                    Debug.LogError(string.Format("[MKUser] Assignment of identifier ({0} - {1}) failed.",platform,id));
                if (onComplete != null)
                    onComplete(success);
            });
        }

        /// <summary>
        /// Single point where the user changes: it updates CurrentUser, CurrentUserIdentifier, the
        /// saved ID and listeners together.
        /// </summary>
        static void SetUser( MKUser newData )
        {
			CurrentUser = newData;

			if(CurrentUser != null)
			{
				// Saving the ID lets the next TryGetUser find this user directly, before trying
				// the device ID.
				PlayerPrefs.SetString(GENERIC_ID_PREFS_KEY,CurrentUser.userId.ToString());

				CurrentUserIdentifier = new MKIdentifier()
				{
					type = UserDataSyncServiceIdType.MKNet,
					id = CurrentUser.userId,
                    userId = CurrentUser.userId
				};
			}
			else
			{
				// Clearing the identifier keeps it consistent with a null CurrentUser; the saved
				// PlayerPrefs ID is kept.
				CurrentUserIdentifier = null;
			}

			if(onUserSet != null)
				onUserSet(CurrentUser);
            
        }
		#endregion


		/* USER DATA INTERCHANGE
		
				Syncs the local user data to the server.
		*/
		#region user data

		/// <summary>
		/// If any of the local user data has changed, call this to sync local user data to server
		/// </summary>
		public static void SaveUserChanges()
		{
			// Sends CurrentUser as it stands, even when it is null. The result is only logged, and
			// no callback reports it to the caller.
			MKRequestUser syncRequest = new MKRequestUser()
			{
				action = UserDataSyncServiceAction.Sync,
				user = CurrentUser
			};
			
			SendRequest(syncRequest, (bool success) =>
			            {
				if(MKNetLogSettings.Instance.UserID == LoggingMode.Verbose && success)
					Debug.Log(string.Format("[MKUser] User sync sucessfull."));
                else if(MKNetLogSettings.Instance.UserID != LoggingMode.None && !success)
                    Debug.LogError(string.Format("[MKUser] User sync failed."));
			});
		}

		#endregion

        /*  IDENTITY FUNCTIONS
        */
        #region identity functions

        public static void GetUserIdForIdentifiers( MKIdentifier identifiers )
        {
        }

        public static void LinkIdentifiers( List<MKIdentifier> identifiers, IdentifierListDelegate callback )
        {
            // With no callback nothing is sent, since no one would receive the result.
            if (callback == null)
                return;

            // Posts to the same endpoint as SendRequest but with a link payload. An error yields
            // null, and otherwise the body is parsed as a list of identifiers.
            MKNet.SendPostRequest("users", null, new MKRequestUserIdLink(identifiers), (MKNet.Response response) =>
            {
                // Indicate failure
                if(response.IsError)
                {
                    callback(null);
                    return;
                }

                // Parse into List<MKIdentifier>
                List<MKIdentifier> targetNames = JsonConvert.DeserializeObject<List<MKIdentifier>>(response.json);

                // Pass on to callback
                callback(targetNames);
            });
        }

        #endregion

        /*  UTIL FUNCTIONS
        
        */
        #region util functions
        
		delegate void MultiUserDelegate( bool success, List<MKUser> users );
		/// <summary>
		/// Used for replies that carry a user object, such as lookups and creation.
		/// </summary>
		delegate void SingleUserDelegate( bool success, MKUser user );
		/// <summary>
		/// Signature of onUserSet; the user may be null.
		/// </summary>
		public delegate void UserDelegate( MKUser user );

		/// <summary>
		/// Returns false on a transport error; otherwise the body is parsed as a JSON boolean, so a
		/// server reply of false also counts as failure.
		/// </summary>
		static void SendRequest( MKRequestUser postData, SuccessFailDelegate callback )
		{
			MKNet.SendPostRequest("users", 
			                      null, 
			                      postData, 
			                      (MKNet.Response response) =>
			                      {
						if(callback != null)
						{
                            if (response.IsError)
							    callback(false);
						    else
                                callback(Newtonsoft.Json.JsonConvert.DeserializeObject<bool>(response.json));
                        }
			});
		}
		/// <summary>
		/// Returns success true whenever the request itself succeeded, even when no user came back;
		/// callers tell "found" from "not found" by the user being null.
		/// </summary>
		static void SendRequest( MKRequestUser postData, SingleUserDelegate callback )
		{
			MKNet.SendPostRequest("users", 
			                      null, 
			                      postData, 
			                      (MKNet.Response response) =>
			                      {
						if(callback != null)
						{
                            if (response.IsError)
                                callback(false,null);
                            else
                            {
                                // A user with a null or empty userId is treated as absent.
                                // Example: a body of {"userId":""} gives callback(true, null),
                                // which the initialization chain reads as "not found".
                                MKUser resultUser = Newtonsoft.Json.JsonConvert.DeserializeObject<MKUser>(response.json);
                                if (resultUser != null )
                                {
                                    if(string.IsNullOrEmpty(resultUser.userId))
                                        resultUser = null;
                                }
                                callback(true,resultUser);
                            }
						}
			});
		}
        #endregion
    }
}
