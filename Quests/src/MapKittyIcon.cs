/*
 * Shows the thumbnail of the kitties exploring one map location. For a single kitty it also shows
 * a countdown, a progress bar, a gem cost to rush, an ad button and a story-quest badge. The list
 * overload of SetIcon only sets the thumbnail and the count. The single-kitty overload stores the
 * kitty, and Update then uses it every frame to refresh progress and rush cost and to complete the
 * exploration once its return time has passed. The thumbnail source chosen in SetIcon later tells
 * OnDestroy whether to release the sprite to SpriteLookup or to destroy its texture.
 */
using System;
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MapKittyIcon : MonoBehaviour
{
    [SerializeField]
    private Image        kittyImage       = null;
    [SerializeField]
    private TextMeshProUGUI countText     = null;
    [SerializeField]
    private Slider       progressSlider   = null;
    [SerializeField]
    private TextMeshProUGUI timer         = null;
    [SerializeField]
    private KittyButton  rushButton       = null;
    [SerializeField]
    private TextMeshProUGUI gemCost       = null;
    [SerializeField]
    private KittyButton  watchButton      = null;
    [SerializeField]
    private GameObject   storyIcon        = null;
    [SerializeField]
    private Image        storyCharacter   = null;
    [SerializeField]
    private QuestTypeSprite barBackground = null;

    /// <summary>
    /// Holds the cost last computed by RushGemDisplay; it stays 0 until a single kitty has been
    /// set.
    /// </summary>
    public int RushGemRequirement { get { return rushGemRequirement; } }

    // Private
    CustomKittyAttributes kitty;
    private TutorialHand tutorialHand;
    /// <summary>
    /// Rect that a tutorial hand should point at, queued by PulseRush; TryShowHand clears it once
    /// the hand is shown, so each PulseRush(true) call yields one hand.
    /// </summary>
    private RectTransform showHandTarget;
    private int rushGemRequirement       = 0;
    private bool showAdButtons           = false;
    private const int GemCost            = 30;
    /// <summary>
    /// Records which source the current thumbnail came from, so OnDestroy frees it through the
    /// matching path.
    /// </summary>
    private bool spriteLoadedFromResources;
    private CharacterItem questCharacter;

    /// <summary>
    /// Shows a hand that PulseRush queued while this object was inactive, because TryShowHand needs
    /// it active in the hierarchy.
    /// </summary>
    private void OnEnable()
    {
        TryShowHand();
    }

    /// <summary>
    /// An empty list hides the whole icon and returns; otherwise the first kitty's thumbnail and
    /// the total count are shown; the kitty field is not touched here.
    /// </summary>
    public void SetIcon(System.Collections.Generic.List<CustomKittyAttributes> kitties)
    {
        if (kitties.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
        }

        // A non-Common rarity loads the thumbnail by path from Resources, named from catId with a
        // "-thumb" suffix; a Common kitty gets its thumbnail from GetCatThumbSprite.
        spriteLoadedFromResources = kitties[0].rarity != KittyController.Rarity.Common;

        Sprite spr;
        if (spriteLoadedFromResources)
        {
            spr = SpriteLookup.GetResourceSprite(string.Format("Kitties/Thumbs/{0}-thumb", kitties[0].catId));
        }
        else
        {
            spr = kitties[0].GetCatThumbSprite();
        }
        kittyImage.sprite = spr;

        if (countText != null)
        {
            countText.text = kitties.Count.ToString();
        }
    }

    public void SetIcon(CustomKittyAttributes kitty)
    {
        // The stored kitty is what Update, OnRush and the ad callbacks act on.
        this.kitty = kitty;

        gameObject.SetActive(true);
        kittyImage.gameObject.SetActive(true);
        if (countText != null)
        {
            // The count label is hidden because only one kitty is shown.
            countText.gameObject.SetActive(false);
        }

        spriteLoadedFromResources = kitty.rarity != KittyController.Rarity.Common;

        Sprite spr;
        if (spriteLoadedFromResources)
        {
            spr = SpriteLookup.GetResourceSprite(string.Format("Kitties/Thumbs/{0}-thumb", kitty.catId));
        }
        else
        {
            spr = kitty.GetCatThumbSprite();
        }
        kittyImage.sprite = spr;

        // The rush cost and the quest badge are filled in at once, before the first Update.
        RushGemDisplay();
        CheckForQuest();
    }

    /// <summary>
    /// Does nothing while no single kitty has been set.
    /// </summary>
    public void OnRush()
    {
        if (kitty == null)
        {
            return;
        }

        StartCoroutine(DelayRushIE());
    }

    /// <summary>
    /// Checks and spends gems at the end of the frame in which the rush was requested; if gems are
    /// short, the currency helper's cannot-afford flow gets the required amount.
    /// </summary>
    private System.Collections.IEnumerator DelayRushIE()
    {
        yield return new WaitForEndOfFrame();
        if (PlayerCurrency.Instance.CanSpendGems(rushGemRequirement))
        {
            // Gems are spent under the "hurryExploringKitty" tag before the exploration is
            // completed, so a rush never completes without payment.
            PlayerCurrency.Instance.SpendGems(rushGemRequirement, string.Empty, "hurryExploringKitty");
            ExplorationManager.Instance.CompleteCatExploration(kitty);
        }
        else
        {
            Utils.Currency.OnCannotAfford(ShopItemCost.CostTypes.Gem, rushGemRequirement);
        }
    }

    private void RushGemDisplay()
    {
        // The time left is turned into hours for CalculateGemCost, so 90 minutes left passes 1.5;
        // a return time already past gives a negative value.
        TimeSpan timeSpan = (DateTime)kitty.explorationReturn - DateTime.Now;
        rushGemRequirement = Utils.Currency.CalculateGemCost((float)timeSpan.TotalSeconds/3600);
        // A result of 0 is raised to 1, so a rush always costs at least one gem.
        if (rushGemRequirement == 0)
        {
            rushGemRequirement = 1;
        }

        gemCost.text = rushGemRequirement.ToString();
    }

    /// <summary>
    /// A fully watched ad calls fullWatchedFunc; a failure calls fullWatchNotWatched with the ad
    /// manager's message.
    /// </summary>
    public void OnWatch()
    {
        MKAdManager.ShowAd(Utils.AdPlacementIds.Default, fullWatchedFunc, fullWatchNotWatched);
    }

    private void fullWatchedFunc()
    {
        // Moves the return time 30 minutes earlier and saves the cats. It then recomputes the rush
        // cost and stamps the watch time that CheckAdAvailability uses for its 15-minute cooldown.
        DateTime returnTime = (DateTime)kitty.explorationReturn;
        returnTime = returnTime.AddMinutes(-30f);
        kitty.explorationReturn = returnTime;

        PlayerKitties.Instance.SaveCats();

        RushGemDisplay();

        DataController.Instance.lastWatchAdMapDate.Value = DateTime.Now;
    }

    private void fullWatchNotWatched(string str)
    {
        Debug.LogError("[MapKittyIcon] OnWatch(): Ad failed: " + str);
        MessagePanel.ShowMessage(MessagePanel.MessageType.Generic, Translation.Get("Panels/MapPanel/MapKittyIcon/AdWatchIncomplete"));
    }

    /// <summary>
    /// UpdateProgress runs first because it may complete the exploration. Ad availability is only
    /// checked once every tutorial group is done. A set LockWatchAd then hides the watch button in
    /// the same frame, overriding CheckAdAvailability.
    /// </summary>
    private void Update()
    {
        if (kitty != null)
        {
            UpdateProgress();
            RushGemDisplay();
        }

        if (StoryMomentManager.Instance.AllTutorialGroupsCompleted() &&  watchButton!=null)
        {
            CheckAdAvailability(MKAdManager.AdsEnabled && MKAdManager.AdAvailable());
        }

        if (MapManager.Instance.LockWatchAd && watchButton != null)
        {
            watchButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The button is shown only when at most 30 minutes remain and at least 15 minutes have passed
    /// since the last watch. For example, 20 minutes left with the last watch 10 minutes ago keeps
    /// it hidden. Interactable is only updated once the cooldown has passed.
    /// </summary>
    private void CheckAdAvailability(bool available)
    {
        // cooldown check for ads..
        showAdButtons = ((DateTime.Now - DataController.Instance.lastWatchAdMapDate.Value).TotalMinutes >= 15);

        if (((DateTime)kitty.explorationReturn - DateTime.Now).TotalMinutes <= 30f && showAdButtons)
        {
            watchButton.gameObject.SetActive(true);
        }
        else
        {
            watchButton.gameObject.SetActive(false);
        }
        if (showAdButtons)
        {
            watchButton.Interactable = available;
        }
    }

    /// <summary>
    /// The slider shows the fraction of time remaining, so it runs from 1 down to 0: a 2-hour trip
    /// with 30 minutes left gives 0.25. Once the time left is negative, the exploration is
    /// completed instead, and the timer and slider are left as they were.
    /// </summary>
    private void UpdateProgress()
    {
        if (kitty == null)
        {
            return;
        }

        TimeSpan totalTime = (DateTime)kitty.explorationReturn - (DateTime)kitty.explorationStart;
        TimeSpan timeLeft = (DateTime)kitty.explorationReturn - DateTime.Now;

        if (timeLeft.TotalSeconds < 0)
        {
            ExplorationManager.Instance.CompleteCatExploration(kitty);
        }
        else
        {
            timer.text = Utils.Date.TimeFormat(timeLeft);
            progressSlider.value = (float)timeLeft.TotalSeconds / (float)totalTime.TotalSeconds;
        }
    }

    /// <summary>
    /// Passing false stops the pulsing but leaves any hand already shown; passing true queues a
    /// hand on the rush button.
    /// </summary>
    public void PulseRush(bool pulse = true)
    {
        rushButton.Pulsing = pulse;

        if (pulse)
        {
            showHandTarget = rushButton.transform as RectTransform;
            TryShowHand();
        }
    }

    /// <summary>
    /// The story badge and Story bar show only when a story chain is active and quest 1 is an
    /// exploration quest whose giver is a found character tracking this kitty's catId. Every other
    /// case falls through to the hidden badge and the Normal bar.
    /// </summary>
    public void CheckForQuest()
    {
		bool ok = true;

		if (StoryChainController.Instance.StoryChainActive)
		{
			var quest = KittyQuestManager.Instance.Quests.GetQuest (1) as ExplorationQuestFactory.ExplorationQuest;
			if (quest != null)
			{
				if (quest.QuestGiver.type == KittyQuest.QuestGiverItem.QuestGiverType.Character && quest.IsCatTracked (kitty.catId))
				{
					questCharacter = CharacterManager.GetCharacter (quest.QuestGiver.identifier);
					if (questCharacter != null)
					{
                        storyIcon.SetActive(true);
						barBackground.SetType(QuestTypeSensitive.Type.Story);
						ok = false;
						storyCharacter.sprite = questCharacter.SpriteThumbnail;
					}
				}
			}
		}

        if (ok)
        {
            storyIcon.SetActive(false);
			barBackground.SetType(QuestTypeSensitive.Type.Normal);
        }
    }

    /// <summary>
    /// Only reacts when CheckForQuest found a quest character; the description is formatted with
    /// the kitty's name and then the character's name.
    /// </summary>
    public void OnQuestPressed()
    {
        if (questCharacter != null)
        {
			CharacterMessagePanel.ShowMessage (
				questCharacter.Sprite, 
				Translation.Get ("Panels/MapPanel/MapKittyIcon/CharacterOnAQuest/Title"), 
				string.Format(Translation.Get ("Panels/MapPanel/MapKittyIcon/CharacterOnAQuest/Description"), kitty.Name, questCharacter.Name),
				Translation.Get ("Panels/Common/Term/Okay"));
        }
    }

    /// <summary>
    /// Hands the current hand back to PawManager and drops the reference so it is not cleaned up
    /// twice.
    /// </summary>
    private void KillHand()
    {
        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand);
            tutorialHand = null;
        }
    }

    /// <summary>
    /// Replaces any hand already shown. If the object is inactive, the target stays queued for
    /// OnEnable.
    /// </summary>
    private void TryShowHand()
    {
        if (showHandTarget != null && gameObject.activeInHierarchy)
        {
            KillHand();
            tutorialHand = PawManager.Instance.PlayTapHandOnUI(showHandTarget, 0.3f, 1f);
            tutorialHand.LoopDelay = 1.5f;
            showHandTarget = null;
        }
    }

    /// <summary>
    /// A Resources thumbnail is released through SpriteLookup. Otherwise the texture is destroyed
    /// only when the sprite is not packed into an atlas, and the image is then given the
    /// transparent sprite.
    /// </summary>
    private void OnDestroy()
    {
        if (spriteLoadedFromResources)
        {
            SpriteLookup.ReleaseResourceSprite(kittyImage.sprite);
        }
        else
        {
            if (kittyImage.sprite != null && kittyImage.sprite.texture != null && kittyImage.sprite.packed == false)
            {
                Destroy(kittyImage.sprite.texture);
            }

            kittyImage.sprite = SpriteLookup.Instance.TransparentSprite;
        }
    }
}
