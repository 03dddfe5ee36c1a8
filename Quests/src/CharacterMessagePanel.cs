/*
 * Shows a modal message from a character portrait with a title, a body and one to three buttons,
 * and runs the confirm or cancel delegate the caller sets. Each static ShowMessage variant clones
 * the panel registered with PanelManager under ScalarParent, fills in the text, picks which
 * buttons appear and shows the clone. Pressing a button runs its delegate once, then clears both
 * delegates and hides. On hide the portrait sprite is destroyed or released depending on how it
 * was loaded, and any clone that is not the registered panel destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CharacterMessagePanel : Panel
{
    public delegate void OnMessageDelegate();

	[Header("Message")]
    [SerializeField] private TextMeshProUGUI titleBack;
	[SerializeField] private TextMeshProUGUI title;
	[SerializeField] private TextMeshProUGUI message;
	[SerializeField] private Image character;

	[Header("Buttons")]
	[SerializeField] private MessageButton noButton;
	[SerializeField] private MessageButton yesButton;
	[SerializeField] private MessageButton itemButton;
    [SerializeField] private Image cancelImage;
    [SerializeField] private Image confirmImage;

	/// <summary>
	/// Groups a button's root object with its optional label, count text and icon; ConfigureButton
	/// skips any of these left unassigned.
	/// </summary>
	[System.Serializable]
	private struct MessageButton
	{
		public GameObject gameObject;
		public TextMeshProUGUI text;
		public TextMeshProUGUI count;
		public Image image;
	}

    /// <summary>
    /// True when the portrait sprite was made from a texture loaded at runtime, so OnHide destroys
    /// it instead of releasing it back to SpriteLookup.
    /// </summary>
    private bool isTextureLoad = false;
    public bool IsTextureLoad
    {
        get { return isTextureLoad; }
        set { isTextureLoad = value; }
    }
    public OnMessageDelegate confirmDelegate;
	public OnMessageDelegate cancelDelegate;
    /// <summary>
    /// Read and reset to false by OnShow, so a ShowButtonIcons call affects only one showing.
    /// </summary>
    private bool showIcons = false;

    public CharacterMessagePanel() { }

    protected override void OnShow()
    {
        base.OnShow();
        cancelImage.gameObject.SetActive(showIcons);
        confirmImage.gameObject.SetActive(showIcons);
        showIcons = false;
    }

    protected override void OnHide()
	{
		base.OnHide();
        Debug.Log("hide character message panel");
        // A runtime-loaded sprite is destroyed outright; a sprite from resources goes back through
        // SpriteLookup.
        if (IsTextureLoad)
        {
            Destroy(character.sprite);
        }
        else
        {
            SpriteLookup.ReleaseResourceSprite(character.sprite);
        }

        // Instances made by GetPanelInstance are clones, so they destroy their own GameObject; the
        // registered panel stays alive for later cloning.
        if (PanelManager.Instance.GetPanel<CharacterMessagePanel>() != this)
        {
            Debug.Log("delete character message panel");
            Destroy(gameObject);
        }
    }

	/// <summary>
	/// The cancel delegate may be omitted; OnCancel then only closes the panel.
	/// </summary>
	public void SetMessageDelegate(OnMessageDelegate confirmDelegate, OnMessageDelegate cancelDelegate = null)
	{
		this.confirmDelegate = confirmDelegate;
		this.cancelDelegate = cancelDelegate;
	}

    public void ShowButtonIcons(bool show = true)
    {
        showIcons = show;
    }

	public void OnConfirm()
	{
		if (confirmDelegate != null)
		{
			confirmDelegate();
		}

		// Cleanup clears both delegates before hiding, so a second press cannot run a callback
		// again.
		Cleanup();
	}

	public void OnCancel()
	{
		if (cancelDelegate != null)
		{
			cancelDelegate();
		}

		Cleanup();
	}

	private void Cleanup()
	{
		confirmDelegate = null;
		cancelDelegate = null;
		Hide();
	}

	#region Display
	/// <summary>
	/// Show a message from a character with one (confirm) button.
	/// </summary>
	/// <param name="character">The Sprite of the character.</param>
	/// <param name="title">The title of the message.</param>
	/// <param name="message">The body of the message.</param>
	/// <param name="confirmButton">The text that will be displayed on the confirm button.</param>
	/// <returns>The CharacterMessagePanel that was generated; used to set a confirmation action.</returns>
	public static CharacterMessagePanel ShowMessage(Sprite character, string title, string message, string confirmButton)
	{
		CharacterMessagePanel instance = GetPanelInstance(character, title, message);

		instance.itemButton.gameObject.SetActive(false);

		instance.yesButton.gameObject.SetActive(true);
		instance.noButton.gameObject.SetActive(false);
		instance.ConfigureButton(instance.yesButton, confirmButton);

		instance.Show();

		return instance;
	}

	/// <summary>
	/// Show a message from a character with two buttons (confirm and cancel - in that order)
	/// </summary>
	/// <param name="character">The Sprite of the character.</param>
	/// <param name="title">The title of the message.</param>
	/// <param name="message">The body of the message.</param>
	/// <param name="cancelButton">The text that will be displayed on the cancel button.</param>
	/// <param name="confirmButton">The text that will be displayed on the confirm button.</param>
    /// <param name="isTextureLoad">The character texture is loaded from disk, if this is set, the texture will be destroyed after the panel is disabled.</param>
	/// <returns></returns>
	public static CharacterMessagePanel ShowMessage(Sprite character, string title, string message, string cancelButton, string confirmButton, bool isTextureLoad = false)
	{
		CharacterMessagePanel instance = GetPanelInstance(character, title, message);

		instance.itemButton.gameObject.SetActive(false);

		instance.yesButton.gameObject.SetActive(true);
		instance.noButton.gameObject.SetActive(true);
		instance.ConfigureButton(instance.noButton, cancelButton);
		instance.ConfigureButton(instance.yesButton, confirmButton);
        instance.IsTextureLoad = isTextureLoad;
		instance.Show();

		return instance;
	}

	/// <summary>
	/// Uses the item button in place of the plain confirm button, showing the given sprite and
	/// count next to the label.
	/// </summary>
	public static CharacterMessagePanel ShowMessage(Sprite character, string title, string message, string cancelButton, string confirmButton, Sprite confirmSprite, int confirmCount)
	{
		CharacterMessagePanel instance = GetPanelInstance(character, title, message);

		instance.itemButton.gameObject.SetActive(true);

		instance.yesButton.gameObject.SetActive(false);
		instance.noButton.gameObject.SetActive(true);
		instance.ConfigureButton(instance.noButton, cancelButton);
		instance.ConfigureButton(instance.itemButton, confirmButton, confirmSprite, confirmCount);

		instance.Show();

		return instance;
	}

	public static CharacterMessagePanel ShowDonationMessage(Sprite character, string message, Sprite confirmSprite = null, int confirmCount = 0)
	{
		// The item variant is used only when a sprite is given and the count is positive;
		// otherwise a plain YES/NO message is shown.
		if (confirmSprite != null && confirmCount > 0)
		{
			return ShowMessage(character, Translation.Get("Panels/Common/Term/AreYouSure"), message, Translation.Get("Panels/Common/Term/NO"), Translation.Get("Panels/Common/Term/YES"), confirmSprite, confirmCount);
		}

		return ShowMessage(character, Translation.Get("Panels/Common/Term/AreYouSure"), message, Translation.Get("Panels/Common/Term/NO"), Translation.Get("Panels/Common/Term/YES"));
	}

	public static CharacterMessagePanel ShowMoveMessage(Sprite character, string message, Sprite confirmSprite = null, int confirmCount = 0, bool isTextureLoad = false)
	{
		// As with donations, but only the plain YES/NO branch passes isTextureLoad on; the item
		// branch leaves it false.
		if (confirmSprite != null && confirmCount > 0)
		{
			return ShowMessage(character, Translation.Get("Panels/Common/Term/AreYouSure"), message, Translation.Get("Panels/Common/Term/NO"), Translation.Get("Panels/Common/Term/YES"), confirmSprite, confirmCount);
		}
        Debug.Log("show character message panel");
        return ShowMessage(character, Translation.Get("Panels/Common/Term/AreYouSure"), message, Translation.Get("Panels/Common/Term/NO"), Translation.Get("Panels/Common/Term/YES"), isTextureLoad);
    }

    private static CharacterMessagePanel GetPanelInstance(Sprite character, string title, string message)
	{
		// Clones the registered panel template under ScalarParent, so several messages can be open
		// at once.
		CharacterMessagePanel instance = Instantiate(PanelManager.Instance.GetPanel<CharacterMessagePanel>(), PanelManager.Instance.ScalarParent);
		instance.character.sprite = character;
		instance.title.text = instance.titleBack.text = title;
		instance.message.text = message;

		return instance;
	}

	/// <summary>
	/// The struct is copied, but its fields reference scene components, so the changes reach the
	/// real button. With the default count of -1, any assigned count label shows "-1".
	/// </summary>
	private void ConfigureButton(MessageButton button, string text, Sprite sprite = null, int count = -1)
	{
		if (button.text != null)
		{
			button.text.text = text;
		}

		if (button.image != null)
		{
			button.image.sprite = sprite;
		}

		if (button.count != null)
		{
			button.count.text = count.ToString();
		}
	}

	/// <summary>
	/// Left empty so the back button cannot dismiss the message; only its buttons close it.
	/// </summary>
	public override void OnBackPressed()
	{
	}
	#endregion

}
