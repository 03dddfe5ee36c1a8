/*
 * Shows character dialogue one request at a time from a queue. ShowDialogue and
 * ShowDialogueWithCharacterQuest add entries and show the panel if it is hidden. OnShow takes the
 * first entry, and CloseDialogue steps through its pages, then runs its completion callback and
 * moves on to the next entry. When the next entry needs a different modal mode, the panel hides
 * and reopens from OnHide, so Show can apply the new mode. spriteLoadedFromResources decides how
 * the displayed sprite is freed: resource sprites are released, and other sprites have their
 * texture destroyed unless they are packed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaRa.Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialoguePanel : Panel
{
    /// <summary>
    /// Each member needs a matching CharacterManager entry, and its name forms part of the
    /// expression sprite paths.
    /// </summary>
    public enum DialogueCharacters
    {
        Jude,
        Custard,
        Boots,
        Taco,
        AbeeraAlKhalifa,
        BobbyBirman,
        CaptainJolley,
        CarlosCatfe,
        CocoCheruit,
        FiskLofoten,
        JuliePicquer,
        KaldiSufi,
        MayorStubbs,
        MegBrennan,
        MillicentMontgomery,
        NitamaIno,
        OctaviaRuskin,
        OllyOliver,
        RachelGoodall,
        RollyRagdoll,
        SusanneQuandt,
        TonariTakagi,
        YuvalCreme,
        Nosfurratu,
        SantaPaws,
        Snowy
    }

    /// <summary>
    /// Names form the last part of expression sprite paths. Neutral uses the base sprite, and
    /// Unknown uses a fixed sprite with an unknown-name label.
    /// </summary>
    public enum Expressions
    {
        Neutral,
        Happy,
        Cute,
        Excited,
        Curious,
        Christmas,
        Unknown
    };

    /// <summary>
    /// One queued request. characterSprite, when set, replaces the per-page image lookup;
    /// spriteLoadedFromResources tells SetCharacterSprite how to free that image later; modal picks
    /// the panel show type.
    /// </summary>
    private struct DialogueData
    {
        public DialogueComponent[] dialogue;
        public DialogueCompleteDelegate onComplete;
        public Sprite characterSprite;
        public bool spriteLoadedFromResources;
        public DialogueCharacters character;
        public Expressions expression;
        public bool showCharacter;
        public string characterText;
        public bool modal;
    }

    /// <summary>
    /// Pending requests, created on first use; the entry on screen has already been removed from
    /// it.
    /// </summary>
    private List<DialogueData> dialogueQueue;

    [SerializeField] private Image characterImage;
    [SerializeField] private Sprite transparentSprite;
    [SerializeField] private TextMeshProUGUI characterName;
    [SerializeField] private TextMeshProUGUI dialogueText;
    [SerializeField] private bool verbose;

    public delegate void DialogueCompleteDelegate();
    private DialogueCompleteDelegate dialogueComplete;

    /// <summary>
    /// True from OnShow until OnHide; ShowWithDataModeIfHidden calls Show only while this is false.
    /// </summary>
    private bool showing;
    /// <summary>
    /// Index of the page on screen within dialogueComponents.
    /// </summary>
    private int currentTextShown;
    private DialogueCharacters currentCharacter;
    /// <summary>
    /// Pages of the request on screen, null while hidden; also used to spot a repeat of the request
    /// on screen.
    /// </summary>
    private DialogueComponent[] dialogueComponents;

    /// <summary>
    /// Set when the next entry needs a different modal mode, so OnHide shows the panel again once
    /// it is down.
    /// </summary>
    private bool reshowOnHide;

    /// <summary>
    /// How to free the sprite now on characterImage, copied from the entry when it is shown.
    /// </summary>
    private bool spriteLoadedFromResources;

    /// <summary>
    /// This is leave in for the benefit of the tutorial; it needs specific characters in certain moments
    /// </summary>
    /// <param name="character"></param>
    /// <param name="dialogue"></param>
    /// <param name="dialogueComplete"></param>
    public void ShowDialogue(DialogueCharacters character, DialogueComponent dialogue, DialogueCompleteDelegate dialogueComplete = null, bool overrideModal = false)
    {
        // Wraps the single page in an array, so queueing and duplicate checks go through the array
        // overload.
        ShowDialogue(character, new[] { dialogue }, dialogueComplete, overrideModal);
    }

    /// <summary>
    /// Queues dialogue for the given character, shown with that character's image
    /// </summary>
    /// <param name="character"></param>
    /// <param name="dialogue"></param>
    /// <param name="dialogueComplete"></param>
    /// <param name="overrideToModal"></param>
    public void ShowDialogue(DialogueCharacters character, DialogueComponent[] dialogue, DialogueCompleteDelegate dialogueComplete = null, bool overrideToModal = false)
    {
        // With no pages there is nothing to show, so the callback runs at once and the panel is
        // left as it is.
        if ((dialogue == null) || (dialogue.Length == 0))
        {
            if (verbose)
            {
                TorvaRa.MKLog.Log("null or empty dialogue, callign complete now", "green");
            }
            dialogueComplete?.Invoke();
            dialogueComplete = null;
            return;
        }

        // don't add duplicates to the queue
        if (DialogueAlreadyLoaded(dialogue) || DialogueAlreadyQueued(dialogue))
        {
            if (verbose)
            {
                TorvaRa.MKLog.Log("Same as existing or queued, ignoring duplicate request:", "green");
            }
            // The callback of a dropped duplicate is never invoked.
            return;
        }

        if (dialogueQueue == null)
        {
            dialogueQueue = new List<DialogueData>();
        }

        // The name is cut to its first word unless it starts with "Mayor"; for example "First
        // Last" shows as "First".
        string characterName = CharacterManager.Instance.GetCharacterItemForDialogueCharacter(character).Name;

        // ugly hack because we need our Mayor referenced as Mayor Stubbs
        if (!characterName.StartsWith("Mayor"))
        {
            characterName = characterName.Split(' ')[0];
        }
        // No characterSprite is set, so the image is loaded from the character and each page's
        // expression when that page is shown.
        dialogueQueue.Add(new DialogueData
        {
            dialogue = dialogue,
            onComplete = dialogueComplete,
            character = character,
            characterText = characterName,
            expression = Expressions.Neutral,
            showCharacter = true,
            modal = overrideToModal,
            spriteLoadedFromResources = true
        });

        if (verbose)
        {
            TorvaRa.MKLog.Log("Added request to queue: " + dialogue[0].Text(), "green");
        }

		// If the panel is already showing, the entry waits until CloseDialogue reaches it.
		ShowWithDataModeIfHidden();
	}

    private bool DialogueAlreadyQueued(DialogueComponent[] dialogue)
    {
        if ((dialogueQueue == null) || (dialogueQueue.Count < 1))
        {
            return false;
        }

        foreach(DialogueData data in dialogueQueue)
        {
            if (CompareDialogueArrays(data.dialogue, dialogue))
            {
                return true;
            }
        }

        return false;
    }

    private bool DialogueAlreadyLoaded(DialogueComponent[] dialogue)
    {
        return CompareDialogueArrays(dialogueComponents, dialogue);
    }

    /// <summary>
    /// Arrays match when they have the same length and the same term at every index; the text is
    /// not compared. A null or empty first array never matches, so nothing counts as loaded while
    /// the panel is hidden. Example: two one-page arrays with the same term match even if their
    /// text differs.
    /// </summary>
    private bool CompareDialogueArrays(DialogueComponent[] dialogueA, DialogueComponent[] dialogueB)
    {
        if (dialogueA == null || dialogueA.Length < 1)
        {
            return false;
        }

        if (dialogueA.Length != dialogueB.Length)
        {
            return false;
        }

        for (int i = 0; i < dialogueA.Length; ++i)
        {
            if (dialogueA[i].term != dialogueB[i].term)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Retrieves the note text from the adoption quest and shows it with the quest giver (character or cat)
    /// </summary>
    /// <param name="dialogueComplete"></param>
	public void ShowDialogueWithCharacterQuest(DialogueCompleteDelegate dialogueComplete = null)
    {
        // Builds a one-page entry from the quest's requirement dialogue, with the quest giver's
        // name and sprite; nothing is queued if the quest is missing. Unlike ShowDialogue, this
        // path makes no duplicate check.
        IQuest quest = KittyQuestManager.Instance.Quests.GetQuest(1L);

        if (quest != null)
        {
            KittyQuest catQuest = quest as KittyQuest;

            string characterName = catQuest.QuestGiver.identifier;
            Sprite characterSprite = null;
            bool spriteLoadedFromResources = true;

			// A character giver takes the sprite from CharacterManager and the shortened name; a
			// cat giver takes a sprite and its own name.
			switch (catQuest.QuestGiver.type)
			{
				case KittyQuest.QuestGiverItem.QuestGiverType.Character:
                    CharacterItem character = CharacterManager.GetCharacter(characterName);
                    if (character != null)
                    {
                        characterName = character.Name;
                        characterSprite = character.Sprite;

                        // ugly hack because Mayor is identified as Mayor Stubbs, everyone else in the game
                        // is called by their first name
                        if (!characterName.StartsWith("Mayor"))
                        {
                            characterName = characterName.Split(' ')[0]; 
                        }
                    }
                    else
                    {
                        Debug.LogError($"Unable to locate character: {characterName}");
                    }
					break;

				case KittyQuest.QuestGiverItem.QuestGiverType.Cat:
                    CustomKittyAttributes cat = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == characterName);

                    // Non-common cats use a sprite from resources, which is released later; common
                    // cats use a generated sprite whose texture is destroyed when it is freed.
                    if (cat != null && cat.rarity != KittyController.Rarity.Common)
                    {
                        characterSprite = SpriteLookup.GetResourceSprite($"Kitties/{cat.catId}");
                        spriteLoadedFromResources = true;
                    }
                    else if (cat != null)
                    {
                        characterSprite = cat.GetCatSprite();
                        spriteLoadedFromResources = false;
                    }

                    CustomKittyAttributes kitty = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == characterName);
                    if (kitty != null)
                    {
                        characterName = kitty.Name == null ? string.Empty : kitty.Name;
                    }

					break;
			}

            if (dialogueQueue == null)
            {
                dialogueQueue = new List<DialogueData>();
            }

            // modal is false, so this entry shows with the default show type.
            dialogueQueue.Add(new DialogueData
            {
                dialogue = new[] { catQuest.GetDialogueFromRequirementString },
                onComplete = dialogueComplete,
                characterSprite = characterSprite,
                characterText = characterName,
                showCharacter = true,
                modal = false,
                spriteLoadedFromResources = spriteLoadedFromResources,
            });
            ShowWithDataModeIfHidden();
        }
    }
	
	/// <summary>
	/// The show type comes from the first queued entry before Show, because OnShow displays that
	/// entry.
	/// </summary>
	private void ShowWithDataModeIfHidden()
    {
        if (!showing && dialogueQueue != null && dialogueQueue.Count > 0)
        {
            panelShowType = dialogueQueue[0].modal ? PanelShowType.Modal : PanelShowType.Default;
            Show();
        }
        else if (verbose)
        {
            TorvaRa.MKLog.Log($"ShowWithDataModeIfHidden not showing! is already showing? {showing}, has queued items? {(dialogueQueue != null && dialogueQueue.Count > 0)}", "green");
        }
    }


    /// <summary>
    /// The old sprite is cleared before the new entry's flag is copied, so it is freed according to
    /// the flag of the entry that loaded it.
    /// </summary>
    private void ShowDialogueInternal(DialogueData data)
    {
        currentTextShown = 0;
        dialogueComponents = data.dialogue;
        dialogueComplete = data.onComplete;
        currentCharacter = data.character;
        characterName.text = data.characterText;
        dialogueText.text = data.dialogue[currentTextShown].Text();
        SetCharacterSprite(null);
        spriteLoadedFromResources = data.spriteLoadedFromResources;

        if (verbose)
        {
            TorvaRa.MKLog.Log("Showing dialogue: " + dialogueText.text, "green");
        }

        // Without a preset sprite, the image comes from the character and the first page's
        // expression. A hidden character gets the transparent sprite, which is never freed.
        if (data.showCharacter)
        {
            if (data.characterSprite == null)
            {
                LoadCharacterImage(currentCharacter, dialogueComponents[currentTextShown].expression);
            }
            else
            {
                SetCharacterSprite(data.characterSprite);
            }
        }
        else
        {
            SetCharacterSprite(transparentSprite);
        }
    }

    /// <summary>
    /// Also rewrites the name label, so each page can change it. Unknown shows a fixed sprite and
    /// the translated unknown name. Other expressions try the expression sprite and fall back to
    /// the character's base sprite when the expression is Neutral or its sprite is missing.
    /// </summary>
    private void LoadCharacterImage(DialogueCharacters character, Expressions expression = Expressions.Neutral)
    {
        SetCharacterSprite(null);

        CharacterItem item = CharacterManager.Instance.GetCharacterItemForDialogueCharacter(character);
        Sprite sprite = null;

        if (expression == Expressions.Unknown)
        {
            sprite = SpriteLookup.GetResourceSprite("DialogueCharacters/SantaPaws");

            SetCharacterSprite(sprite);;
            this.characterName.text = Translation.Get("Cats/UnknownName");

            return;
        }

		string characterName = CharacterManager.Instance.GetCharacterItemForDialogueCharacter(character).Name;

		// ugly hack because we need our Mayor referenced as Mayor Stubbs
		if (!characterName.StartsWith("Mayor"))
		{
			characterName = characterName.Split(' ')[0];
		}
		this.characterName.text = characterName;

        if (expression != Expressions.Neutral)
        {
            sprite = SpriteLookup.GetResourceSprite(GetCharacterExpressionPath(character, expression));
        }

        if (sprite == null)
        {
            sprite = SpriteLookup.GetResourceSprite("DialogueCharacters/" + item.name);    
        }

        SetCharacterSprite(sprite);
    }

    /// <summary>
    /// Example: a member X with Happy gives DialogueCharacters/Expressions/X_Happy, so renaming an
    /// enum member changes the resource path.
    /// </summary>
    private string GetCharacterExpressionPath(DialogueCharacters character, Expressions expression)
    {
        return $"DialogueCharacters/Expressions/{character}_{expression.ToString()}";
    }


    /// <summary>
    /// An empty queue hides the panel at once. Otherwise the first entry is shown and removed, and
    /// showing is set so further requests wait in the queue.
    /// </summary>
    protected override void OnShow()
    {
        base.OnShow();

        if (dialogueQueue == null || dialogueQueue.Count == 0)
        {
            Hide();
            return;
        }

        showing = true;
        TorvaRa.MKAudioManager.Play("Conversation pop up", "Sounds");

        if (dialogueQueue.Count > 0)
        {
            DialogueData data = dialogueQueue[0];
            ShowDialogueInternal(data);

            dialogueQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// Reshowing here, after showing is false, lets ShowWithDataModeIfHidden pick the next entry's
    /// show type.
    /// </summary>
    protected override void OnHide()
    {
        base.OnHide();

        showing = false;
        dialogueComponents = null;

        SetCharacterSprite(null);

        if (reshowOnHide)
        {
            reshowOnHide = false;
            ShowWithDataModeIfHidden();
        }
    }

    /// <summary>
    /// Moves to the next page and reloads the image for that page's expression. After the last
    /// page, the callback runs and the next queued entry is shown, or the panel hides.
    /// </summary>
    public void CloseDialogue()
    {
        if (dialogueComponents != null && currentTextShown < dialogueComponents.Length - 1)
        {
            currentTextShown++;
            dialogueText.text = dialogueComponents[currentTextShown].Text();
            LoadCharacterImage(currentCharacter, dialogueComponents[currentTextShown].expression);
        }
        else
        {
            if (verbose)
            {
                TorvaRa.MKLog.Log("Completing dialogue: " + dialogueComponents[0].Text(), "green");
            }

            // The callback is cleared before it runs, so a callback that queues or closes dialogue
            // cannot invoke it a second time.
            DialogueCompleteDelegate d = dialogueComplete;
            dialogueComplete = null;
            d?.Invoke();

            // are there more in the queue?
            if (dialogueQueue.Count > 0)
            {
                DialogueData data = dialogueQueue[0];

                // is the next dialogue one we have to worry about conflicting modality with our current? if so defer the show until hide
                if ((data.modal && panelShowType != PanelShowType.Modal) || (!data.modal && panelShowType != PanelShowType.Default))
                {
                    // Example: a panel shown as Default with a modal entry next hides now and
                    // reopens as Modal from OnHide.
                    reshowOnHide = true;
                    Hide();
                }
                else
                {
                    data = dialogueQueue[0];
                    ShowDialogueInternal(data);
                    dialogueQueue.RemoveAt(0);
                }
            }
            else
            {
                reshowOnHide = false;
                Hide();
            }
        }
    }

    /// <summary>
    /// Frees the previous sprite under the current flag: resource sprites go back to SpriteLookup,
    /// and other sprites have their texture destroyed unless packed. The transparent sprite is
    /// never freed.
    /// </summary>
    private void SetCharacterSprite(Sprite sprite)
    {
        if (characterImage.sprite != null
            && characterImage.sprite != transparentSprite)
        {
            if (spriteLoadedFromResources)
            {
                SpriteLookup.ReleaseResourceSprite(characterImage.sprite);
            } else {
                if (!characterImage.sprite.packed)
                {
                    Destroy(characterImage.sprite.texture);
                }
            }
        }
        characterImage.preserveAspect = true;
        characterImage.sprite = sprite;
    }

    /// <summary>
    /// Editor context-menu test that queues four requests, one of them modal, to exercise the queue
    /// and the modal handoff.
    /// </summary>
    [ContextMenu("Multi-Test")]
    private void TestMulti()
    {
        int character = (int)DialogueCharacters.Jude;
        DialogueComponent singleDialogue = new DialogueComponent { text = "Single Message Test",term="Single Message Test"};
        ShowDialogue((DialogueCharacters)character, singleDialogue, () => {
            TorvaRa.MKLog.Log("SingleTest complete");
        });

        DialogueComponent[] multiDialogue = new[]
        {new DialogueComponent
            {text = "Multi Message Test 1", term = "Multi Message Test 1"},
            new DialogueComponent
            {text = "Multi Message Test 2", term = "Multi Message Test 2"},
            new DialogueComponent
            {text = "Multi Message Test 3", term = "Multi Message Test 2"}};

        ShowDialogue(DialogueCharacters.CocoCheruit, multiDialogue, () =>
        {
            TorvaRa.MKLog.Log("Multi message complete");
        },true);

        ShowDialogueWithCharacterQuest(() =>
        {
            TorvaRa.MKLog.Log("Char Quest test complete.");
        });

        character = (int)DialogueCharacters.Jude;
        singleDialogue = new DialogueComponent { text = "Final Message Test",term="Final Message Test" };
        ShowDialogue((DialogueCharacters)character, singleDialogue, () => {
            TorvaRa.MKLog.Log("final test complete");
        });
    }

	/// <summary>
	/// Back advances the dialogue the same as a tap, so no page is skipped.
	/// </summary>
	public override void OnBackPressed()
	{
		CloseDialogue();
	}
}
