/*
 * Celebrates a kitty reaching a new level. It shows the old and new levels with their XP and coin
 * bonus, lists what the new level unlocks for this kitty, and tints the frame by rarity. About 1.5
 * seconds after showing, a particle effect plays on the kitty if the kitty is found in a room.
 * Closing with OnDone may open the cat collection to assign a random card.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CatLevelUpPanel : Panel 
{
    [SerializeField] private Image frame;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private Transform contentParent;
    [SerializeField] private CatLevelUpCell cellPrefab;
    [SerializeField] private TextMeshProUGUI previousLevel;
    [SerializeField] private TextMeshProUGUI previousMultipliers;
    [SerializeField] private TextMeshProUGUI currentLevel;
    [SerializeField] private TextMeshProUGUI currentMultipliers;
    [SerializeField] private ParticleSystem particles;

    private CustomKittyAttributes kitty;
    private UnlockLevel unlockLevel;

    private const string MultiplierFormat = "+{0}%";

	public void ShowWithKitty(CustomKittyAttributes kitty)
    {
        this.kitty = kitty;

        title.text = string.Format(Translation.Get("Panels/CatLevelUpPanel/LevelUpDescription"), kitty.Name);

        // The previous level is taken as the current level minus one.
        previousLevel.text = string.Format("{0}", kitty.level - 1);
        currentLevel.text = string.Format("{0}", kitty.level);
        // Example: a bonus of 0.15 at a level reads +15%.
        previousMultipliers.text = string.Format(MultiplierFormat, MultiplierAmount(kitty.level - 1));
        currentMultipliers.text = string.Format(MultiplierFormat, MultiplierAmount(kitty.level));

        // Determine the unlockables
        unlockLevel = Singleton<CatLevelManager>.Instance.GetUnlocksForLevel(kitty.level);
        // When this level has no unlocks, no cells are created.
        if (unlockLevel != null)
        {
            PopulateItems();
        }

        frame.material = Utils.Colours.LoadRarityMaterial(kitty.rarity);

        Show();
    }

    private IEnumerator ShowParticles(Transform transform)
    {
        yield return new WaitForSecondsRealtime(.5f);
        // The copy is parented to the cat so that it follows the cat, and it is destroyed one
        // second later.
        var particle = Instantiate(particles.gameObject, transform.position, transform.rotation, transform);
        yield return new WaitForSecondsRealtime(1f);
        Destroy(particle);
    }

    private float MultiplierAmount(int level)
    {
        // Level 0 has no bonus entry, so it reads as 0. Other levels scale the bonus fraction to a
        // percent.
        if (level == 0)
            return 0;
        return Singleton<CatLevelManager>.Instance.GetCatLevel(level).Value.xpAndCoinBonus * 100.0f;
    }

    private void ClearItems()
    {
        foreach (Transform child in contentParent)
        {
            // Destroy takes effect at the end of the frame, so the children can still be
            // enumerated here.
            Destroy(child.gameObject);
        }
    }

    private void PopulateItems()
    {
        ClearItems();
        foreach (UnlockTier unlock in unlockLevel.unlockTiers)
        {
            // Three kinds of tier are skipped: tiers with no item, findable furniture, and tiers
            // tied to a different kitty. Tiers with no kitty are shown for every kitty.
            if(unlock.unlockItem == null)
            {
                continue;
            }
            else if(unlock.unlockItem is ShopFurnitureItem && ((ShopFurnitureItem)unlock.unlockItem).IsFindable)
            {
                continue;
            }
            else if(unlock.kitty != null && unlock.kitty.Attributes.catId != kitty.catId)
            {
				continue;
            }

            var cell = Instantiate(cellPrefab, contentParent);
            if (cell != null)
            {
                cell.ConfigureCell(unlock.unlockItem, GetReward(unlock));
            }
        }
    }

    private Sprite GetReward(UnlockTier unlockTier)
    {
        // Only furniture, locations and keepsakes have a sprite; other item types give null.
        if (unlockTier.unlockItem is ShopFurnitureItem)
        {
            return (unlockTier.unlockItem as ShopFurnitureItem).SpriteThumbnail;
        }
        else if (unlockTier.unlockItem is LocationItem)
        {
            return (unlockTier.unlockItem as LocationItem).Icon;
        }
        else if (unlockTier.unlockItem is KeepsakeItem)
        {
            return (unlockTier.unlockItem as KeepsakeItem).SpriteThumbnail;
        }

        return null;
    }

    public void OnDone()
    {
        Hide();

        // Assign a card
        if (KittyCardManager.Instance.PlayerHasCards)
        {
            PanelManager.Instance.GetPanel<InventoryCatCollectionPanel>().ConfigureWithType(InventoryCatCollectionPanel.CollectionType.AssignCard, KittyCardManager.Instance.GetRandomPlayerCard(), null);
        }
    }

    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(ParticleEffects(1f));
    }

    private IEnumerator ParticleEffects(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        // This runs after a 1 second wait, and ShowParticles adds 0.5 seconds more, so particles
        // appear 1.5 seconds after show. A cat that is not found in a room gets no particles.
        GameObject catGO = HouseController.Instance.FindCatInRooms(kitty.catId);
        if (catGO != null)
        {
            KittyController cat = catGO.GetComponent<KittyController>();
            StartCoroutine(ShowParticles(cat.transform));
        }
    }

    protected override void OnHide()
    {
        ClearItems();
        base.OnHide();
    }

	public override void OnBackPressed ()
	{
		// Don't let them back out because it would cause an exception because they didn't assign cards
	}
}
