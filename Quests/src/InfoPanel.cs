using UnityEngine;
using TMPro;
using TorvaRa;

/// <summary>
/// Support panel that shows the player's ID, if one is stored, and opens a prefilled support email.
/// </summary>
public class InfoPanel : MonoBehaviour
{
   private const string supportEmail = "support@studio.example";
   private const string supportSubject = "KK Technical Support Issue";

   #region Internal
   [SerializeField]
   private GameObject userIDObject;
   [SerializeField]
   private TextMeshProUGUI userIDText;
   private string userID = string.Empty;

   private void OnEnable()
   {
      DisplayInformation();
   }

   /// <summary>
   /// Shows the players information. This is their UserID and the contact/support email
   /// </summary>
   private void DisplayInformation()
   {
      // CanShowUserID also refreshes the userID field, which ConstructSupportEmail reads later.
      if(CanShowUserID())
      {
         userIDText.text = userID;
      }
      else
      {
         userIDText.text = Translation.Get("Panels/InfoPanel/Unregistered");
      }

   }

   /// <summary>
   /// Opens the users email app, filling the email and subject fields with the corresponding text in supportEmail and supportSubject
   /// </summary>
   public void EmailSupportPressed()
   {
      ConstructSupportEmail();
   }
   
   public void ClosePressed()
   {
      gameObject.SetActive(false);
   }

   /// <summary>
   /// https://wiki.unity3d.com/index.php/MailTo
   /// </summary>
   /// <param name="mailto"></param>
   /// <param name="subject"></param>
   /// <param name="body"></param>
   /// <returns></returns>
   private string ConstructMailToURL(string mailto, string subject = "", string body = "")
   {
      // An empty address yields an empty string, which is then handed straight to OpenURL.
      if(string.IsNullOrEmpty(mailto))
      {
         return string.Empty;
      }

      // The whole URL
      var MailTo = string.Format("mailto:{0}?subject={1}&body={2}", mailto, MyEscapeURL(subject), MyEscapeURL(body));
      Debug.Log(MailTo);
      return MailTo;
   }

   /// <summary>
   /// Creates the mail to url and opens it in the users email app. Prepopulates
   /// the email address and subject with info submitted
   /// </summary>
   private void ConstructSupportEmail()
   {
      string subject = supportSubject;

      string body = string.Empty;
      // Each line ends in a newline, which is escaped to %0A by MyEscapeURL.
      body += string.Format("Application Version: {0}\n", Application.version);
      if (!string.IsNullOrEmpty(userID))
      {
         body += string.Format("User ID: {0}\n", userID);
      }
      else
      {
         // The format call ignores userID here; the text is fixed.
         body += string.Format("User ID: UNREGISTERED\n", userID);
      }
      body += string.Format("{0}\n", Translation.Get("Panels/InfoPanel/TechnicalIssueInformationRequest"));
      body += "Issue Description: \n";

      Application.OpenURL(ConstructMailToURL(supportEmail, subject, body));
   }

   /// <summary>
   /// Determines if logged into MKNet thus has a userID
   /// </summary>
   /// <returns></returns>
   private bool CanShowUserID()
   {
      userID = GetUserID();
      return !System.String.IsNullOrEmpty(userID);
   }

   /// <summary>
   /// Get the UserID from MKPlayerPrefs
   /// </summary>
   /// <returns></returns>
   private string GetUserID()
   {
      if (TorvaRa.MKPlayerPrefs.HasKey("MKNet_UserID"))
      {
         userID = TorvaRa.MKPlayerPrefs.GetString("MKNet_UserID", string.Empty);
         return userID;
      }

      return string.Empty;
   }

   private string MyEscapeURL(string url)
   {
      // EscapeURL writes spaces as "+", which mail apps show literally, so they are turned into
      // %20.
      return WWW.EscapeURL(url).Replace("+", "%20");
   }

   #endregion

}
