/*
 * Shows a findable item's sprite on the map, blacked out until it is found, and passes clicks to
 * an optional parameterless delegate. OnDestroy releases the Image's sprite and clears the
 * delegate.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TorvaRa;

public class MapFindableCell : MonoBehaviour
{
	public delegate void SelectionDelegate();

	#pragma warning disable 0649
	[SerializeField] Image					foundBadge;
	#pragma warning restore 0649

	SelectionDelegate selectionDelegate;

	public void Configure( Sprite sprite, bool found = false )
	{
		// A null sprite leaves the cell untouched.
		if( sprite == null )
			return;

		Image image = GetComponent<Image>();

		if( image != null )
		{
			image.sprite = sprite;
			image.preserveAspect = true;
		}

		// The found badge is hidden in both cases, and an unfound item is drawn black as a
		// silhouette.
		foundBadge.gameObject.SetActive( false );

		if( !found )
			image.color = Color.black;
	}

	public void SetSelectionDelegate( SelectionDelegate selectionDelegate = null )
	{
		this.selectionDelegate = selectionDelegate;
	}

	void OnDestroy()
	{
		Image image = GetComponent<Image>();
		if( image.sprite != null )
		{
			SpriteLookup.ReleaseResourceSprite(image.sprite);
			image.sprite = null;
		}

		selectionDelegate = null;
	}

	public void OnSelect()
	{
		if( selectionDelegate != null )
			selectionDelegate();
	}
}
