/*
 * Shows one collectable's image, title and paged description text, with the portrait and name of
 * its character. Configure fills the fields, resets to the first page and shows the panel; OnNext
 * and OnPrevious move through the Text array within its bounds. On hide it releases the portrait,
 * fires a ViewKeepsake story trigger and calls the completion delegate once. HighlightClose pulses
 * the close button and adds a tap hand, which is removed again on Hide.
 */
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CollectableInfoPanel : Panel
{
	public delegate void CompletionDelegate();


	[SerializeField] private Image collectableImage;
	[SerializeField] private TextMeshProUGUI titleBack;
	[SerializeField] private TextMeshProUGUI title;
	[SerializeField] private TextMeshProUGUI info;
	[SerializeField] private TextMeshProUGUI description;
	[SerializeField] private Image characterImage;
	[SerializeField] private TextMeshProUGUI characterName;
	[SerializeField] private KittyButton previousButton;
	[SerializeField] private KittyButton nextButton;
	[SerializeField] private KittyButton closeButton;

	private CollectableItem collectable;
	private int index = 0;

	/// <summary>
	/// Set by HighlightClose and cleared once the hand is shown, so the hand can be requested
	/// before the panel is active and appear on the next show.
	/// </summary>
	private bool showHand = false;
	TutorialHand tutorialHand;

	CompletionDelegate completionDelegate;

	protected override void OnShow()
	{
		base.OnShow();
		TryShowingHand();
	}

	protected override void OnHide()
	{
		base.OnHide();

		if (characterImage.sprite != null)
			SpriteLookup.ReleaseResourceSprite(characterImage.sprite);

		// Each hide sends the ViewKeepsake trigger to the current story group.
		StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.ViewKeepsake, false);

		if (completionDelegate != null)
			completionDelegate(); //Tell whoever closed the panel that we're closing

		completionDelegate = null;
	}

	public void SetCompletionDelegate(CompletionDelegate completionDelegate = null)
	{
		this.completionDelegate = completionDelegate;
	}

	public void Configure(CollectableItem collectable)
	{
		this.collectable = collectable;
		index = 0;
		if (collectable != null)
		{
			collectableImage.sprite = collectable.Sprite;
			collectableImage.preserveAspect = true;
			string portraitName;
			string charName;

			// A collectable with no character falls back to a fixed portrait and name.
			if (collectable.Character == null)
			{
				portraitName = DialoguePanel.DialogueCharacters.RachelGoodall.ToString();
				charName = "Rachel Goodall";
			}
			else
			{
				portraitName = collectable.Character.DialogueCharacter.ToString();
				charName = collectable.Character.Name;
			}

			characterImage.sprite = SpriteLookup.GetResourceSprite("DialogueCharacters/" + portraitName);
			characterName.text = charName;
			titleBack.text = title.text = collectable.DisplayName;
			info.text = string.Empty;
			UpdateUI();
		}

		Show();
	}

	private void UpdateUI()
	{
		description.text = collectable.Text[index];
		// Both arrows are hidden for single-page text; with pages, each is disabled at its end,
		// for example Next at index 2 of 3.
		nextButton.gameObject.SetActive(collectable.Text.Length > 1);
		nextButton.Interactable = index < collectable.Text.Length - 1;
		previousButton.gameObject.SetActive(collectable.Text.Length > 1);
		previousButton.Interactable = index > 0;
	}

	public void OnNext()
	{
		index++;
		// Clamps to the last page: with 3 pages, index 2 goes to 3 and back to 2.
		if (index == collectable.Text.Length)
		{
			index = collectable.Text.Length - 1;
		}

		UpdateUI();
	}

	public void OnPrevious()
	{
		index--;
		if (index < 0)
		{
			index = 0;
		}

		UpdateUI();
	}

	public override void Hide()
	{
		base.Hide();

		closeButton.Pulsing = false;

		if (tutorialHand != null)
		{
			PawManager.Instance.CleanupHand(tutorialHand);
			tutorialHand = null;
		}
	}

	public override void HideComplete()
	{
		base.HideComplete();

		if (collectableImage.sprite != null)
		{
			SpriteLookup.ReleaseResourceSprite(collectableImage.sprite);
		}

		// The image sprite is released only after the hide completes, so it stays visible while
		// the panel hides.
		collectableImage.sprite = null;
	}

	public void HighlightClose()
	{
		showHand = true;
		closeButton.Pulsing = true;

		TryShowingHand();
	}

	private void TryShowingHand()
	{
		//ONly show hand if panel is active
		if (showHand && gameObject.activeInHierarchy)
		{
			showHand = false;
			tutorialHand = PawManager.Instance.PlayTapHandOnUI(closeButton.transform as RectTransform, 0.3f, 1);
			tutorialHand.LoopDelay = 1.5f;
		}
	}
}
