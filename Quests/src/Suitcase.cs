/*
 * Drives a tappable suitcase in a room. Every frame it turns its keepsake image toward the main
 * camera, and it starts shaking through its Animator once all tutorial groups are done. Configure
 * must set the owning room first, because taps are ignored unless that room is the house's current
 * room. Tapping a closed suitcase asks the room to add an open one. Tapping an open suitcase gives
 * its keepsake to the inventory, reports and plays it, shows the info panel and destroys the
 * suitcase, whose sprite is then released in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using TorvaRa;
using System.Collections.Generic;
using DG.Tweening;

public class Suitcase : MonoBehaviour {

	public delegate void CompletionDelegate();

	[SerializeField] private bool isOpen;
	[SerializeField] private Image keepsakeImage;
	[SerializeField] private Animator animator;
	[SerializeField] private BoxCollider furnitureBoxCollider;

	private RoomManager room;
	private bool shake;
	private KeepsakeItem keepsake;
	private bool isTransparent;
	private CompletionDelegate completionDelegate;

	public bool IsOpen { get { return this.isOpen; } }
	public BoxCollider FurnitureBoxCollider { get { return this.furnitureBoxCollider; } }
	/// <summary>
	/// Setting the property also pushes the value to the Animator's "Shake" bool, so the flag and
	/// the animation stay in step.
	/// </summary>
	public bool Shake {
		get { return this.shake; }
		set {
			this.shake = value;
			this.animator.SetBool("Shake", value);
		}
	}

	void Start() {
		LookAtCamera(Camera.main);

		// No shake in tutorial mode. The user might accidentally pick it up.
		if(StoryMomentManager.Instance.AllTutorialGroupsCompleted()) {
			this.Shake = true;
		}
	}
	void Update() {
		// Re-aimed every frame because the camera can move while the suitcase stays put.
		LookAtCamera(Camera.main);
	}

	public void Configure(RoomManager room, KeepsakeItem keepsake = null) {
		this.room = room;
		// A null keepsake leaves the image's existing sprite in place.
		this.keepsake = keepsake;

		if (keepsake != null && keepsakeImage != null) {
			keepsakeImage.sprite = keepsake.SpriteThumbnail;
			keepsakeImage.preserveAspect = true;
		}
	}

	public void SetCompletionDelegate(CompletionDelegate completionDelegate = null) {

		this.completionDelegate = completionDelegate;
	}

	public void SuitcaseTapped() {
		// A null stored room never matches, so taps do nothing until Configure has run with the
		// current room.
		if ( HouseController.Instance.CurrentRoom == null ||
			 HouseController.Instance.CurrentRoom != this.room ) {
			return;
		}
		if (!isOpen) {
			// A closed suitcase does not hand out its keepsake; it asks the current room to add an
			// open suitcase carrying the same keepsake.
			HouseController.Instance.CurrentRoom.AddKeepsakeSuitcase(true, keepsake);
		}
		else {
			// The open branch reads keepsake ID and name, so an open suitcase needs a non-null
			// keepsake.
			KeepsakeInventory.Instance.AddItem(this.keepsake.ID);
			PlayerInventory.Instance.UpdateItems();

			// Analytics
			Dictionary<string, object> args = new Dictionary<string, object>();
			args.Add("keepsake_name", this.keepsake.DisplayName);
			MKAnalytics.ReportKittyEvent("keepsake_open", args);

            MKAudioManager.Play("open keepsake", "Sounds");
			CollectableInfoPanel collectableInfoPanel = Singleton<PanelManager>.Instance.GetPanel<CollectableInfoPanel>();
			if (collectableInfoPanel != null) {
				collectableInfoPanel.Configure(this.keepsake);
			}

			// The suitcase is used up once its keepsake is collected; destroying it triggers
			// OnDestroy to release the sprite.
			Destroy(this.gameObject);
		}
	}

	private void LookAtCamera(Camera camera = null) {
		if (keepsakeImage == null) {
			return;
		}
		if (camera == null) {
			camera = Camera.main;
		}
		// Aims from the image toward the camera. The extra 180-degree yaw then turns the image's
		// front face to the viewer.
		var lookPos = camera.transform.position - keepsakeImage.transform.position;
		var rotation = Quaternion.LookRotation(lookPos);
		this.keepsakeImage.transform.rotation = rotation;
		this.keepsakeImage.transform.Rotate(0f, 180f, 0f);
	}

	public void SetTransparent(bool transparent) {
		// Returns early when the state is unchanged, so repeated calls do not restart the
		// per-material work.
		if (isTransparent == transparent) {
			return;
		}
		isTransparent = transparent;
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>()) {
			for (int i = 0; i < renderer.materials.Length; i++) {
				if (transparent) {
					TweenToTransparent(renderer, i);
				}
				else {
					TweenToOpaque(renderer, i);
				}
			}
		}
	}

	public void TweenToTransparent(Renderer renderer, int materialIndex) {
	}

	private void TweenToOpaque(Renderer renderer, int materialIndex) {
	}

	void OnDestroy() {
		if (keepsakeImage != null && this.keepsakeImage.sprite != null) {
			// Hands the sprite back to SpriteLookup and clears the reference, so the image does
			// not keep a released sprite.
			SpriteLookup.ReleaseResourceSprite( this.keepsakeImage.sprite );
			this.keepsakeImage.sprite = null;
		}
	}
}
