/*
 * Shows one kitty in the cat collection with its name, level, multipliers, placed, exploring and
 * lock markers, and passes its index to the selection delegate when tapped. Configure sets only a
 * transparent placeholder image. CheckSprite loads the real thumbnail once the cell is visible to
 * the UI camera and releases it when the cell leaves view. The spriteLoaded flag ties these
 * together, and spriteLoadedFromResources decides whether SpriteCleanUp uses the base cleanup or
 * destroys the texture directly.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class InventoryCatCollectionCell : InventoryShopPanelCell
{
    [SerializeField]
    private TextMeshProUGUI titleText;

    [SerializeField]
    private Image houseImage;

    [SerializeField]
    private Image exploreImage;

    [SerializeField]
    private Image levelImage;

    [SerializeField]
    private TextMeshProUGUI level;

    [SerializeField]
    private Image lockImage;

    [SerializeField]
    private MultipliersCell multipliers;

    private int index;

    private bool spriteLoadedFromResources;

    private InventoryCatCollectionCell.OnCellIndexSelectedDelegate cellIndexSelectedDelegate;

    private CustomKittyAttributes kitty;

    private bool spriteLoaded;

    public override void OnCellSelected()
    {
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
        if (this.cellIndexSelectedDelegate != null)
        {
            this.cellIndexSelectedDelegate(this.index);
        }
    }

    public void Configure(CustomKittyAttributes kitty, int index, InventoryCatCollectionCell.OnCellIndexSelectedDelegate cellSelected = null)
    {
        // This must run before kitty is replaced, so the cleanup log and the release refer to the
        // previous kitty's sprite.
        if (this.spriteLoaded)
        {
            this.SpriteCleanUp();
            this.spriteLoaded = false;
        }
        this.index = index;
        this.cellIndexSelectedDelegate = cellSelected;
        this.kitty = kitty;
        this.itemImage.preserveAspect = true;
        KittyItem kittyItem = KittyManager.Instance.GetKittyItem(kitty.catId);
        bool purchasable = kittyItem != null && kittyItem.Purchasable;
        // Kitties the player neither owns nor can buy are drawn black. The KittyItem lookup may
        // return null, which counts as not purchasable.
        if (!PlayerKitties.Instance.ContainsKittyId(kitty.catId) && !purchasable)
        {
            this.itemImage.color = Color.black;
        }
        else
        {
            this.itemImage.color = Color.white;
        }
        this.itemImage.sprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
        this.titleText.text = kitty.Name;
        this.houseImage.gameObject.SetActive(kitty.owned && kitty.placed);
        this.exploreImage.gameObject.SetActive(kitty.exploring);
        this.lockImage.gameObject.SetActive(!PlayerKitties.Instance.ContainsKitty(kitty));
        this.levelImage.gameObject.SetActive(PlayerKitties.Instance.ContainsKitty(kitty));
        this.level.text = kitty.level.ToString();
        this.multipliers.ConfigureMultipliers(kitty.luckMultiplier, kitty.coinMultiplier, kitty.xpMultiplier, false, 0);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    public void CheckSprite()
    {
        // Each call acts only on a change. A visible cell with no sprite loads one, and a hidden
        // or unconfigured cell with a sprite releases it, so repeated calls load or free at most
        // once per transition.
        RectTransform transform = (RectTransform)base.transform;
        if (this.kitty != null && transform.IsVisibleFrom(MasterCamera.Instance.UiCam))
        {
            this.backgroundImage.gameObject.SetActive(true);
            if (!this.spriteLoaded)
            {
                // Non-Common kitties come from the Resources thumbnail path. Common kitties use
                // GetCatThumbSprite, falling back to the transparent sprite when that returns
                // null.
                this.spriteLoadedFromResources = (this.kitty.rarity != KittyController.Rarity.Common);
                Sprite sprite;
                if (this.spriteLoadedFromResources)
                {
                    sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/Thumbs/{0}-thumb", this.kitty.catId));
                }
                else
                {
                    sprite = this.kitty.GetCatThumbSprite();
                    if (sprite == null)
                    {
                        sprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
                    }
                }
                this.itemImage.sprite = sprite;
                this.spriteLoaded = true;
            }
        }
        else
        {
            this.backgroundImage.gameObject.SetActive(false);
            if (this.spriteLoaded)
            {
                this.SpriteCleanUp();
                this.itemImage.sprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
                this.spriteLoaded = false;
            }
        }
    }

    protected override void SpriteCleanUp()
    {
        TorvaRa.MKLog.Log("CLANING SPRITE FOR CAT: " + this.kitty.catId, "yellow");
        if (this.spriteLoadedFromResources)
        {
            base.SpriteCleanUp();
        }
        else
        {
            // A texture is destroyed only when it belongs to an unpacked sprite that is not the
            // shared transparent placeholder, so atlas and placeholder textures are left alone.
            if (this.itemImage.sprite != null && this.itemImage.sprite != Singleton<SpriteLookup>.Instance.TransparentSprite && this.itemImage.sprite.texture != null && !this.itemImage.sprite.packed)
            {
                UnityEngine.Object.Destroy(this.itemImage.sprite.texture);
            }
            this.itemImage.sprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public delegate void OnCellIndexSelectedDelegate(int index);
}
