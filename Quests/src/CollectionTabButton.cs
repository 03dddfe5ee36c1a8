using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// The tab button for the Cat Collection system.
/// </summary>
public class CollectionTabButton : KittyButton
{
    // Rarity text object.
    [SerializeField]
    private TextMeshProUGUI rarityLabel;

    // Rarity badge frame.
    [SerializeField]
    private Image rarityBadge;

    // Image template for this button.
    private Image buttonImage;
    // Sprite on selection.
    [SerializeField]
    private Sprite selectedSprite;
    // Sprite on deselection.
    [SerializeField]
    private Sprite deselectedSprite;
    // Light ray behind the title background to show on select.
    [SerializeField]
    private Image lightRays;
    // Sparkle animations to show when ready to party on select.
    [SerializeField]
    private List<Image> sparkles;
    // A "Coming Soon" sash for unreleased Rarity Tiers
    [SerializeField]
    private Image comingSoonImage;

    // ID of the collection rarity this tab button represents.
    private KittyController.Rarity rarity;
    // Whether to show the "Coming Soon" sash
    private bool comingSoon;

    public KittyController.Rarity Rarity
    {
        get { return rarity; }
    }

    public bool IsComingSoon
    {
        get { return comingSoon; }
    }

    /// <summary>
    /// Get the required components.
    /// </summary>
    protected override void Awake()
    {
        // Takes the first Image found on this object or its children; Select and Deselect swap
        // this image's sprite, so the button art must come before any other Image in the
        // hierarchy.
        buttonImage = GetComponentInChildren<Image>();

        // Every tab starts deselected and interactable until the panel selects one.
        Deselect();
    }

    private void Update()
    {
        // Only the Hero tab spins its light rays; unscaled time keeps them turning while the game
        // is paused or slowed.
        if (rarity == KittyController.Rarity.Hero)
        {
            lightRays.transform.Rotate( 0f, 0f, -50f * Time.unscaledDeltaTime );
        }
    }

    /// <summary>
    /// Configure this button for the specific rarity ID.
    /// </summary>
    /// <param name="rarity"> The rarity tier ID. </param>
    public void ConfigureTab(KittyController.Rarity rarity, bool comingSoon = false)
    {
        this.rarity = rarity;
        this.comingSoon = comingSoon;

        rarityLabel.text = KittyController.RarityName(rarity);

        // Assign the correct frame badge sprite.
        rarityBadge.sprite = GetRarityBadge(rarity);
        // Show or hide effects.
        ShowEffects(rarity);
        // Show or hide "Coming Soon" sash
        comingSoonImage.gameObject.SetActive(comingSoon);
    }

    /// <summary>
    /// Get the rarity badge sprite.
    /// </summary>
    private Sprite GetRarityBadge(KittyController.Rarity rarity)
    {
        // The path is built from the enum name, so a rarity needs a sprite named
        // "RarityBadges/Badge_" plus that name, e.g. "RarityBadges/Badge_Hero" for Hero.
        return SpriteLookup.GetResourceSprite(string.Format("RarityBadges/Badge_{0}", rarity.ToString()));
    }

    /// <summary>
    /// Show or Hide effects according to rarity.
    /// </summary>
    private void ShowEffects(KittyController.Rarity rarity)
    {
        bool show = rarity == KittyController.Rarity.Hero;

        lightRays.gameObject.SetActive(show);

        foreach (Image sparkle in sparkles)
        {
            sparkle.gameObject.SetActive(show);
        }
    }

    /// <summary>
    /// Show a proper visual state on select.
    /// </summary>
    public void Select()
    {
        // A selected tab is made non-interactable so pressing it again does nothing; Deselect
        // turns it back on.
        buttonImage.sprite = selectedSprite;

        // Disable the button if its already on.
        Interactable = false;
    }

    /// <summary>
    /// Show a proper visual state on deselect.
    /// </summary>
    public void Deselect()
    {
        buttonImage.sprite = deselectedSprite;

        Interactable = true;
    }

    /// <summary>
    /// Notify the parent panel that this button has been pressed.
    /// </summary>
    public void OnTabPressed()
    {
        // Passes this tab to the collection panel, which handles selecting it and deselecting the
        // others.
        PanelManager.Instance.GetPanel<CollectionPanel>().TabButtonSelected(this, true);
    }

    private void OnDestroy()
    {
        // The badge sprite came from SpriteLookup in ConfigureTab, so it is handed back here when
        // the tab is destroyed.
        if (rarityBadge.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(rarityBadge.sprite);
            rarityBadge.sprite = null;
        }
    }
}
