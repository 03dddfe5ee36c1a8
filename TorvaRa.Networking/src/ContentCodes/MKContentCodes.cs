/*
 * Redeems a content code with the server at most once per player. The code is upper-cased and
 * checked against a locally stored list of redeemed codes, and it is posted to /contentcode only
 * if it is not in that list. The list is read lazily into a static field from MKUserData as a JSON
 * array on the first request, and it is written back after each successful parse. The caller
 * always gets either an error string or parsed content, never both.
 */
using TorvaRa.Networking.UserData;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TorvaRa.Networking.ContentCodes
{
    public static class MKContentCodes
    {
        /// <summary>
        /// The error argument is null exactly when content is non-null.
        /// </summary>
        public delegate void ContentCodeDelegate(string error, MKContentCode content);



        const string REDEEMED_CODES_LIST_KEY = "MKNet_ContentCodes_Redeemed";

        private static List<string> redeemedIds;


        public static void RequestContent(string contentCode, ContentCodeDelegate onComplete)
        {
            // Upper-casing before both the lookup and the storage makes "abc1" and "ABC1" count as
            // the same code.
            contentCode = contentCode.ToUpper();

            // load redeemedIds if we haven't already
            if (redeemedIds == null)
            {
                string redeemedString = MKUserData.GetString(REDEEMED_CODES_LIST_KEY);

                if (string.IsNullOrEmpty(redeemedString))
                    redeemedIds = new List<string>();
                else
                    redeemedIds = JsonConvert.DeserializeObject<List<string>>(redeemedString);

                // drop a leading empty entry
                if (redeemedIds.Count > 0 && string.IsNullOrEmpty(redeemedIds[0]))
                    redeemedIds.RemoveAt(0);
            }

            // player has already entered this code, no need to proceed.
            if (redeemedIds.Contains(contentCode))
            {
                // This rejection reaches the caller before RequestContent returns, while server
                // results arrive later through the request callback.
                onComplete("This code has already been redeemed.", null);
            }
            else
            {
                MKNet.SendPostRequest("/contentcode", null,
                    new MKRequestContentCode(contentCode), (result) =>
                {
                    if(result.IsError)
                        onComplete(result.error, null);
                    else
                    {
                        MKContentCode content = JsonConvert.DeserializeObject<MKContentCode>(result.json);

                        if(content == null)
                            onComplete("Failed to parse response.", null);
                        else
                        {
                            onComplete(null, content);
                            // The code is recorded only after onComplete returns. The whole list
                            // is then re-serialized and saved again.
                            redeemedIds.Add(contentCode);
                            MKUserData.SetString(REDEEMED_CODES_LIST_KEY, JsonConvert.SerializeObject(redeemedIds));
                        }
                    }
                });
            }
        }
    }
}
