// Stands in for the backend's shared DTO contract: the wire names of MKNet's request and reply types, in one place.
namespace GameServer
{
    public static class Names
    {
        // Short names of request body types ($type, before the assembly, after the last '.' or '+').
        public const string UserDataChanges = "MKRequestUserDataChanges", UserIdLink = "MKRequestUserIdLink";
        public const string PostNotification = "MKRequestPostNotification", RemoveNotifications = "MKRequestRemoveNotifications";
        public const string RegisterEmail = "MKRequestRegisterEmail", EmailVerify = "MKRequestEmailVerify";

        // Request fields (read case-insensitively). A request without $type is told apart by these.
        public const string Body = "body", Action = "action", Identifier = "identifier", User = "user";
        public const string IdType = "type", Id = "id", UserId = "userId", Name = "name";
        public const string Changes = "changes", DeleteKeys = "deleteKeys", ClientVersion = "clientVersion", FullReplace = "fullReplace";
        public const string Integers = "integers", Floats = "floats", Strings = "strings";
        public const string Version = "version", RequestVersion = "clientVersion", ContentCode = "contentCode";
        public const string Email = "email", Message = "message", VerificationCode = "verificationCode";
        public const string FirstName = "firstName", LastName = "lastName", SendVerification = "sendVerificationEmail";
        public const string Notifications = "notifications", Json = "json", TargetUser = "targetUser";
        public const string RemoveOnGet = "removeOnGet", NotificationIds = "notificationIds", Receipt = "receipt";

        // Reply fields.
        public const string ServerVersion = "serverVersion", ServerData = "serverData", Config = "config", Result = "result";

        // UserDataSyncServiceAction and UserDataSyncServiceIdType numbers; VerificationResult numbers.
        public const int Existing = 0, Create = 1, Assign = 2, Reassign = 3, Disconnect = 4, Sync = 5;
        public const int MKNetId = 1;
        public const int Invalid = 0, Valid = 1;

        // EmailStatus numbers, answered as a bare enum number.
        public const int EmailNotRegistered = 0, EmailUnverified = 1, EmailVerified = 2;
    }
}
