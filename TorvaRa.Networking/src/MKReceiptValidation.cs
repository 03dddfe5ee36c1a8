/*
 * Sends a purchase receipt to the "validation" endpoint of the IAP verification server through
 * MKNet and reports whether it was accepted through a required callback.
 */
using UnityEngine;
using Newtonsoft.Json;
using TorvaRa.Networking;
using TorvaRa.Networking.IAPValidation;

public static class MKReceiptValidation
{
    public delegate void VerificationCallback(bool verified);
    
    public static void VerifyReceipt(string receiptData, VerificationCallback callback)
    {
        // The callback is checked before any request is made, so a null callback throws at once
        // instead of failing later in the response handler.
        if (callback == null)
        {
            throw new System.ArgumentNullException("VerificationCallback cannot be null.");
        }

        const ServerType server = ServerType.IAPVerification;
        const string endpoint = "validation";

        MKRequestIAPValidate requestData = new MKRequestIAPValidate();
        requestData.receipt = receiptData;

        MKNet.SendPostRequest(server, endpoint, null, requestData, response =>
        {
            if (response.IsError)
            {
                callback.Invoke(false);
            }
            else
            {
                var validationResponse = JsonConvert.DeserializeObject<MKIAPValidationRepsonse>(response.json);
                // Only a non-error response that parses to a result other than INVALID counts as
                // verified; request errors and responses that parse to null both report false.
                callback.Invoke(validationResponse != null && validationResponse.result != VerificationResult.INVALID);
            }
        }); 
    }
}
