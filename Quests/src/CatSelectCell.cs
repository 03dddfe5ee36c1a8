/*
 * Shows one cat in a multi-select list with its name, personality, multipliers, an exploring
 * marker and an optional quest character. Pressing the cell toggles a tick unless the cell is
 * locked. The thumbnail is handled lazily: CheckSprite loads it while the cell is visible to the
 * UI camera and frees it when the cell is not. Nothing in the cell calls CheckSprite itself, so it
 * must be called as visibility changes. Non-common cats' thumbnails come from resources and are
 * released through SpriteLookup, while common cats' generated thumbnails have their textures
 * destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;

public class CatSelectCell : MonoBehaviour
{
    [SerializeField]
    private Image catImage;
    [SerializeField]
    private TextMeshProUGUI catName;
    [SerializeField]
    private TextMeshProUGUI buttonText;
    [SerializeField]
    private GameObject exploreMarker;

    [SerializeField]
    private bool useThumbSprite;
    [SerializeField]
    private KittyButton selectButton;
    [SerializeField]
    private GameObject tickbox;
    [SerializeField]
    private GameObject tick;
    [SerializeField]
    private GameObject questDisplay;
    [SerializeField]
    private Image questCharacter;
    [SerializeField]
    private MultipliersCell bonsuDisplays;
    [SerializeField]
    private TextMeshProUGUI personalityText;

    private CanvasGroup canvasGroup;

    private bool spriteLoaded;
    private bool spriteLoadedFromResources;

    private CatSelectionPanel.CellSelectedDelegate onSelect;

    public bool Selected { get; private set; }
    public CustomKittyAttributes Kitty { get; private set; }
    public bool ShowingQuest { get { return questDisplay.activeInHierarchy; } }

    private bool locked;
    public bool Locked
    {
        get { return locked; }
        set
        {
            // Locking dims the cell to half opacity and disables the button. The CanvasGroup is
            // looked up lazily and may be absent, in which case only the button changes.
            locked = value;

            if(canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            
            if(canvasGroup != null)
            {
                canvasGroup.alpha = value ? 0.5f : 1;
            }
            selectButton.Interactable = !value;
        }
    }

    public void Configure(CustomKittyAttributes cat, string buttonLabel, CatSelectionPanel.CellSelectedDelegate selectDelegate)
    {
        Kitty = cat;
        onSelect = selectDelegate;

        catName.text = cat.Name;
        buttonText.text = buttonLabel;
        personalityText.text = cat.personalities.ToString();
        exploreMarker.SetActive(PlayerKitties.Instance.IsExploring(Kitty));
        // Selection and lock state are reset, so a reused cell starts unticked and unlocked. The
        // thumbnail is not loaded here but left to CheckSprite.
        tick.SetActive(false);
        Selected = false;

        Locked = false;

        SetQuestCharacter(null);

        bonsuDisplays.ConfigureMultipliers(cat.luckMultiplier, cat.coinMultiplier, cat.xpMultiplier, false);
    }

    private IEnumerator LoadCatImage()
    {
        yield return new WaitForEndOfFrame();
        catImage.sprite = Kitty.GetCatThumbSprite();

    }

    public void CheckSprite()
    {
        RectTransform rect = transform as RectTransform;
        if (Kitty != null && rect.IsVisibleFrom(MasterCamera.Instance.UiCam))
        {
            //Ensure sprites are loaded
            
            if (!spriteLoaded)
            {
                // Non-common cats load by catId; for example, catId 42 gives
                // Kitties/Thumbs/42-thumb. Common cats use their generated thumbnail, with the
                // transparent sprite as a fallback when none is returned.
                spriteLoadedFromResources = Kitty.rarity != KittyController.Rarity.Common;
                if(spriteLoadedFromResources)
                {
                    catImage.sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/Thumbs/{0}-thumb", Kitty.catId));
                }
                else
                {

                    //PurrPass is making this nullRef since the atlas is being destroyed too soon
                    Sprite kittySprite = Kitty.GetCatThumbSprite();
                    if(kittySprite == null)
                    {
                        kittySprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
                    }
                    catImage.sprite = kittySprite;
                }
                // The flag is set even when the fallback was used, so no reload is tried until the
                // cell has left view and come back.
                spriteLoaded = true;
            }
        }
        else
        {
            if (spriteLoaded)
            {
                // Cleanup runs before the transparent sprite is assigned, so it still sees the
                // cat's sprite to release or destroy.
                SpriteCleanUp();

                catImage.sprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
                spriteLoaded = false;
            }
        }
    }

    private void SpriteCleanUp()
    {
        MKLog.Log("CLANING SPRITE FOR CAT: " + Kitty.catId, "yellow");
        // This flag still holds the value from the last load, and it chooses between releasing a
        // resource reference and destroying a generated texture.
        if(spriteLoadedFromResources)
        {
            SpriteLookup.ReleaseResourceSprite(catImage.sprite);
        }
        else
        {
            // The shared transparent sprite and packed atlas sprites are excluded, so their
            // textures are not destroyed here.
            if (catImage.sprite != null && catImage.sprite != Singleton<SpriteLookup>.Instance.TransparentSprite && catImage.sprite.texture != null && !catImage.sprite.packed)
            {
                Destroy(catImage.sprite.texture);
            }
            catImage.sprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
        }
    }

    public void OnSelectPressed()
    {
        if(locked) { return; }
        
        // Each press flips the selection. The callback receives the cell itself, so it can read
        // Selected and Kitty.
        Selected = !Selected;
        tick.SetActive(Selected);

        if (onSelect != null)
        {
            onSelect(this);
        }
    }

    public void OnInfoPressed()
    {
        PanelManager.Instance.GetPanel<ProfilePanel>().ConfigureKitty(Kitty, true);
    }

    public void SetQuestCharacter(CharacterItem character)
    {
        if (character == null)
        {
            questDisplay.SetActive(false);
        }
        else
        {
            questDisplay.SetActive(true);
            questCharacter.sprite = character.SpriteThumbnail;
        }
    }

    private void OnDestroy()
    {
        // Quest character thumbnails are released through SpriteLookup, then the cat sprite is
        // cleaned up the same way as when leaving view.
        if (questCharacter.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(questCharacter.sprite);

            questCharacter.sprite = null;
        }

        SpriteCleanUp();
    }
}
