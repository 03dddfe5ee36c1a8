/*
 * Opens a kitty card chest, grants its cards and walks the player through the reveal animation.
 * ShowWithChestType picks the cards, fills the cells and adds every card to KittyCardManager
 * before showing. Calling ConfigureForFTU first switches to the tutorial card set, adds a tap hand
 * on the chest and sets a callback that runs after the chest is tapped. Tapping while the chest
 * idles starts the reveal, and tapping again afterwards hides the panel. Hiding opens the kitty
 * collection and triggers a story moment, unless a found chest is still waiting to be located.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorvaRa;

public class CardRevealPanel : Panel
{
    [SerializeField] private KittyButton revealButton;
    [SerializeField] private KittyCardCell[] cells;
    [SerializeField] private RectTransform chestTransform;

    /// <summary>
    /// Every card granted, with one entry per copy. DetermineCardUnlocks fills it and OnHide clears
    /// it.
    /// </summary>
    private List<KittyCard> cardRewards;
    private KittyChestsManager.KittyChestType kittyChestType;
    public delegate void CardRevealDelegate();
    public CardRevealDelegate cardRevealDelegate;
    public bool FtuRewards { get; set; }
    private TutorialHand tutorialHand;
    /// <summary>
    /// True during the delay after the chest is tapped; while set, OnReveal does not hide the
    /// panel.
    /// </summary>
    private bool revealing;

    public void ShowWithChestType(KittyChestsManager.KittyChestType kittyChestType) 
    {
        this.kittyChestType = kittyChestType;
        // FtuRewards must already be set through ConfigureForFTU for the tutorial cards to be
        // chosen.
        DetermineCardUnlocks(FtuRewards);

        Show();
    }

    public void ConfigureForFTU(CardRevealDelegate cardRevealDelegate = null)
    {
        this.cardRevealDelegate = cardRevealDelegate;
        FtuRewards = true;
    }

    public void ReturnToNormal()
    {
        FtuRewards = false;
        cardRevealDelegate = null;

    }

    protected override void OnShow()
    {
        base.OnShow();

        if (panelAnimator != null)
        {
            // The chest type's enum value selects the animator's card layout.
            panelAnimator.SetInteger("cardsInt", (int)kittyChestType);
        }

        if (FtuRewards)
        {
            // Play the hand
            if (chestTransform != null)
            {
                tutorialHand = PawManager.Instance.PlayTapHandOnUI(chestTransform, 0.3f, 1f);
                if (tutorialHand != null)
                {
                    // The hand repeats with a 1.5 second pause until KillHand removes it on the
                    // first reveal tap.
                    tutorialHand.LoopDelay = 1.5f;
                }
            }
            else
            {
                Debug.Log("chestTransform not assigned a value");
            }
        }
    }

    void KillHand()
    {
        if (tutorialHand != null)
        {
            PawManager.Instance.CleanupHand(tutorialHand, true);
            tutorialHand = null;
        }
    }

    void PlayChestSound()
    {
        // Chest types other than these three play no sound.
        switch (kittyChestType)
        {
            case KittyChestsManager.KittyChestType.Small:
                MKAudioManager.Play("SmallChest");
                break;
            case KittyChestsManager.KittyChestType.Medium:
                MKAudioManager.Play("MediumChest");
                break;
            case KittyChestsManager.KittyChestType.Large:
                MKAudioManager.Play("LargeChest");
                break;
        }

    }

    void PlayRattle()
    {
        MKAudioManager.Play("ChestRattle");
    }

    void PlayChestOpen()
    {
        MKAudioManager.Play("ChestOpen");
    }

    void PlayChestLand()
    {
        MKAudioManager.Play("ChestLand");
    }

    void PlayCardsToStorage()
    {
        MKAudioManager.Play("CardsToStorage");
    }
    void PlaySpin()
    {
        // Range with int bounds excludes the maximum, so this picks one of the three slide sounds.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                MKAudioManager.Play("CardSlide1", "Sounds", false, 0.1f);
                break;
            case 1:
                MKAudioManager.Play("CardSlide2", "Sounds", false, 0.1f);
                break;
            case 2:
                MKAudioManager.Play("CardSlide3", "Sounds", false, 0.1f);
                break;
        }
    }

    protected override void OnHide()
    {
        // The reward list is dropped on hide; ShowWithChestType builds a new one.
        cardRewards.Clear();
        cardRewards = null;

        base.OnHide();

        foreach (KittyChestsManager.KittyChestItem chestItem in KittyChestsManager.Instance.FoundChests)
        {
            // If any chest is still in the Locate state, the method returns here and skips both
            // the collection and the story moment.
            if (chestItem.foundState == KittyChestsManager.ChestFoundStates.Locate)
            {
                return;
            }
        }

        PanelManager.Instance.GetPanel<InventoryPanel>().ShowWithCategory(Constants.InventoryCategory.KittyCollection);
        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.MI5_AssignCards, true);
    }

	public override void OnBackPressed ()
	{
		base.OnBackPressed();
	}

    bool IsCardChestIdleState
    {
        get
        {
            return panelAnimator != null ? panelAnimator.GetCurrentAnimatorStateInfo(0).IsName("KittyCardChestIdle") : false;
        }
    }

    bool IsCardsIdleState
    {
        get
        {
            return panelAnimator == null ? false : panelAnimator.GetCurrentAnimatorStateInfo(0).IsName("KittyCardsIdle1") || panelAnimator.GetCurrentAnimatorStateInfo(0).IsName("KittyCardsIdle2") || panelAnimator.GetCurrentAnimatorStateInfo(0).IsName("KittyCardsIdle13");
        }
    }

    void Update()
    {
        // The reveal button appears only while the animator is in one of the cards idle states.
        revealButton.gameObject.SetActive(IsCardsIdleState);
    }

    public void OnReveal()
    {
        KillHand();

        // The first tap on the idle chest starts the opening animation. A tap in any other state
        // hides the panel, unless the post-tap delay is still running.
        if (IsCardChestIdleState)
        {
            panelAnimator.SetTrigger("tapChest");
            StartCoroutine(CardRevealDialogue(3.5f));
        }
        else
        {
            if (revealing)
            {
                return;
            }

            Hide();
        }
    }

    private IEnumerator CardRevealDialogue(float delay)
    {
        revealing = true;
        // A realtime wait, so the 3.5 second delay passes even when timeScale is zero.
        yield return new WaitForSecondsRealtime(delay);

        if (cardRevealDelegate != null)
        {
            cardRevealDelegate();
        }

        revealing = false;
    }

    private void DetermineCardUnlocks(bool ftuRewards = false)
    {
        // Get the rewards
        if (ftuRewards)
        {
            cardRewards = KittyChestsManager.Instance.GetCardsThatMatchJude(kittyChestType);
        }
        else
        {
            cardRewards = KittyChestsManager.Instance.GetCardsForGivenChestType(kittyChestType);
        }

        // Set the cells
        int cellIndex = 0;

        // Need to do this so we don't iterate over the collection while changing it
        List<KittyCard> rewardsCopy = new List<KittyCard>();
        // The loop runs over this copy because it appends bonus copies to cardRewards, and
        // changing a List inside its own foreach throws.
        rewardsCopy.AddRange(cardRewards);

        foreach (KittyCard card in rewardsCopy)
        {
            // Add some cards to the deck
            int cardCount = 1;
            if (!ftuRewards)
            {
                // Range(1, 4) adds 1 to 3 extra copies. Example: two cards that roll 2 and 3 give
                // seven entries in cardRewards, and their cells show counts of 3 and 4. Tutorial
                // cards get no extras.
                int randomBonusCards = UnityEngine.Random.Range(1, 4);
                for (int i = 0; i < randomBonusCards; i++)
                {
                    cardRewards.Add(card);
                }
                cardCount += randomBonusCards;
            }

            // There is one cell per distinct card, so cells needs at least as many entries as the
            // chest gives cards.
            cells[cellIndex].Configure(card, 0, false, null, false, cardCount);
            cellIndex++;
        }

        // Add the cards to whatever collection we need
        KittyCardManager.Instance.AddCards(cardRewards);
    }
}
