/*
 * Drives one quest-list cell in one of two modes, tracked by timerID. At -1 the cell shows a
 * quest: SetQuest fills the giver portrait, the new badge and the story or normal styling, and
 * SetProgress then draws the bar, tick and pulsing button. Otherwise SetTimer hides the progress
 * parts, fades the background and clears the quest, and Update rewrites the countdown every frame.
 * OnSelect forwards taps to the Configure delegate in quest mode only. OnDestroy reads the
 * canDestroyTexture flag, set by GetQuestGiverCatSprite, to either destroy the portrait texture or
 * hand the sprite back to SpriteLookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using TorvaRa;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestPopupCell : MonoBehaviour
{
    #region Sub-classes & Interfaces

    /// <summary>
    /// Tuning for the bounce played on the progress slider when its value changes; the fields map
    /// straight onto DOPunchScale's arguments.
    /// </summary>
    [Serializable]
    struct PunchSettings
    {
        public float scale;
        public float duration;
        public int vibration;
        [Range(0.0f, 1.0f)]
        public float elasticity;
    }

    public delegate void SelectionDelegate(QuestPopupCell cell);

    #endregion

    #region Member Variables

    [SerializeField]
    private Slider progressSlider;

    [SerializeField]
    private TextMeshProUGUI progressBack = null;

    [SerializeField]
    private TextMeshProUGUI progress = null;

    [SerializeField]
    private Image background = null;

    [SerializeField]
    private Image tick = null;

    [SerializeField]
    private Image questGiver = null;

    [SerializeField]
    private TextMeshProUGUI timerText;

    [SerializeField]
    private GameObject completeExtras;

    [SerializeField]
    private KittyButton button;

    [SerializeField]
    private PunchSettings progressBounce;

    [SerializeField]
    private GameObject newBadge;

    /// <summary>
    /// True only when the current portrait is a common cat's thumbnail; OnDestroy then destroys its
    /// unpacked texture instead of releasing the sprite.
    /// </summary>
    private bool canDestroyTexture = false;

    private KittyQuest quest;

    /// <summary>
    /// -1 means the cell shows a quest; any other value is the id whose countdown Update displays.
    /// </summary>
    private long timerID = -1;

    private long questID;

    public SelectionDelegate selectionDelegate = null;
    /// <summary>
    /// Only stored and read back through the two accessors below; the cell itself never acts on it.
    /// </summary>
    private bool activeDetailsPopup = false;

    private static readonly Color fadedWhite = new Color(1, 1, 1, 0.5f);

    #endregion

    #region Properties

    public KittyButton Button { get { return button; } }
    public KittyQuest Quest { get { return quest; } }
    public long QuestID { get { return questID; } }
    public long TimerID { get { return timerID; } }

    #endregion

    #region Public Interface

    public void Configure(QuestPopupCell.SelectionDelegate selectionDelegate = null)
    {
        this.selectionDelegate = selectionDelegate;
    }

    /// <summary>
    /// Marking the quest seen means a later SetQuest for the same quest will not show the badge
    /// again.
    /// </summary>
    public void Clicked()
    {
        if (null != Quest)
        {
            Quest.Seen = true;
        }
        newBadge.SetActive(false);
    }

    public void SetQuestDetailsActive(bool active)
    {
        activeDetailsPopup = active;
    }

    public bool GetQuestDetailsActive()
    {
        return activeDetailsPopup;
    }

    /// <summary>
    /// SetProgress needs timerID at -1, so call this before it. A null quest stores the ids and
    /// stops, leaving the rest of the cell as it was.
    /// </summary>
    public void SetQuest(KittyQuest quest, long questID)
    {
        this.quest = quest;
        this.questID = questID;
        timerID = -1;

        if (null == quest)
        {
            return;
        }

        newBadge.SetActive(!quest.Seen);

        AssignQuestGiver();

        
        // Undoes the timer-mode changes for a reused cell; the progress parts come back later
        // through SetProgress.
        timerText.gameObject.SetActive(false);
        background.color = Color.white;

        // Story styling needs both a character quest and an active story chain; a character quest
        // outside a chain is styled as normal.
        bool storyTypeQuest = (quest.QuestClass == KittyQuest.QuestClasses.Character &&
            StoryChainController.Instance != null && StoryChainController.Instance.StoryChainActive);

        // Passing true includes inactive children, so hidden styled parts are set too and look
        // right when shown later.
        QuestTypeSensitive[] sensitiveObjects = GetComponentsInChildren<QuestTypeSensitive>(true);
        foreach (QuestTypeSensitive sensitiveObject in sensitiveObjects)
        {
            sensitiveObject.SetType(storyTypeQuest ? QuestTypeSensitive.Type.Story : QuestTypeSensitive.Type.Normal);
        }
    }

    /// <summary>
    /// Clearing quest and questID makes SetProgress and OnSelect skip this cell while the countdown
    /// shows.
    /// </summary>
    public void SetTimer(long timerId)
    {
        this.timerID = timerId;

        completeExtras.SetActive(false);

        questGiver.gameObject.SetActive(false);
        timerText.gameObject.SetActive(true);
        tick.gameObject.SetActive(false);

        Button.Pulsing = false;

        SetProgressVisible(false);

        background.color = QuestPopupCell.fadedWhite;

        quest = null;
        questID = -1;
    }

    /// <summary>
    /// Deactivating and reactivating the button runs its disable and enable callbacks again before
    /// the coroutine starts.
    /// </summary>
    public void TriggerReveal()
    {
        Button.gameObject.SetActive(false);
        Button.gameObject.SetActive(true);

        StartCoroutine(Reveal());

        return;
    }

    private IEnumerator Reveal()
    {
        yield return null;
    }
    
    #endregion

    #region Private Implementation

    /// <summary>
    /// Common cats use their generated thumbnail, which this cell may destroy; every other rarity
    /// uses a shared resource sprite looked up by catId.
    /// </summary>
    private Sprite GetQuestGiverCatSprite(CustomKittyAttributes kitty)
    {
        canDestroyTexture = kitty.rarity == KittyController.Rarity.Common;

        if (KittyController.Rarity.Common == kitty.rarity)
        {
            return kitty.GetCatThumbSprite();
        }
        return SpriteLookup.GetResourceSprite("Kitties/Thumbs/" + kitty.catId + "-thumb");
    }

    /// <summary>
    /// Quick quests show Jude and daily quests a fixed icon; other quests show their giver's
    /// character or cat portrait. Any path that leaves no sprite falls back to Jude.
    /// </summary>
    private void AssignQuestGiver()
    {
        questGiver.gameObject.SetActive(true);
        // Reset before any fetch so a character or daily portrait is never destroyed in OnDestroy.
        canDestroyTexture = false;

        questGiver.preserveAspect = true;

        if (KittyQuest.QuestClasses.Quick == quest.QuestClass)
        {
            questGiver.sprite = GetQuestGiverCatSprite(PlayerKitties.Instance.Jude);
        }
        else if (KittyQuest.QuestClasses.Daily == quest.QuestClass)
        {
            questGiver.sprite = SpriteLookup.GetResourceSprite("Quests/Quest_Daily");
        }
        else
        {
            switch (quest.QuestGiver.type)
            {
                case KittyQuest.QuestGiverItem.QuestGiverType.Character:
                {
                    // A missing character only logs and leaves the sprite as it was.
                    CharacterItem character = CharacterManager.GetCharacter(quest.QuestGiver.identifier);
                    if (character != null)
                    {
                        questGiver.sprite = character.SpriteThumbnail;
                    }
                    else
                    {
                        Debug.LogError(string.Format("Unable to locate character: {0}", quest.QuestGiver.identifier));
                    }
                }
                break;
                case KittyQuest.QuestGiverItem.QuestGiverType.Cat:
                {
                    // A giver not found in the player's collection shows Jude.
                    var cat = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == quest.QuestGiver.identifier);
                    if (cat != null && quest.QuestClass != KittyQuest.QuestClasses.Quick)
                    {
                        questGiver.sprite = GetQuestGiverCatSprite(cat);
                    }
                    else
                    {
                        questGiver.sprite = GetQuestGiverCatSprite(PlayerKitties.Instance.Jude);
                    }
                }
                break;
            }
        }
        // The fallback call also sets canDestroyTexture to match Jude's rarity.
        if (questGiver.sprite == null)
        {
            questGiver.sprite = GetQuestGiverCatSprite(PlayerKitties.Instance.Jude);
        }
    }

    /// <summary>
    /// For timer cells this only stops the pulse. A progress of 0.456 shows "46%" because {0:0}
    /// rounds 45.6; a complete quest shows the translated Completed text instead.
    /// </summary>
    public void SetProgress()
    {
        if (-1 == timerID && quest != null)
        {
            // The comparison runs before the slider is updated below, so the punch plays only when
            // the shown value actually moves.
            if (quest.Progress != progressSlider.value)
            {
                Punch();
            }
            SetProgressVisible(true);

            string value = quest.IsComplete ? Translation.Get("Panels/Common/Term/Completed") : string.Format("{0:0}%", quest.Progress * 100);
            progress.text = progressBack.text = value;

            progressSlider.value = quest.Progress;

            tick.gameObject.SetActive(quest.IsComplete);
            Button.Pulsing = quest.IsComplete;

            completeExtras.SetActive(quest.IsComplete);
        }
        else
        {
            Button.Pulsing = false;
        }
    }

    [ContextMenu("Punch")]
    private void Punch()
    {
        // Reset first so a punch started during another does not build on an enlarged scale.
        progressSlider.transform.localScale = Vector3.one;
        progressSlider.transform.DOPunchScale(Vector3.one * progressBounce.scale, 
            progressBounce.duration, progressBounce.vibration, progressBounce.elasticity);
    }

    public void OnSelect()
    {
        if (-1 == timerID && null != selectionDelegate)
        {
            selectionDelegate.Invoke(this);
        }
    }

    private void SetProgressVisible(bool visible)
    {
        progressSlider.gameObject.SetActive(visible);
        progressBack.gameObject.SetActive(visible);
        progress.gameObject.SetActive(visible);
        if (!visible)
        {
            Button.Pulsing = false;
        }
    }

    void Update()
    {
        if (-1 != timerID)
        {
            // The long id is cast to int for the manager call.
            timerText.text = KittyQuestManager.Instance.TimeUntilNextQuest((int)timerID);
        }
    }

    public void UpdateCatNameInQuest(CustomKittyAttributes attributes, string oldName = null)
    {
        if (null == quest) return;

        quest.ReplaceCountAndCharacterTags(attributes, true, oldName);
    }

    /// <summary>
    /// Nothing is freed if SpriteLookup is already gone; the sprite reference is cleared either
    /// way.
    /// </summary>
    void OnDestroy()
    {
        timerID = -1;

        if (questGiver.sprite != null)
        {
            if (SpriteLookup.Instance != null)
            {
                if (canDestroyTexture && !questGiver.sprite.packed)
                {
                    Destroy(questGiver.sprite.texture);
                }
                else
                {
                    SpriteLookup.ReleaseResourceSprite(questGiver.sprite);
                }
            }
            questGiver.sprite = null;
        }
    }

    /// <summary>
    /// Restoring the unit scale keeps a punch cut short by disabling from leaving the slider
    /// enlarged.
    /// </summary>
    void OnDisable()
    {
        DOTween.Kill(this.progressSlider);
        progressSlider.transform.localScale = Vector3.one;
    }

    #endregion
}
