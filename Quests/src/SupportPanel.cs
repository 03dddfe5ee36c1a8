/*
 * Support request form: the player enters an email address and a message and submits, and the
 * panel swaps the input group for a sending group until MKSupport calls back. The callback
 * restores the inputs, picks a translated message for the outcome, closes the panel unless the
 * error lies with the input, and shows the message in a generic message panel. Inputs are emptied
 * only in OnHide.
 */
using UnityEngine;
using TMPro;
using TorvaRa.Networking;

public class SupportPanel : Panel
{
    #region ### VARIABLES ###

    [Header("Groups")]
    [SerializeField]
    private GameObject inputGroup = null;

    [SerializeField]
    private GameObject sendingGroup = null;

    [Header("Inputs")]
    [SerializeField]
    private TMP_InputField emailInput = null;

    [SerializeField]
    private TMP_InputField messageInput = null;

    #endregion VARIABLES ###

    #region ### CONSTRUCTORS & DESTRUCTORS ###

    public SupportPanel()
    {
    }

    #endregion CONSTRUCTORS & DESTRUCTORS ###

    #region ### METHODS ###

    protected override void OnShow()
    {
        base.OnShow();
        this.inputGroup.SetActive(true);
        this.sendingGroup.SetActive(false);
    }

    /// <summary>
    /// Hiding the inputs while sending keeps the form from being submitted again before the
    /// callback arrives.
    /// </summary>
    public void ButtonEvent_OnSubmit()
    {
        this.inputGroup.SetActive(false);
        this.sendingGroup.SetActive(true);

        MKSupport.SendSupportRequest(this.emailInput.text, this.messageInput.text, this.SubmitCallback);
    }

    protected override void OnHide()
    {
        base.OnHide();
        this.emailInput.text = string.Empty;
        this.messageInput.text = string.Empty;
    }

    private void SubmitCallback(bool success, MKSupport.Error error)
    {
        bool fail = !success;
        string message = string.Empty;

        // Bad email and bad message keep fail true, so the panel stays open with the typed text
        // for the player to correct. A ticket limit or any other error sets fail false and closes
        // the panel, as success does.
        if (!success)
        {
            switch (error)
            {
                case MKSupport.Error.BadEmail:
                    message = Translation.Get("MKNet/Support/InvalidEmail");
                    break;

                case MKSupport.Error.BadMessage:
                    message = Translation.Get("MKNet/Support/InvalidMessage");
                    break;

                case MKSupport.Error.MaxTicketLimit:
                    message = Translation.Get("MKNet/Support/TooManyTickets");
                    fail = false;
                    break;

                default:
                    message = Translation.Get("MKNet/Support/GenericError");
                    fail = false;
                    break;
            }
        }
        else
        {
            message = Translation.Get("MKNet/Support/Submitted");
        }

        this.inputGroup.SetActive(true);
        this.sendingGroup.SetActive(false);

        if (!fail)
        {
            this.Hide();
        }

        // The message panel shows on every outcome, over or after this panel.
        var messagePanel = MessagePanel.ShowMessage(MessagePanel.MessageType.Generic, message);
    }

    #endregion METHODS ###
}
