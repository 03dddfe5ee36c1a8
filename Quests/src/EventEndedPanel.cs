/*
 * Shows the end-of-event summary. Configure stores a SpecialEvent and applies its theme sprites
 * and description. Showing the panel builds one reward cell for each cat, furniture and hat
 * reward. The go button works in stages: a press before the reveal has finished reveals the
 * collected cells one by one with the button locked, and a press after it starts the candy
 * conversion, an optional hats dialogue and the close. Hiding destroys the cells and completes the
 * stored event through SpecialEventManager.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.Purchasing;

public class EventEndedPanel : Panel
{
    [Header("Event Ended Panel")]
    [SerializeField] KittyButton goButton;
    [SerializeField] GameObject framePanel;
    [SerializeField] Transform contentParent;
    [SerializeField] EventEndedItemsCell itemsCellPrefab;
    [SerializeField] Transform candyConversion;

    [Header("Special Event Theme")]
    [SerializeField] Image panelBackground;
    [SerializeField] Image titleLogo;
    [SerializeField] Image candyConversionImage;
    [SerializeField] List<ThemeUIGroup> themesUIGroups;
    [SerializeField] TextMeshProUGUI description;

    Animator animator;
    /// <summary>
    /// Set only when the reveal coroutine has walked every cell. OnGo reads it to choose between
    /// revealing and converting, and clears it when the conversion starts.
    /// </summary>
    bool finishedReveal = false;
    /// <summary>
    /// Lazily replaces a null serialized list with an empty one, so ThemeUIGroup.UpdateThemeUI
    /// always receives a list.
    /// </summary>
    List<ThemeUIGroup> ThemesUIGroups
    {
        get
        {
            if (themesUIGroups == null)
            {
                themesUIGroups = new List<ThemeUIGroup>();
            }
            return themesUIGroups;
        }
    }

    SpecialEvent specialEvent = null;
    /// <summary>
    /// Holds only cells that configured successfully; reveal and cleanup touch only these.
    /// </summary>
    List<EventEndedItemsCell> specialEventRewardCells = null;
    /// <summary>
    /// Rewards of the current event in cat, furniture, hat order; HasUnlockedHats reads it after
    /// population.
    /// </summary>
    List<IReward<PlayerReward>> rewards = null;
    List<EventEndedItemsCell> SpecialEventRewardCells
    {
        get 
        {
            if (specialEventRewardCells == null)
            {
                specialEventRewardCells = new List<EventEndedItemsCell>();
            }
            return specialEventRewardCells;
        }
    }

    List<IReward<PlayerReward>> Rewards
    {
        get
        {
            if (rewards == null)
            {
                rewards = new List<IReward<PlayerReward>>();
            }
            return rewards;
        }
    }

    void PopulateSpecialEventRewards()
    {
        if (specialEvent == null)
        {
            //no special event to populate
            return;
        }

        // Rewards is cleared first, so a second show of the same instance starts from the event's
        // rewards alone.
        Rewards.Clear();
        // The order of these calls sets the on-screen order of the cells: cats, then furniture,
        // then hats.
        Rewards.AddRange(specialEvent.GetRewardsOfType(PlayerReward.Reward.Cat));
        Rewards.AddRange(specialEvent.GetRewardsOfType(PlayerReward.Reward.Furniture));
        Rewards.AddRange(specialEvent.GetRewardsOfType(PlayerReward.Reward.Hat));

        EventEndedItemsCell currentCell = null;
        foreach (SpecialEventReward reward in Rewards)
        {
            currentCell = Instantiate(itemsCellPrefab, contentParent);
            if (currentCell == null)
            {
                continue;
            }

            // A cell whose ConfigureCell returns false is destroyed at once and never tracked, so
            // reveal and cleanup skip it.
            if(currentCell.ConfigureCell(reward))
            {
                SpecialEventRewardCells.Add(currentCell);
            }
            else
            {
                Debug.LogError("Unable to load Sprite for cell. Removing cell");
                Destroy(currentCell.gameObject);
            }
        }
    }

    void ClearSpecialEventRewards()
    {
        EventEndedItemsCell currentCell = null;
        // Walks backwards so that removing the current entry never shifts an entry still to be
        // visited.
        for (int i = SpecialEventRewardCells.Count - 1; i >= 0; i--)
        {
            currentCell = SpecialEventRewardCells[i];
            SpecialEventRewardCells.Remove(currentCell);
            Destroy(currentCell.gameObject);
        }
    }

    /// <summary>
    /// Waits delay real-time seconds only after a cell that actually revealed. For example, four
    /// cells with two collected give about two seconds of waiting at delay 1. Real-time waits keep
    /// running when Time.timeScale is zero.
    /// </summary>
    IEnumerator RevealCollectedSpecialEventRewardsIE(float delay)
    {
        foreach (EventEndedItemsCell cell in SpecialEventRewardCells)
        {
            if (cell.RevealIfCollected())
            {
                yield return new WaitForSecondsRealtime(delay);
            }
        }

        finishedReveal = true;
    }

    protected override void OnShow()
    {
        UpdateThemeUI(specialEvent);
        base.OnShow();

        PanelManager.Instance.GetPanel<CandyStorePanel>().Hide();

        // MasterCamera may be absent, so the pan camera is entered only when an instance exists.
        if (MasterCamera.Instance != null)
        {
            MasterCamera.Instance.EnterPanCam();
        }

        PopulateSpecialEventRewards();
    }

    protected override void OnHide()
    {
        ClearSpecialEventRewards();
        // Completes the stored event on every hide, whether the panel closed through OnClose or at
        // the end of OnGoIE.
        SpecialEventManager.CompleteSpecialEvent(specialEvent);
        candyConversion.gameObject.SetActive(false);
        base.OnHide();
        
    }

    /// <summary>
    /// Keeps the go button non-interactable for the whole reveal, so another press cannot start a
    /// second reveal alongside it.
    /// </summary>
    IEnumerator CheckRewards(float delay)
    {
        goButton.Interactable = false;
        yield return StartCoroutine(RevealCollectedSpecialEventRewardsIE(delay));
        goButton.Interactable = true;
    }

    /// <summary>
    /// Back is ignored; the panel closes only through OnClose or the go sequence.
    /// </summary>
    public override void OnBackPressed()
    {

    }

    public void OnClose()
    {
        Hide();
    }

    public void OnGo()
    {
        if (!finishedReveal)
        {
            StartCoroutine(CheckRewards(1f));
        }
        else if (finishedReveal)
        {
            finishedReveal = false;
            StartCoroutine(OnGoIE());
        }
    }

    IEnumerator CandyConversionIE(float delay)
    {
        framePanel.gameObject.SetActive(false);
        // The CandyConversion component is configured before its object is activated, and the
        // frame is hidden so only the conversion shows during the delay.
        candyConversion.gameObject.GetComponent<CandyConversion>().Configure(specialEvent);
        candyConversion.gameObject.SetActive(true);
        yield return new WaitForSecondsRealtime(delay);
    }

    private bool HasUnlockedHats()
    {
        // Filters to hat rewards and returns true on the first one that SpecialEventManager
        // reports as collected. With no event or no hats it returns false.
        foreach (SpecialEventReward reward in Rewards.Where(x => x.GetReward().type == PlayerReward.Reward.Hat))
        {
            if (SpecialEventManager.SpecialEventRewardWasCollected(reward))
            {
                return true;
            }
        }

        return false;
    }

    IEnumerator OnGoIE()
    {
        yield return new WaitForSecondsRealtime(.25f);
        // Hosted on HouseController rather than on this panel. After the 0.25 s pause the
        // conversion stays visible for 2.5 s before the hat check and Hide, so the step takes
        // about 2.75 s of real time.
        yield return HouseController.Instance.StartCoroutine(CandyConversionIE(2.5f));

        //after candy conversion is completed
        if (HasUnlockedHats())
        {
            // The dialogue opens just before Hide, so its callback may run after this panel is
            // hidden; for that reason the store coroutine is started on HouseController.
            HatsUnlockedDialogue();            
        }

        Hide();
    }

    private void HatsUnlockedDialogue()
    {
        DialogueComponent response = new DialogueComponent
        {
            expression = DialoguePanel.Expressions.Happy,
            text = Translation.Get("SpecialEvents/EventEndedDialogue/DialogueComponent/Index0/Text")

        };

        PanelManager.Instance.GetPanel<DialoguePanel>().ShowDialogue(DialoguePanel.DialogueCharacters.Jude, response, () =>
        {
            HouseController.Instance.StartCoroutine(ShowHatStoreAfterDelay(0.1f));
        });                     
    }

    IEnumerator ShowHatStoreAfterDelay(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        // Only the first hat reward is opened in the store, read as a SpecialEventReward whose
        // RewardItem is a ShopHatItem. With no hats, nothing opens.
        List<IReward<PlayerReward>> hatRewards = specialEvent.GetRewardsOfType(PlayerReward.Reward.Hat);
        if (hatRewards.Count > 0)
        {
            SpecialEventReward hatReward = (SpecialEventReward)hatRewards[0];
            ShopHatItem hatItem = (ShopHatItem)hatReward.RewardItem;
            PanelManager.Instance.GetPanel<StorePanel>().ShowWithSelectedItem(hatItem);
        }
    }

    void UpdateThemeUI(SpecialEvent specialEvent)
    {
        SpecialEventTheme.SetImageMaterial(panelBackground, specialEvent);
        ThemeUIGroup.UpdateThemeUI(ThemesUIGroups, specialEvent);
    }

    public void Configure(SpecialEvent specialEvent)
    {
        this.specialEvent = specialEvent;

        // A null event is still stored, which makes a later show build no reward cells.
        if (specialEvent == null)
        {
            Debug.LogError("no event");
            return;
        }

        SpecialEventTheme eventTheme = SpecialEventManager.GetTheme(specialEvent);
        // Each theme sprite is set only when both the theme and its Image reference exist;
        // otherwise the prefab's sprite stays.
        if (eventTheme != null)
        {
            if (titleLogo != null)
            {
                titleLogo.sprite = eventTheme.EndEventPanel.TitleLogo;
            }

            if (candyConversionImage != null)
            {
                candyConversionImage.sprite = eventTheme.EndEventPanel.CandyConversionImage;
            }
        }

        // The event name fills the translation key, which gives event-specific text.
        description.text = Translation.Get("SpecialEvents/{0}/EventEndedPanel/Text", this.specialEvent.name);
    }
}
