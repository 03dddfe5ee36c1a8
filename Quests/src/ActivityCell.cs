/*
 * Fills one activity row with a cat thumbnail, a text line and a timestamp. When the row is
 * tapped, it passes the stored cat to a callback the caller supplied.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ActivityCell : MonoBehaviour
{
	[SerializeField] private Image catImage;
	[SerializeField] private TextMeshProUGUI description;
	[SerializeField] private TextMeshProUGUI date;
	
	private CustomKittyAttributes kitty;
	
	public delegate void SelectionDelegate(CustomKittyAttributes kitty);
	public SelectionDelegate selectionDelegate;
	
	public void Configure(CustomKittyAttributes kitty, string info, System.DateTime time, SelectionDelegate selectionDelegate = null)
	{
		this.kitty = kitty;
		this.selectionDelegate = selectionDelegate;
		
		if(kitty != null)
		{
			catImage.sprite = kitty.GetCatThumbSprite();
		}
		
		description.text = info;
		date.text = time.ToString();
	}
	
	public void OnCatSelect()
	{
		if(selectionDelegate != null)
		{
			selectionDelegate(kitty);
		}
		// Clearing the callback after the first call means later taps do nothing until Configure
		// supplies a new one.
		selectionDelegate = null;
	}
}
