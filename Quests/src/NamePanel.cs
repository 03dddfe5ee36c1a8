/*
 * Lets the player rename a cat. Configure stores the cat's attributes, picks a thumbnail and calls
 * Show, and OnShow copies the current name into the input field and remembers it. OnRandomise
 * fills in a generated name. OnConfirm saves an accepted name, refreshes the menu of the cat under
 * the camera and reports to the delegate, while OnCancel reports the remembered name instead.
 * ForceRandom sets up a tutorial step that locks close and confirm and points a hand at the random
 * button until it is tapped. OnHide frees the thumbnail according to where it came from and
 * unlocks close.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;
using System.Linq;

public class NamePanel : Panel
{
    [SerializeField]
    private TMP_InputField input;

    [SerializeField]
    private KittyController catController;

    [SerializeField]
    private Transform catPivot;

    [SerializeField]
    private Image catImage;

    [SerializeField]
    private KittyButton closeButton;

    [SerializeField]
    private KittyButton randomButton;

    [SerializeField]
    private KittyButton confirmButton;

    /// <summary>
    /// The name at show time, which OnCancel passes to the delegate.
    /// </summary>
    string originalName;
    private CustomKittyAttributes attributes = null;
    public OnConfirmDelegate confirmDelegate;
    /// <summary>
    /// Pending request from ForceRandom, used by TryShowHand once the panel is active.
    /// </summary>
    private bool showHand;

    private TutorialHand tutorialHand;

    /// <summary>
    /// Set by Configure; tells OnHide whether to release the thumbnail to SpriteLookup or to
    /// destroy its texture.
    /// </summary>
    private bool spriteLoadedFromResources;

    public delegate void OnConfirmDelegate(string name);

    // Start is called before the first frame update
    void Start()
    {
        input.contentType = TMP_InputField.ContentType.Name;
    }

    protected override void OnShow()
    {
        base.OnShow();

        // Without attributes there is no name to show, and the tutorial hand is skipped as well.
        if (attributes == null)
        {
            return;
        }
        input.text = originalName = attributes.Name;

        TryShowHand();
    }

    protected override void OnHide()
    {
        base.OnHide();

        if (spriteLoadedFromResources)
        {
            // Free for reuse
            if (catImage != null && catImage.sprite != null)
            {
                SpriteLookup.ReleaseResourceSprite(catImage.sprite);
            }
        }
        else
        {
            // For a Common cat's thumbnail, the texture is destroyed unless the sprite is the
            // shared transparent one or is packed. The image is then reset to the transparent
            // sprite.
            if (catImage != null && catImage.sprite != null
                && catImage.sprite != SpriteLookup.Instance.TransparentSprite
                && catImage.sprite.texture != null
                && catImage.sprite.packed == false)
            {
                Destroy(catImage.sprite.texture);
            }

            catImage.sprite = SpriteLookup.Instance.TransparentSprite;
        }

        closeButton.Interactable = true;
    }

    public void SetConfirmDelegate(OnConfirmDelegate confirmDelegate)
    {
        this.confirmDelegate = confirmDelegate;
    }

    public void Configure(CustomKittyAttributes attributes = null)
    {
        this.attributes = attributes;

        // Any rarity other than Common takes its thumbnail from Resources, so OnHide later
        // releases it rather than destroying it.
        spriteLoadedFromResources = attributes.rarity != KittyController.Rarity.Common;

        Sprite catImageSprite;
        if (spriteLoadedFromResources)
        {
            // For standard cats, pull from previously imported thumb in Resources/Kitties/Thumbs
            catImageSprite = SpriteLookup.GetResourceSprite($"Kitties/Thumbs/{attributes.catId}-thumb");  // Example: "Kitties/Thumbs/bear-thumb";
        }
        else
        {
            catImageSprite = attributes.GetCatThumbSprite();
            if (catImageSprite == null)
            {
                // Falls back to the transparent sprite, which OnHide skips when it destroys
                // textures.
                catImageSprite = SpriteLookup.Instance.TransparentSprite;
            }
        }

        if (catImageSprite != null)
        {
            catImage.sprite = catImageSprite;
        }

        Show();
    }

    private string GetName()
    {
        NamesManager namesManager = Resources.Load<NamesManager>("NamesManager");
        return namesManager.GenerateName(attributes.gender);
    }

    public void OnRandomise()
    {
        KillHand();

        input.text = GetName();
        randomButton.Pulsing = false;
        // Turns confirm back on after ForceRandom turned it off, so the tutorial moves on only
        // once a random name is chosen.
        confirmButton.Interactable = true;
    }

    public void OnConfirm()
    {
        if (attributes == null)
        {
            return;
        }

        // When Check returns false, the typed name is replaced with a generated one and the panel
        // stays open.
        if (ProfanityFilter.Check(input.text))
        {
            // The previous name is kept so that UpdateCatMenu can work from it.
            string oldName = attributes.GeneratedOrUserDefinedName;
            attributes.GeneratedOrUserDefinedName = input.text;

            // Save
            PlayerKitties.Instance.SaveCats();

            // Only a cat found above the camera node in the hierarchy gets its menu refreshed; if
            // there is none, this step is skipped.
            KittyController kitty = MasterCamera.Instance.CameraNode.GetComponentInParent<KittyController>();
            if (kitty != null) kitty.UpdateCatMenu(kitty.Attributes, oldName);

            if (confirmDelegate != null)
            {
                confirmDelegate(attributes.Name);
                // Cleared so the delegate fires once per confirmation.
                confirmDelegate = null;
            }

            StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.KittyRenamed);

            Hide();
        }
        else
        {
            input.text = GetName();
        }
    }

    public void OnCancel()
    {
        if (confirmDelegate != null)
        {
            confirmDelegate(originalName);
        }

        Hide();
    }

    public void LockClose(bool lockClose = true)
    {
        closeButton.Interactable = !lockClose;
    }

    public void OnValueChanged()
    {
        // Truncates to the limit. With a limit of 12 and 15 typed characters, the first 12 remain;
        // at exactly the limit, Substring returns the same text.
        if (input.text.Length >= PlayerDataManager.Instance.NameManager.CharacterLimit)
        {
            input.text = input.text.Substring(0, PlayerDataManager.Instance.NameManager.CharacterLimit);
        }
        MKLog.Log(input.text);
    }

    public void ForceRandom()
    {
        closeButton.Interactable = false;
        randomButton.Pulsing = true;
        confirmButton.Interactable = false;
        showHand = true;

        TryShowHand();
    }

    private void KillHand()
    {
        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand, true);
            tutorialHand = null;
        }
    }

    private void TryShowHand()
    {
        if (showHand && gameObject.activeInHierarchy)
        {
            KillHand();
            showHand = false;
            tutorialHand = PawManager.Instance.PlayTapHandOnUI(randomButton.transform as RectTransform, 0.3f);
            tutorialHand.LoopDelay = 1.5f;
        }
    }

    // This happens when the user uses the back meta-button
    public override void OnBackPressed()
    {
        if (closeButton.Interactable)
        {
            Hide();
        }
    }
}
