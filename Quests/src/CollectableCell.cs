/*
 * Shows one keepsake slot. An unlocked collectable shows its thumbnail, while a locked or absent
 * one shows the found label instead. A tap passes the collectable, possibly null, to a callback
 * the caller supplied.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CollectableCell : MonoBehaviour
{
	[SerializeField] private Image collectableImage;
	[SerializeField] private TextMeshProUGUI found;
	[SerializeField] private TextMeshProUGUI newLabel;
	[SerializeField] private KittyButton button;
	
	private CollectableItem collectable;

	public delegate void SelectionDelegate(CollectableItem keepsake);
	public SelectionDelegate selectionDelegate;
	
	public void Configure(CollectableItem collectable, SelectionDelegate selectionDelegate = null)
	{
		this.collectable = collectable;
		this.selectionDelegate = selectionDelegate;

		collectableImage.preserveAspect = true;

		// A null collectable gets the same display as a locked one and returns early, leaving the
		// image's previous sprite assigned.
		if(collectable == null)
		{
			collectableImage.gameObject.SetActive(false);
			found.gameObject.SetActive(true);
			return;
		}
		
		if(collectable.Unlocked)
		{
			collectableImage.sprite = collectable.SpriteThumbnail;
			collectableImage.gameObject.SetActive(true);
			found.gameObject.SetActive(false);
		}
		else
		{
			collectableImage.gameObject.SetActive(false);
			found.gameObject.SetActive(true);
		}
	}
	
	public void OnSelection()
	{
		if(selectionDelegate != null)
		{
			selectionDelegate(collectable);
		}
	}

	public void PulseButton(bool pulse)
	{
		button.Pulsing = pulse;
	}

	private void OnDestroy()
	{
		// Whatever sprite the image still holds is released through SpriteLookup, including one
		// left from an earlier Configure.
		if(collectableImage.sprite != null)
		{
			SpriteLookup.ReleaseResourceSprite(collectableImage.sprite);
		}
		collectableImage.sprite = null;
	}
}
