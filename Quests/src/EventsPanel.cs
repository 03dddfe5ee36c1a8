using System.Collections.Generic;
using TorvaRa;
using TMPro;
using UnityEngine;

public class EventsPanel : MonoBehaviour
{
	public delegate void SelectionDelegate();

	[SerializeField]
	private TextMeshProUGUI eventTitle;

	[SerializeField]
	private TextMeshProUGUI eventTimeRemaining;

	[SerializeField]
	private UnityEngine.UI.Image panelBackground;

	[SerializeField] private List<ThemeUIGroup> themesUIGroups;

	private List<ThemeUIGroup> ThemesUIGroups => themesUIGroups ?? (themesUIGroups = new List<ThemeUIGroup>());

	private SpecialEvent specialEvent;

	private SelectionDelegate selectionDelegate;

	private KittyButton button;

	private KittyButton Button
	{
		get
		{
			if (button == null)
			{
				button = GetComponent<KittyButton>();
			}

			return button;
		}
	}

	public void ConfigureWithEvent(
		SpecialEvent specialEvent,
		SelectionDelegate selectionDelegate = null
	)
	{
		// Reads specialEvent.Title, so this method needs a non-null event.
		MKLog.Log("Configuring with event: " + specialEvent.Title, "green");

		this.specialEvent = specialEvent;
		this.selectionDelegate = selectionDelegate;

		// Configure Material for seasonal backgrounds
		SpecialEventTheme.SetImageMaterial(panelBackground, this.specialEvent);

		// Update Theme UI to Specific Event
		UpdateThemeUI(this.specialEvent);

		UpdateUI();
	}

	private void UpdateThemeUI(SpecialEvent specialEvent)
	{
		ThemeUIGroup.UpdateThemeUI(ThemesUIGroups, specialEvent);
	}

	public void ConfigureForMapPanel(
		SpecialEvent specialEvent,
		bool canShow = true
	)
	{
		if (specialEvent == null)
		{
			gameObject.SetActive(false);
			return;
		}

		// The panel can be shown yet still not be clickable; the visibility and the button state
		// are set on their own.
		gameObject.SetActive(canShow);
		// Button is interactable only when the event can be introduced and has started
		Button.Interactable = IsSpecialEventPanelInteractable(specialEvent);
	}

	private void UpdateUI()
	{
		if (specialEvent != null)
		{
			eventTitle.text = specialEvent.Title;

			// Get the remaining time of the event.
			eventTimeRemaining.text = Utils.Date.TimeFormat(specialEvent.TimeRemaining());
		}
	}

	public void OnSelect()
	{
		//move this if this component used elsewhere
		if (selectionDelegate != null)
		{
			// The delegate runs before the candy story moment is triggered.
			selectionDelegate();
		}

		StoryMomentManager.Instance.TriggerMomentOnAnytimeGroup(
			StoryMomentManager.AnytimeMomentTriggers.Candy
		);
	}

	private void OnDisable()
	{
	}

	// Check if the Special Event can show
	private bool IsSpecialEventPanelInteractable(SpecialEvent specialEventToCheck)
	{
		if (specialEventToCheck == null)
		{
			return false;
		}

		// The event can be chosen only when the event manager allows an introduction and this
		// event has started.
		if (!SpecialEventManager.Instance.CanIntroduceSpecialEvent())
		{
			return false;
		}

		// Has the special event started?
		if (!specialEventToCheck.IsStarted())
		{
			return false;
		}

		return true;
	}
}
