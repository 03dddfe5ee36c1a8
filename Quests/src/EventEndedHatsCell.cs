/*
 * Shows a given sprite and, when revealed, fires the "Activate" trigger on the object's Animator
 * if it has one.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventEndedHatsCell : MonoBehaviour
{
	public void ConfigureCell( Sprite sprite )
	{
		item.sprite = sprite;        
	}

	public void RevealCell()
    {
		if( GetComponent<Animator>() != null )
			GetComponent<Animator>().SetTrigger( "Activate" );
	}

	#pragma warning disable 0649
	[SerializeField] Image			item;
	#pragma warning restore 0649
}
