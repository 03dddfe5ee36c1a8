/*
 * Base for selectable grid cells. Select swaps the background between the normal and selected
 * sprites. The item image's sprite is handed back through SpriteLookup when SetItemImage replaces
 * it and again when the cell is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class InventoryShopPanelCell : KittyButton
{
    [SerializeField] protected Image backgroundImage;
    [SerializeField] protected Image itemImage;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private Sprite selectedSprite;

    public delegate void OnCellSelectedDelegate();
    protected OnCellSelectedDelegate cellSelectedDelegate;

    public abstract void OnCellSelected();

	protected override void Awake()
	{
        base.Awake();
	}

	public void Select(bool selected)
    {
        // With no background image assigned, selecting changes nothing on screen and does not
        // throw.
        if (selected)
        {
            if (backgroundImage != null)
            {
                backgroundImage.sprite = selectedSprite;
            }
        }
        else
        {
            if (backgroundImage != null)
            {
                backgroundImage.sprite = normalSprite;
            }
        }
    }

    /// <summary>
    /// Sets sprite on item image and releases any reference to old sprite.
    /// </summary>
    public void SetItemImage(Sprite sprite)
    {
        // The old sprite goes back to SpriteLookup before the new one is assigned, and clearing
        // the field first means the image never points at a sprite that has been released.
        if (itemImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(itemImage.sprite);
            itemImage.sprite = null;
        }

        itemImage.sprite = sprite;
        itemImage.preserveAspect = true;
    }
    
    protected virtual void OnDestroy()
    {
        SpriteCleanUp();
    }

    // Delete the sprite manually. UI.Image doesn't release resources programatically
    protected virtual void SpriteCleanUp()
    {
        // OnDestroy runs this, so a destroyed cell releases its last sprite in the same way
        // SetItemImage releases a replaced one.
        if (itemImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(itemImage.sprite);
            itemImage.sprite = null;
        }
    }
}
