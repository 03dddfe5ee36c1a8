/*
 * Shows the results of a cat's exploration. Configure fills the description and the cat picture
 * and then shows the panel; OnShow builds one cell per reward, and OnDone grants each reward with
 * particles before hiding. Hiding frees the cat sprite, destroys the cells and then destroys the
 * panel's own GameObject, so each instance shows one exploration.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ExplorationPanel : Panel
{
    [Header("UI")]
	[SerializeField] private Image lightRays;
    [SerializeField] private Transform kittyPivot;
    [SerializeField] private Image catImage;
    [SerializeField] private TextMeshProUGUI description;
    [SerializeField] private ScrollRect itemScrollRect;
    [SerializeField] private Transform contentTarget;
    [SerializeField] private ExplorationCell explorationCellPrefab;
    [SerializeField] private WatchVideoCamera watchAdButton;


    private List<ExplorationCell> cells;
    private List<IReward<PlayerReward>> rewards;
    private Camera uiCamera;
    private CustomKittyAttributes kitty = null;
    /// <summary>
    /// Records which path GetCatSprite took, so SpriteCleanUp frees the sprite the same way.
    /// </summary>
    private bool spriteLoadedFromResources = false;

    protected override void OnShow()
    {
        base.OnShow();
        FillItems();
        if (uiCamera == null)
        {
            Canvas canvas = transform.GetComponentInParent<Canvas>(true);
            // Found once and reused: the parent canvas's world camera, or the main camera when
            // that is null. OnDone uses it to convert the panel position to screen space.
            uiCamera = canvas.worldCamera ?? Camera.main;
        }

        // With more than three rewards, the scroll view is reset to its left edge (normalized
        // position 0) once the frame ends.
        if (rewards.Count > 3)
        {
            StartCoroutine(Reposition(itemScrollRect));
        }

        watchAdButton.SetPlayDelegate(() =>
        {
        });
    }

    private void OfferDoubleRewards() {
    }

    private IEnumerator Reposition(ScrollRect scrollRect)
    {
        yield return new WaitForEndOfFrame();
        scrollRect.horizontalNormalizedPosition = 0;
    }

    public void Configure(LocationItem location, CustomKittyAttributes kitty, List<IReward<PlayerReward>> rewards)
    {
        Debug.LogFormat("ExplorationPanel configuring. Has location ? {0}  has Kitty? {1}", location != null, kitty != null);
        this.kitty = kitty;
        this.rewards = rewards;
        description.text = string.Format(Translation.Get("Panels/ExplorationPanel/Description"), kitty.Name, location.NameText);

        Sprite sprite = GetCatSprite();
        if (sprite != null)
        {
            catImage.sprite = sprite;
        }

        Show();
    }

    private Sprite GetCatSprite()
    {
        // Every rarity except Common loads a Resources sprite by catId. Common cats use the
        // kitty's thumbnail and fall back to the shared transparent sprite when there is none.
        spriteLoadedFromResources = kitty.rarity != KittyController.Rarity.Common;
        Sprite sprite = null;
        if (spriteLoadedFromResources)
        {
            sprite = SpriteLookup.GetResourceSprite(string.Format("Kitties/{0}", kitty.catId));
        }
        else
        {
            sprite = kitty.GetCatThumbSprite();
            if(sprite == null)
            {
                sprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
            }
        
        }

        return sprite;
    }

    private void SpriteCleanUp()
    {
        if (spriteLoadedFromResources)
        {
            if (catImage != null)
            {
                SpriteLookup.ReleaseResourceSprite(catImage.sprite);
            }
        }
        else
        {
            // The texture is destroyed only for a non-null, unpacked sprite that is not the shared
            // transparent one; packed atlas textures are left alone.
            if (catImage != null && catImage.sprite != null && catImage.sprite != Singleton<SpriteLookup>.Instance.TransparentSprite && catImage.sprite.texture != null && catImage.sprite.packed == false)
            {
                Destroy(catImage.sprite.texture);
            }

            catImage.sprite = Singleton<SpriteLookup>.Instance.TransparentSprite;
        }
    }

    protected override void OnHide()
    {
        ClearItems();
        base.OnHide();
        // The panel destroys itself after hiding, so the next exploration needs a new instance.
        Destroy(gameObject);
    }

    void Update()
    {
        if (lightRays != null)
        {
            // Spins the rays clockwise at 50 degrees per second on unscaled time, so they keep
            // turning when Time.timeScale is zero.
            lightRays.transform.Rotate(0, 0, -50f * Time.unscaledDeltaTime);
        }
    }

	private void ClearItems()
	{
        SpriteCleanUp();
        foreach(Transform child in contentTarget)
        {
            Destroy(child.gameObject);
        }
        cells.Clear();
	}
	
	private void FillItems()
    {
        if (cells == null)
        {
            cells = new List<ExplorationCell>();
        }

        ExplorationCell explorationCell;

        foreach (IReward<PlayerReward> reward in rewards)
        {
            explorationCell = Instantiate(explorationCellPrefab, contentTarget);
            if (explorationCell != null)
            {
                explorationCell.Configure(reward);
            }            
        }
    }
	
	public void OnDone()
	{
        foreach(IReward<PlayerReward> reward in rewards)
        {
            // Each reward is applied, and each bursts its particles from the panel's screen
            // position.
            reward.ApplyWithParticles(uiCamera.WorldToScreenPoint(transform.position));
        }

		Hide();
    }

    public override void OnBackPressed()
    {
        // Back acts like Done, so the rewards are granted either way.
        OnDone();
    }
}
