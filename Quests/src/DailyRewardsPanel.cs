/*
 * Runs a seven-day daily reward screen. On show it reads the stored day counter and asks the daily
 * reward data for that day's list. It spawns one cell for each reward except the last, fills a
 * separate day-seven area with the last one, then highlights and pulses today's slot. OnCollect
 * grants today's reward by type, plays effects and a sound, advances the stored counter and hides
 * the panel a second later. OnHide releases loaded sprites and destroys the spawned cells.
 * PiecePosition picks today's slot, so currentDay must be loaded before these methods run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using TorvaRa;

public class DailyRewardsPanel : Panel
{
    [Header("Cell prefab")]
    [SerializeField] private DailyRewardsCell dailyRewardsCell;
    [SerializeField] private Transform collection;    

    [Header("Highlights")]
    [SerializeField] private Image highlightCell;
    [SerializeField] private Image highlightBanner;
    [SerializeField] private Transform[] highlightPositions;

    [Header("Items")]
    [SerializeField] private KittyButton mainButton;
    [SerializeField] private Image catImage;
    [SerializeField] private Image rarityBadge;
    [SerializeField] private TextMeshProUGUI catName;
    [SerializeField] private TextMeshProUGUI catInfo;
    [SerializeField] private Image lightRays;

    /// <summary>
    /// Stored day counter, read on each show; only its value modulo 7 picks a slot.
    /// </summary>
    private int currentDay;
    private DailyReward[] dailyRewards;
    /// <summary>
    /// Set by ForceAddToHouseForFurniture and cleared in OnHide, so it covers a furniture collect
    /// made while the panel stays shown.
    /// </summary>
    private bool forceAddFurnitureToHouse;

    [SerializeField] private GameObject burstParticlePrefab;
    /// <summary>
    /// Burst effect spawned on collect, kept so the next OnShow can destroy it.
    /// </summary>
    private GameObject burstParticle;

    [SerializeField] private string collectSound;

    [SerializeField] private TextMeshProUGUI daySevenText;
    [SerializeField] private Image daySevenBackground;
    [SerializeField] private Sprite selectedSprite;
    [SerializeField] private Sprite deselectedSprite;

    private List<DailyRewardsCell> cells;

    /// <summary>
    /// Slot index for today: 0 to 5 are cells and 6 is the day-seven area. Example: currentDay 9
    /// gives 9 % 7 = 2, the third cell.
    /// </summary>
    private int PiecePosition
    {
        get
        {
            return currentDay % 7;
        }
    }

    /// <summary>
    /// Stamps the last check time and re-enables the collect button that HideDelayed turned off. It
    /// also removes a burst left from the previous collect and clears the house controller's flag
    /// before building the rewards.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();

        DataController.Instance.DailyRewardLastCheckDate.Value = System.DateTime.Now;
        mainButton.Interactable = true;
        if (burstParticle != null)
        {
            Destroy(burstParticle);
        }
            
        HouseController.Instance.ShowDailyRewardsPanel = false;
        currentDay = DataController.Instance.DailyRewardCurrentDay;

        GenerateRewards();
    }

    /// <summary>
    /// Releases the sprites taken from SpriteLookup and destroys only children that carry a
    /// DailyRewardsCell, so other children of the collection stay. The next OnShow rebuilds the
    /// cells.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

        forceAddFurnitureToHouse = false;

        if (rarityBadge.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(rarityBadge.sprite);
            rarityBadge.sprite = null;
        }

        foreach (Transform transform in collection)
        {
            if (transform.GetComponent<DailyRewardsCell>() != null)
            {
                Destroy(transform.gameObject);
            }
        }

        if (catImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(catImage.sprite);
            catImage.sprite = null;
        }
    }

    /// <summary>
    /// Day seven has no cell, so it returns null there; otherwise it returns the spawned cell whose
    /// DayIndex equals today's slot, or null if none matches.
    /// </summary>
    private Transform GetCurrentCellTransform()
    {
        if (PiecePosition == 6)
        {
            return null;
        }

        foreach (DailyRewardsCell cell in collection.GetComponentsInChildren<DailyRewardsCell>())
        {
            if (cell.DayIndex == PiecePosition)
            {
                return cell.transform;
            }
        }

        return null;
    }

    /// <summary>
    /// Converts today's cell to screen space with the UI camera; the result is the origin of the
    /// reward particle storms.
    /// </summary>
    private Vector3 GetCurrentCellScreenSpace()
    {
        RectTransform cellRect = (RectTransform)GetCurrentCellTransform();
        return MasterCamera.Instance.UiCam.WorldToScreenPoint(cellRect.position);
    }

    /// <summary>
    /// Day seven shows the banner and the light rays and marks the day-seven background as
    /// selected. Other days move the cell highlight onto highlightPositions at today's slot, which
    /// needs an entry for each of slots 0 to 5.
    /// </summary>
    private void ShowHighlight()
    {
        bool sevenDays = PiecePosition == 6;

        highlightBanner.gameObject.SetActive(sevenDays);
        highlightCell.gameObject.SetActive(!sevenDays);
        lightRays.gameObject.SetActive(sevenDays);

        if (!sevenDays)
        {
            highlightCell.transform.position = highlightPositions[PiecePosition].position;
            daySevenBackground.sprite = deselectedSprite;
        }
        else
        {
            daySevenBackground.sprite = selectedSprite;
        }
    }

	/// <summary>
	/// Spins the light rays clockwise at 50 degrees per second; unscaled time keeps them turning
	/// when Time.timeScale is zero.
	/// </summary>
	private void Update()
	{
		if (lightRays != null)
		{
            lightRays.transform.Rotate(0, 0, -50f * Time.unscaledDeltaTime);
		}
	}

	/// <summary>
	/// When the data has no rewards for this day, nothing is built and the panel stays empty.
	/// </summary>
	private void GenerateRewards()
    {
        PlayerDataDailyRewards database = PlayerDataManager.Instance.DailyRewards;
        dailyRewards = database.GetRewardsForDay(currentDay);

        if (dailyRewards == null)
        {
            return;
        }

        cells = new List<DailyRewardsCell>();
        // The last reward belongs to day seven, so seven rewards give cells for indices 0 to 5.
        // The third Configure argument is true for cells before today's slot.
        for (int i = 0; i < dailyRewards.Length - 1; i++)
        {
            DailyRewardsCell cell = Instantiate(dailyRewardsCell, collection);
            if (cell != null)
            {
                cell.Configure(i, dailyRewards[i], i < PiecePosition);
                cells.Add(cell);
            }
        }

        PopulateDay7Reward(dailyRewards[dailyRewards.Length - 1]);
        ShowHighlight();

        PulseCell(PiecePosition);
	}

    /// <summary>
    /// Day seven pulses the Animator on the day-seven background; other slots pulse the cell at
    /// that index in cells.
    /// </summary>
    private void PulseCell(int index)
    {
        if (PiecePosition == 6)
        {
            daySevenBackground.gameObject.GetComponent<Animator>().SetTrigger("Pulse");
        }
        else
        {
            cells[index].gameObject.GetComponent<Animator>().SetTrigger("Pulse");
        }
    }

    /// <summary>
    /// Fills the day-seven area by reward type. A random cat shows the unknown silhouette with the
    /// common badge, a named cat shows its own sprite, name and badge, and furniture shows its shop
    /// sprite with no badge. An unknown cat or item id returns before any text is set, and other
    /// reward types leave the area as it was.
    /// </summary>
    private void PopulateDay7Reward(DailyReward dailyReward)
    {
        string dayText = $"{Translation.Get("Time/Day")} {7}";

        switch (dailyReward.reward)
        {
            case PlayerReward.Reward.Cat:

                if (dailyReward.isRandom)
                {
                    daySevenText.text = dayText;

                    catName.text = string.Empty;
                    catInfo.text = KittyController.RarityCatText(KittyController.Rarity.Common);

                    catImage.sprite = PlayerKitties.Instance.UnknownSilhouette;
                    catImage.preserveAspect = true;

                    rarityBadge.gameObject.SetActive(true);
                    rarityBadge.sprite = SpriteLookup.GetResourceSprite("RarityBadges/Badge_Common");
                }
                else
                {
                    KittyItem kitty = KittyManager.Instance.GetKittyItem(dailyReward.identifier);
                    if (kitty == null)
                    {
                        return;
                    }

                    daySevenText.text = dayText;

                    catName.text = kitty.Attributes.Name;
                    catInfo.text = KittyController.RarityCatText(KittyController.Rarity.LimitedEdition);

                    catImage.sprite = SpriteLookup.GetResourceSprite($"Kitties/{dailyReward.identifier}");
                    catImage.preserveAspect = true;

                    rarityBadge.gameObject.SetActive(true);
                    rarityBadge.sprite = kitty.Attributes.GetRarityBadge();
                }

                break;
            case PlayerReward.Reward.Furniture:

                ShopItem shopItem = ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == dailyReward.identifier);
                if (shopItem == null)
                {
                    return;
                }

                daySevenText.text = dayText;

                catName.text = shopItem.ItemName;
                catImage.sprite = shopItem.Sprite;
                catImage.preserveAspect = true;

                rarityBadge.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Both branches open a new UnlockSpecialPanel under the scalar parent and store it on
    /// DataController. A random cat gets freshly generated attributes with a gender chosen
    /// uniformly, since the integer Random.Range excludes its upper bound. A named cat is looked up
    /// and skipped if unknown.
    /// </summary>
    private void GiveKittyReward(string identifier, bool random = false)
    {
        if (random)
        {
            UnlockSpecialPanel panel = Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), PanelManager.Instance.ScalarParent);
            if (panel != null)
            {
                Array values = Enum.GetValues(typeof(KittyController.Gender));
                KittyController.Gender gender = (KittyController.Gender)values.GetValue(UnityEngine.Random.Range(0, values.Length));

                CustomKittyAttributes newKittyAttributes = KittyGenerator.Instance.GenerateNewKittyAttributes(gender, string.Empty, true);
                panel.ConfigureKitty(newKittyAttributes, StoryMomentManager.Instance.AllTutorialGroupsCompleted());
                panel.Show();
                DataController.Instance.DailyRewardsCatUnlockSpecialPanel = panel;
            }
        }
        else
        {
            KittyItem item = KittyManager.Instance.GetKittyItem(identifier);
            if (item != null)
            {
                UnlockSpecialPanel panel = Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), PanelManager.Instance.ScalarParent);
                if (panel != null)
                {
                    panel.ConfigureKitty(item, StoryMomentManager.Instance.AllTutorialGroupsCompleted(), false);
                    panel.Show();
                    DataController.Instance.DailyRewardsCatUnlockSpecialPanel = panel;
                }
            }
        }
    }

    /// <summary>
    /// Finds the shop item by id and shows it in an UnlockSpecialPanel; when
    /// forceAddFurnitureToHouse is set, that panel is asked to add the item to the house the next
    /// time it shows.
    /// </summary>
    private void GiveFurnitureReward(string identifier)
    {
        ShopItem item = ItemManager.Instance.ShopItems.FirstOrDefault(x => x.ItemId == identifier);
        if (item != null)
        {
            UnlockSpecialPanel panel = Instantiate(PanelManager.Instance.GetPanel<UnlockSpecialPanel>(), PanelManager.Instance.ScalarParent);
            if (panel != null)
            {
                panel.ConfigureShopItem(item, StoryMomentManager.Instance.AllTutorialGroupsCompleted(), true, false, false);
                panel.Show();
                if (forceAddFurnitureToHouse)
                {
                    panel.ForceAddToHouseNextShow();
                }
            }
        }   
    }

    /// <summary>
    /// Adds the amount to the player's stock of that treat and saves it; an unknown treat id is
    /// ignored.
    /// </summary>
    private void GiveTreatReward(string identifier, int amount)
    {
        Treat treat = PlayerTreats.Instance.GetTreat(identifier);

        if (treat != null)
        {
            treat.amount += amount;
            PlayerTreats.Instance.SaveTreats();
        }
    }

    /// <summary>
    /// Grants the reward at today's slot, so dailyRewards must hold at least PiecePosition + 1
    /// entries.
    /// </summary>
    public void OnCollect()
    {
        DailyReward reward = dailyRewards[PiecePosition];
        switch (reward.reward)
        {
            case PlayerReward.Reward.Cat:
                GiveKittyReward(reward.identifier, reward.isRandom);
                break;
            case PlayerReward.Reward.Furniture:
                GiveFurnitureReward(reward.identifier);
                break;
            case PlayerReward.Reward.Treat:
                GiveTreatReward(reward.identifier, reward.amount);
                ParticleStorms.Instance.SpawnTreatsStorm(GetCurrentCellScreenSpace(), 32, TreatsManager.Instance.GetTreatWithName(reward.identifier));
                break;
            case PlayerReward.Reward.Coins:
                PlayerCurrency.Instance.AddCoins(reward.amount, PlayerCurrency.CurrencyTypes.Soft, "DailyReward", string.Empty);
                ParticleStorms.Instance.SpawnCoinStorm(GetCurrentCellScreenSpace(), 32);
                break;
            case PlayerReward.Reward.Gems:
                PlayerCurrency.Instance.AddGems(reward.amount, PlayerCurrency.CurrencyTypes.Soft, "DailyReward", string.Empty);
                ParticleStorms.Instance.SpawnGemStorm(GetCurrentCellScreenSpace(), 32);
                break;
        }

        // Day seven has no cell, so no burst is spawned for it.
        if (GetCurrentCellTransform() != null)
        {
            burstParticle = Instantiate(burstParticlePrefab, GetCurrentCellTransform().position, Quaternion.identity, PanelManager.Instance.ScalarParent);
            burstParticle.transform.localScale = new Vector3(2f, 2f, 2f);
        }

		// collectSound must split into exactly two parts on '/'. The first part is passed as the
		// second argument to MKAudioManager.Play and the second part as the sound name; any other
		// shape plays nothing.
		string[] parts = collectSound.Split('/');
		if (parts.Length == 2)
        { 
            string didName = parts[0];
            string soundName = parts[1];
            TorvaRa.MKAudioManager.Play(soundName, didName);
        }

        // Example: collecting at counter 6 stores 7, and 7 % 7 brings the next show back to slot
        // 0.
        DataController.Instance.DailyRewardCurrentDay.Value += 1;

        // Cat and furniture rewards open an UnlockSpecialPanel, so the daily rewards house state
        // is exited here only for the other reward types.
        if (reward.reward != PlayerReward.Reward.Cat && reward.reward != PlayerReward.Reward.Furniture && HouseController.Instance.StateMachine.IsState(typeof(DailyRewardsState)))
        {
            HouseController.Instance.StateMachine.GetCurrentState().Exit();
        }

        // The coroutine is started on PanelManager rather than on this panel, so it does not
        // depend on this panel's GameObject staying active while it hides.
        PanelManager.Instance.StartCoroutine(HideDelayed());
    }
	/// <summary>
	/// Disables the collect button first so it cannot be pressed again during the one-second wait;
	/// the wait uses real time, so it also runs while the game is paused.
	/// </summary>
	private IEnumerator HideDelayed()
	{
        mainButton.Interactable = false;
        yield return new WaitForSecondsRealtime(1f);
		Hide();
	}

	/// <summary>
	/// Must be called before OnCollect; the flag lasts until the panel hides.
	/// </summary>
	public void ForceAddToHouseForFurniture()
    {
        forceAddFurnitureToHouse = true;
    }

	/// <summary>
	/// Back does nothing, so the panel closes only through collecting.
	/// </summary>
	public override void OnBackPressed() { }
}
