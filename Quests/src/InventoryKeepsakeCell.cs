/*
 * Shows either a collectable keepsake or a stored photo thumbnail, with the found object standing
 * in when nothing can be shown. Configure uses the collectable's thumbnail when it is unlocked.
 * ConfigurePhoto looks up a stored thumbnail path and loads the file in a coroutine.
 * isLoadedFromResources records which route produced the sprite, so SpriteCleanUp either releases
 * it through SpriteLookup or destroys its texture.
 */
using System;
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class InventoryKeepsakeCell : InventoryShopPanelCell
{
    [SerializeField]
    private GameObject found;

    private CollectableItem item;

    private int position;

    protected InventoryKeepsakeCell.OnCellItemSelectedDelegate cellItemSelectedDelegate;

    protected InventoryKeepsakeCell.OnCellPhotoSelectedDelegate cellPhotoSelectedDelegate;

    private bool isLoadedFromResources;

    /// <summary>
    /// Every delegate that has been set is called, in the order base, item, photo.
    /// </summary>
    public override void OnCellSelected()
    {
        if (this.cellSelectedDelegate != null)
        {
            this.cellSelectedDelegate();
        }
        if (this.cellItemSelectedDelegate != null)
        {
            this.cellItemSelectedDelegate(this.item);
        }
        if (this.cellPhotoSelectedDelegate != null)
        {
            this.cellPhotoSelectedDelegate(this.position);
        }
    }

    public void Configure(CollectableItem collectable, InventoryKeepsakeCell.OnCellItemSelectedDelegate cellSelected)
    {
        this.cellItemSelectedDelegate = cellSelected;
        this.item = collectable;
        // A null collectable is an empty slot: the placeholder is shown, and the item delegate
        // later receives null.
        if (collectable == null)
        {
            this.itemImage.gameObject.SetActive(false);
            this.found.gameObject.SetActive(true);
            return;
        }
        if (collectable.Unlocked)
        {
            this.itemImage.sprite = collectable.SpriteThumbnail;
            this.isLoadedFromResources = true;
            this.itemImage.gameObject.SetActive(true);
            this.found.gameObject.SetActive(false);
        }
        else
        {
            this.itemImage.gameObject.SetActive(false);
            this.found.gameObject.SetActive(true);
        }
    }

    public void ConfigurePhoto(int position, InventoryKeepsakeCell.OnCellPhotoSelectedDelegate cellSelected)
    {
        this.cellPhotoSelectedDelegate = cellSelected;
        this.position = position;
        string text = PhotoUtils.Instance.StoredPath(position, PhotoUtils.PhotoType.Thumbnail);
        // With no stored path nothing changes, and the cell keeps whatever image it showed before.
        if (!string.IsNullOrEmpty(text))
        {
            base.StartCoroutine(this.LoadFile(text));
        }
    }

    private IEnumerator LoadFile(string file)
    {
        // All work runs in the coroutine's first step, before the yield, so the file is read
        // synchronously on the main thread.
        if (File.Exists(file))
        {
            Texture2D texture2D = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            texture2D.LoadImage(File.ReadAllBytes(file));
            this.isLoadedFromResources = false;
            // The image is scaled to a quarter per side. The sprite rect is the loaded size times
            // 0.25, so 800×600 gives a 200×150 rect with a centre pivot.
            this.itemImage.sprite = Sprite.Create(texture2D.ResizeTexture(MKExtensions.ImageFilterMode.Average, 0.25f), new Rect(0f, 0f, (float)texture2D.width * 0.25f, (float)texture2D.height * 0.25f), new Vector2(0.5f, 0.5f));
            UnityEngine.Object.Destroy(texture2D);
            this.itemImage.gameObject.SetActive(true);
            this.found.gameObject.SetActive(false);
        }
        else
        {
            this.itemImage.gameObject.SetActive(false);
            this.found.gameObject.SetActive(true);
        }
        yield return null;
    }

    protected override void SpriteCleanUp()
    {
        // Does nothing when there is no sprite or texture. Otherwise the sprite reference is
        // cleared after the release.
        if (this.itemImage.sprite != null && this.itemImage.sprite.texture != null)
        {
            if (this.isLoadedFromResources)
            {
                SpriteLookup.ReleaseResourceSprite(this.itemImage.sprite);
            }
            else if (!this.itemImage.sprite.packed)
            {
                UnityEngine.Object.Destroy(this.itemImage.sprite.texture);
            }
            this.itemImage.sprite = null;
        }
    }

    public delegate void OnCellItemSelectedDelegate(CollectableItem item);

    public delegate void OnCellPhotoSelectedDelegate(int position);
}
