/*
 * Runs a world-space menu that floats over a cat in the house and turns each frame to face the
 * main camera. It offers info, clothes, map, swap and toy actions for the cat found through the
 * parent KittyController. Which buttons are visible depends on the cat's rarity. Whether they can
 * be pressed depends on tutorial progress, the master bedroom renovation and the static
 * exploreEnabled flag. The info, clothes and map actions and a realtime timer end by destroying
 * the menu at the end of the frame, and the timer path also calls an optional hide callback once.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CatMenu : MonoBehaviour
{
	[SerializeField] private KittyButton infoButton;
	[SerializeField] private KittyButton clothesButton;
	[SerializeField] private KittyButton mapButton;
	[SerializeField] private KittyButton swapButton;
	[SerializeField] private LocationItem location;
	
	[SerializeField] private TextMeshProUGUI catNameBack;
	[SerializeField] private TextMeshProUGUI catName;

	[SerializeField] private Image comingSoonImage;
	[SerializeField] private float secondsTillHide = 5.0f;

	public delegate void OnHideDelegate();
	private OnHideDelegate hideDelegate = null;

	private TutorialHand tutorialHand;
	
	/// <summary>
	/// Shared by every menu instance and only read when buttons are set, so a change reaches a menu
	/// at its next UpdateButtons, ForceExploration or ReturnToNormal call.
	/// </summary>
	public static bool exploreEnabled = true;

	private Animator animator;

    private void Awake()
    {
		animator = GetComponent<Animator>();
    }

    private void Start()
	{
		GetComponentInChildren<Canvas>().worldCamera = MasterCamera.Instance.WorldSpaceUICam;
		LookAtCamera(Camera.main);
		UpdateButtons();
		catNameBack.text = catName.text = GetKittyAttributes().Name;
		// These lines override what UpdateButtons just set: clothes is disabled, and the map
		// button additionally requires the master bedroom to be in the renovated rooms.
		clothesButton.Interactable = false;
		swapButton.Interactable = StoryMomentManager.Instance.AllTutorialGroupsCompleted();
		mapButton.Interactable = exploreEnabled && HouseController.Instance.RoomsRenovated.Contains (HouseController.Instance.GetRoom (HouseController.Instance.MasterBedroomR02Identifier));
		StartCoroutine (HideMenuAfterXSeconds ());
	}

	private IEnumerator HideMenuAfterXSeconds()
	{
		// Realtime waits keep the countdown running even while Time.timeScale is zero. The extra
		// 0.25 seconds gives the Close trigger time to play before the callback and destruction.
		yield return new WaitForSecondsRealtime (secondsTillHide);
		animator.SetTrigger ("Close");
		yield return new WaitForSecondsRealtime (0.25f);

		if (hideDelegate != null) {
			hideDelegate();
		}
		//Prevent invoking twice.
		hideDelegate = null;
		StartCoroutine (DestroyIE ());
	}

	public void SetHideDelegate(OnHideDelegate hideDelegate = null)
	{
		this.hideDelegate = hideDelegate;
	}

    private void OnDisable()
    {
		KillHand ();
    }

    public void UpdateCatMenuName(CustomKittyAttributes attributes)
	{
		catNameBack.text = catName.text = attributes.Name;
	}

	private void Update()
	{
		LookAtCamera(Camera.main);
	}

	private void LookAtCamera(Camera camera = null)
	{
		if(camera == null)
		{
			camera = Camera.main;
		}
		
		// The rotation first aims the forward axis at the camera, then turns 180 degrees about Y,
		// so the menu ends with its forward axis pointing away from the camera.
		Vector3 dirToCam = camera.transform.position - transform.position;
		
		
		Quaternion rotation = Quaternion.LookRotation(dirToCam);
		

		transform.rotation = rotation;
		
		
		transform.Rotate(0f, 180, 0);
	}
	
	public void UpdateButtons()
	{
		// When no cat is found, both flags are false, so clothes, coming-soon, map and swap are
		// all hidden.
		bool common = GetKittyAttributes() != null && GetKittyAttributes().rarity == KittyController.Rarity.Common;
		clothesButton.gameObject.SetActive(common);
		comingSoonImage.gameObject.SetActive (common);
		
		bool noHero = GetKittyAttributes() != null && GetKittyAttributes().rarity != KittyController.Rarity.Hero;
		mapButton.gameObject.SetActive(noHero);
		swapButton.gameObject.SetActive(noHero);
		
		mapButton.Interactable = exploreEnabled;
	}
	
	private CustomKittyAttributes GetKittyAttributes()
	{
		KittyController controller = transform.GetComponentInParent<KittyController>();
		if(controller == null)
		{
			return null;
		}
		// The result is the player's collection entry with the controller's catId, or null when
		// none matches.
		return PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId == controller.Attributes.catId);
	}
	
	private bool IsHeroKitty(KittyController kittyController)
	{
		if(kittyController == null)
		{
			return false;
		}
		else
		{
			return kittyController.IsHeroCat;
		}
	}
	
	public void OnInfoSelected()
	{
		KittyController catController = transform.GetComponentInParent<KittyController>();
		if(catController == null)
		{
			StartCoroutine(DestroyIE());
			return;
		}
		
		ProfilePanel panel = PanelManager.Instance.GetPanel<ProfilePanel>();
		
		if(panel != null)
		{
			// Hero cats and non-common cats use the controller's own attributes. Common cats use
			// the collection entry with the same catId, and the panel is left unconfigured if
			// there is none.
			if(catController.IsHeroCat || (catController.Attributes.rarity != KittyController.Rarity.Common))
			{
				panel.ConfigureKitty(catController.Attributes);
			}
			else
			{
				var attrs = PlayerKitties.Instance.CatCollection.FirstOrDefault(x => x.catId.Equals(catController.Attributes.catId));
				if(attrs != null)
				{
					panel.ConfigureKitty(attrs);
				}
			}
		}
		
		StartCoroutine(DestroyIE());
	}
	
	public void OnClothesSelected()
	{
		StartCoroutine(DestroyIE());
	}
	
	public void OnMapSelected()
	{
		// The cat is stored on MapManager before the map panel is shown. The value is null when
		// the menu has no matching cat.
		MapManager.Instance.CurrentExplorerKitty = GetKittyAttributes();
		MapPanel mapPanel = PanelManager.Instance.GetPanel<MapPanel>();
		
		if(mapPanel != null)
		{
			mapPanel.Show();
		}
		
		StartCoroutine(DestroyIE());
	}
	
	public void OnSwapSelected()
	{
		CustomKittyAttributes kitty = GetKittyAttributes();
		if(kitty == null)
		{
			return;
		}

		// The menu is not destroyed here. Confirming the message starts room selection for this
		// cat.
		CharacterMessagePanel panel = CharacterMessagePanel.ShowMoveMessage(kitty.GetCatSprite(), string.Format(Translation.Get("Panels/CatMenu/MovePrompt"), kitty.Name), null, 0, true);
		panel.ShowButtonIcons (true);
		panel.SetMessageDelegate (
			delegate() {
				HouseController.Instance.RoomSelection(kitty);
			}
			, null);
	}
	
	public void OnToySelected()
	{
		CustomKittyAttributes kitty = GetKittyAttributes();
		if(kitty != null)
		{
			ToyInteractionLauncher.Instance.PrepareToyInteraction(ToyInteractionManager.ToyInteractionTypes.LaserPointer, kitty.roomNumber, kitty);
		}
	}
	
	private IEnumerator DestroyIE()
	{
		// Waiting for the end of the frame keeps the object alive for the rest of the current
		// frame before it is destroyed.
		yield return new WaitForEndOfFrame();
		Destroy(gameObject);
	}

	/// <summary>
	/// Tutorial mode disables every button except map and makes the map button pulse.
	/// ReturnToNormal turns all buttons back on and stops the pulse.
	/// </summary>
	public void ForceExploration(bool showFTUHand = false)
	{
		infoButton.Interactable = false;
		mapButton.Interactable = exploreEnabled;
		mapButton.Pulsing = true;
		clothesButton.Interactable = false;
		swapButton.Interactable = false;

		if (showFTUHand) {
			StartCoroutine (ShowHandIE ());
		}
	}

	private IEnumerator ShowHandIE()
	{
		//have to wait since when we resize the height of the menu, the button is infact moved after the frame
		yield return new WaitForEndOfFrame();
		// Any existing hand is removed first, so repeated calls leave at most one.
		KillHand ();
		tutorialHand = PawManager.Instance.PlayTapHandOnUI(mapButton.transform as RectTransform, 0.3f, 1);
	}

	public void ReturnToNormal()
	{
		infoButton.Interactable = true;
		mapButton.Interactable = exploreEnabled;
		mapButton.Pulsing = false;
		clothesButton.Interactable = true;
		swapButton.Interactable = true;

		KillHand ();
	}

	private void KillHand()
	{
		if (tutorialHand != null) {
			PawManager.Instance.CleanupHand (tutorialHand, true);
			tutorialHand = null;
		}
	}
}
