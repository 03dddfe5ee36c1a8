/*
 * Sends email registration, email verification and email status requests through MKNet and reports
 * each result to the caller asynchronously. All three methods post to the same "emailregistration"
 * endpoint with no extra headers, so only the request body type tells the server which operation
 * is meant. Errors are logged and turned into a false or default result instead of being thrown.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace TorvaRa.Networking.EmailRegistration
{
    public class MKEmailRegistration
    {
        public delegate void RegistrationStatusDelegate(EmailStatus status);

        public static void RegisterEmail(string email, string firstName, string lastName, bool sendVerificationEmail, SuccessFailDelegate callback)
        {
            MKRequestRegisterEmail requestData = new MKRequestRegisterEmail(email, firstName, lastName, sendVerificationEmail);
            // The lambda runs later, once MKNet has finished the request including any retries,
            // and the caller receives true only when the response carries no error text.
            MKNet.SendPostRequest("emailregistration", null, requestData,
                (result) =>
                {
                    if (result.IsError)
                    {
                        Debug.LogError("[EmailRegistration] Error registering email: " + result.error);
                    }

                    callback?.Invoke(!result.IsError);
                });
        }

        public static void VerifyEmail(string email, string verificationCode, SuccessFailDelegate callback)
        {
            MKRequestEmailVerify requestData = new MKRequestEmailVerify(email, verificationCode);
            MKNet.SendPostRequest("emailregistration", null, requestData,
                (result) =>
                {
                    if (result.IsError)
                    {
                        Debug.LogError("[EmailRegistration] Error verifying email: " + result.error);
                    }

                    callback?.Invoke(!result.IsError);
                });
        }

        public static void CheckEmailStatus(string email, RegistrationStatusDelegate callback)
        {
            MKRequestEmailStatus requestData = new MKRequestEmailStatus(email);
            MKNet.SendPostRequest("emailregistration", null, requestData,
                (result) =>
                {
                    if (result.IsError)
                    {
                        Debug.LogError("[EmailRegistration] Error checking email status: " + result.error);
                        // On error the caller receives default(EmailStatus) instead of a parsed
                        // status.
                        callback?.Invoke(default(EmailStatus));
                    }
                    else
                    {
                        // The status is parsed from Response.json, which MKNet fills with the
                        // server's responseData string.
                        var status = JsonConvert.DeserializeObject<EmailStatus>(result.json);
                        callback.Invoke(status);
                    }
                });
        }
    }
}
