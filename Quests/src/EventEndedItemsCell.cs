/*
 * Shows a special-event reward's sprite and reveals the cell through the "Activate" animator
 * trigger. ConfigureCell returns false and changes nothing when the reward is null or has no
 * sprite. RevealIfCollected checks the stored reward, so it depends on a successful ConfigureCell.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EventEndedItemsCell : MonoBehaviour
{
	public bool ConfigureCell( SpecialEventReward reward )
	{
		if( reward == null )
			return false;

		// grab sprite
		Sprite sprite = SpecialEventManager.GetSpecialEventRewardSprite( reward );

		if( sprite == null )
			return false;

		this.reward = reward;
		item.sprite = sprite;

		return true;
	}

	public bool RevealIfCollected()
	{
		if( SpecialEventManager.SpecialEventRewardWasCollected(reward) )
		{
			RevealCell();
			return true;
		}
		return false;
    }

	public void RevealCell()
    {
		if( GetComponent<Animator>() != null )
			GetComponent<Animator>().SetTrigger( "Activate" );
	}

	#pragma warning disable 0649
	[SerializeField] Image			item;
	#pragma warning restore 0649

	SpecialEventReward reward;
}
