/*
 * Builds popup messages. ShowMessage looks up the title, description and button layout for a
 * MessageType, clones the MessagePanel registered with PanelManager under its scalar parent, fills
 * in the clone and shows it. The confirm and cancel handlers run optional delegates, then Cleanup
 * clears both delegates and hides the panel. OnHide destroys clones but keeps the registered
 * template.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using TorvaRa;

public class MessagePanel : Panel
{
    public delegate void OnMessageDelegate();

    /// <summary>
    /// Confirm and cancel callbacks. Both are cleared after either button is pressed, so each fires
    /// at most once for each message.
    /// </summary>
    public OnMessageDelegate messageDelegate;
    public OnMessageDelegate cancelDelegate;

    public enum MessageType
    {
        Generic,
        CatLimitReached,
        NoRoomAvailable,
        SavePhotoConfirmation,
        BuyGemsQuestion,
        BuyCoinsQuestion,
        AreYouSure,
        SkipQuestConfirm,
        TitleAndMessage,
        SpendGemsQuestion,
    }

    public Sprite GemSprite
    {
        get
        {
            return gemSprite;
        }
    }

    /// <summary>
    /// Selects which of the three button objects ShowMessage activates.
    /// </summary>
    private enum ButtonGroup
    {
        Single,
        Double,
        Item,
    }

    /// <summary>
    /// The content chosen for one message type, before it is copied into a panel clone.
    /// </summary>
    private struct Message
    {
        public string title;
        public string description;
        public Sprite itemSprite;
        public ButtonGroup buttonGroup;
    }

    /// <summary>
    /// Receives the same text as title.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI titleBack;

    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private TextMeshProUGUI description;

    [SerializeField]
    private GameObject singleButton;

    [SerializeField]
    private GameObject doubleButton;

    [SerializeField]
    private GameObject itemButton;

    [SerializeField]
    private UnityEngine.UI.Image itemSprite;

    [SerializeField]
    private TextMeshProUGUI itemCountText;

    [SerializeField]
    private TextMeshProUGUI itemButtonText;

    [SerializeField]
    private Sprite gemSprite;

    protected override void OnShow()
    {
        base.OnShow();
    }

    /// <summary>
    /// Only clones are destroyed on hide. The instance that PanelManager returns is the template
    /// and stays alive for future messages.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

        if (PanelManager.Instance.GetPanel<MessagePanel>() != this)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// How extraData is used depends on the type. Generic takes element 0 as the description, and
    /// TitleAndMessage takes element 0 as the title and element 1 as the description. The other
    /// types handle extraData as the following cases note, some ignore it, and a type with no case
    /// returns null.
    /// </summary>
    private static Message? GetMessageInfo(MessageType type, params string[] extraData)
    {
        switch (type)
        {
            case MessageType.Generic:
                return new Message
                {
                    title = Translation.Get("Game/ShortTitle"),
                    description = extraData != null && extraData.Length > 0 ? extraData[0] : string.Empty,
                    buttonGroup = ButtonGroup.Single,
                };

            case MessageType.TitleAndMessage:
                return new Message
                {
                    title = extraData != null && extraData.Length > 0 ? extraData[0] : Translation.Get("Default/Game/ShortTitle"),
                    description = extraData != null && extraData.Length > 1 ? extraData[1] : string.Empty,
                    buttonGroup = ButtonGroup.Single,
                };

            case MessageType.CatLimitReached:
                return new Message
                {
                    title = Translation.Get("Panels/Common/Term/UhOh"),
                    description = Translation.Get("Panels/MessagePanel/{0}/Description", type),
                    buttonGroup = ButtonGroup.Single,
                };

            case MessageType.NoRoomAvailable:
                // The extraData array is passed as format arguments, so {0}, {1} and so on in the
                // translated description take its elements in order.
                return new Message
                {
                    title = Translation.Get("Panels/MessagePanel/{0}/Title", type),
                    description = string.Format(Translation.Get("Panels/MessagePanel/{0}/Description", type), extraData),
                    buttonGroup = ButtonGroup.Single,
                };

            case MessageType.SavePhotoConfirmation:
                return new Message
                {
                    title = Translation.Get("Panels/MessagePanel/{0}/Title", type),
                    description = Translation.Get("Panels/MessagePanel/{0}/Description", type),
                    buttonGroup = ButtonGroup.Single,
                };

            case MessageType.BuyGemsQuestion:
                return new Message
                {
                    title = Translation.Get("Panels/MessagePanel/{0}/Title", type),
                    description = Translation.Get("Panels/MessagePanel/{0}/Description", type),
                    buttonGroup = ButtonGroup.Double,
                };

            case MessageType.BuyCoinsQuestion:
                return new Message
                {
                    title = Translation.Get("Panels/MessagePanel/{0}/Title", type),
                    description = Translation.Get("Panels/MessagePanel/{0}/Description", type),
                    buttonGroup = ButtonGroup.Double,
                };

            // extraData is passed as the arguments of Translation.Get with the pattern "{0}".
            case MessageType.AreYouSure:
                return new Message
                {
                    title = Translation.Get("Panels/Common/Term/AreYouSure"),
                    description = Translation.Get("{0}", extraData),
                    buttonGroup = ButtonGroup.Double,
                };
            // Element 0 is parsed as a count for the currency text, and this type uses the item
            // button layout.
            case MessageType.SkipQuestConfirm:
                return new Message
                {
                    title = Translation.Get("Panels/MessagePanel/{0}/Title", type),
                    description = Utils.IconAndText.SpendCurrency(true, GetCount(extraData.Length > 0 ? extraData[0] : string.Empty)),
                    buttonGroup = ButtonGroup.Item,
                };
            case MessageType.SpendGemsQuestion:
                return new Message
                {
                    title = Translation.Get("Panels/Common/Term/AreYouSure"),
                    description = Utils.IconAndText.SpendCurrency(true, GetCount(extraData.Length > 0 ? extraData[0] : string.Empty)),
                    buttonGroup = ButtonGroup.Double,
                };
        }

        return null;
    }

    /// <summary>
    /// Returns the parsed integer, or 0 after logging a message when the text is not a valid
    /// integer. For example, "25" gives 25, and "abc" or an empty string gives 0.
    /// </summary>
    private static int GetCount(string text)
    {
        int count = 0;
        if (!Int32.TryParse(text, out count))
        {
            Debug.Log("Unable to convert parameter to integer");
        }

        return count;
    }

	/// <summary>
	/// The single-callback overload also clears any earlier cancel callback.
	/// </summary>
	public void SetMessageDelegate(OnMessageDelegate messageDelegate)
    {
        this.messageDelegate = messageDelegate;
        this.cancelDelegate = null;
    }

    public void SetMessageDelegate(OnMessageDelegate confirmDelegate, OnMessageDelegate cancelDelegate)
    {
        this.messageDelegate = confirmDelegate;
        this.cancelDelegate = cancelDelegate;
    }

    /// <summary>
    /// Runs the confirm callback, if one is set, before the panel hides.
    /// </summary>
    public void OnConfirm()
    {
        if (messageDelegate != null)
        {
            messageDelegate();
        }

        Cleanup();
    }

    public void OnCancel()
    {
        if (this.cancelDelegate != null)
        {
            this.cancelDelegate();
        }

        Cleanup();
    }

    /// <summary>
    /// Both delegates are cleared before Hide, so a clone destroyed in OnHide holds no callbacks.
    /// </summary>
    private void Cleanup()
    {
        this.messageDelegate = null;
        this.cancelDelegate = null;
        Hide();
    }

    /// <summary>
    /// Switches the panel to the item button layout with the given sprite, label and count. It is
    /// meant for the instance that ShowMessage returns.
    /// </summary>
    public void SetItemButton(Sprite sprite, string label, int count)
    {
        itemButtonText.text = label;
        itemCountText.text = count.ToString();
        itemSprite.sprite = sprite;

        doubleButton.SetActive(false);
        singleButton.SetActive(false);
        itemButton.SetActive(true);
    }

    /// <summary>
    /// Returns the shown clone so that callers can attach delegates or an item button. It returns
    /// null after logging an error when the type has no message info.
    /// </summary>
    public static MessagePanel ShowMessage(MessageType type, params string[] extraData)
    {
        Message? message = GetMessageInfo(type, extraData);
        if (message != null)
        {
            // A fresh copy of the registered template is made for each message, so several
            // messages can be open at once.
            MessagePanel messagePanel = Instantiate(PanelManager.Instance.GetPanel<MessagePanel>(), PanelManager.Instance.ScalarParent);
            messagePanel.doubleButton.SetActive(message.Value.buttonGroup == ButtonGroup.Double);
            messagePanel.singleButton.SetActive(message.Value.buttonGroup == ButtonGroup.Single);
            messagePanel.itemButton.SetActive(message.Value.buttonGroup == ButtonGroup.Item);
            messagePanel.title.text = messagePanel.titleBack.text = message.Value.title;
            messagePanel.description.text = message.Value.description;
            messagePanel.Show();
            return messagePanel;
        }
        Debug.LogError("Unable to generate message for type " + type.ToString());
        return null;
    }

    /// <summary>
    /// Left empty, so the back action does not dismiss the message.
    /// </summary>
    public override void OnBackPressed()
    {
    }
}
