/*
 * Shows one exploration reward as a sprite chosen by reward type plus an amount label. Configure
 * keeps the reward wrapper because GetSpriteForType casts it to the concrete reward classes to
 * reach their furniture, hardware, hat or chest sprites. Coins, gems, XP and ribbons use named
 * lookup sprites, and cats show a generic unknown silhouette. The candy sprite depends on the
 * category of the special event that is currently running. Any type without a matching sprite
 * yields null.
 */
using System.Linq.Expressions;
using System.Security.Cryptography;
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ExplorationCell : MonoBehaviour
{
	public void Configure( IReward<PlayerReward> playerReward )
	{
        this.playerReward = playerReward;

        PlayerReward reward = playerReward.GetReward();

        itemImage.sprite = GetSpriteForType( reward.type );
		itemImage.preserveAspect = true;
		int playerAmount = reward.amount;
		amount.text = string.Format( "{0}", playerAmount );
		// A zero or negative amount hides the label. Single cats, furniture and hats also hide it,
		// so one hat shows no number while three hats show "3".
		amount.gameObject.SetActive( playerAmount > 0 );
		if( IsObjectReward( reward.type ) && playerAmount == 1 )
            amount.gameObject.SetActive( false );
    }

    private bool IsObjectReward(PlayerReward.Reward type)
    {
        return type == PlayerReward.Reward.Cat || type == PlayerReward.Reward.Furniture || type == PlayerReward.Reward.Hat;
    }

    Sprite GetSpriteForType( PlayerReward.Reward type )
	{
        switch( type )
        {
			case PlayerReward.Reward.Coins:
				return Singleton<SpriteLookup>.Instance.GetSprite("MainCoin");
            case PlayerReward.Reward.Gems:
				return Singleton<SpriteLookup>.Instance.GetSprite("MainGem");
			case PlayerReward.Reward.Cat:
				return SpriteLookup.GetResourceSprite("UnfoundCats/Silhouette Unknown");
			case PlayerReward.Reward.Furniture:
				// The as cast gives null when the wrapper is not a FurnitureReward, and the break
				// then falls through to return null.
				FurnitureReward furnitureReward = playerReward as FurnitureReward;
				if( furnitureReward != null && furnitureReward.ShopItem != null )
					return furnitureReward.ShopItem.Sprite;
				break;
			case PlayerReward.Reward.Hardware:
				return ( playerReward as HardwareReward ).Hardware.Sprite;
			case PlayerReward.Reward.XP:
				return Singleton<SpriteLookup>.Instance.GetSprite( "Star" );
			case PlayerReward.Reward.Hat:
				HatReward hatReward = playerReward as HatReward;
				if( hatReward != null && hatReward.HatItem != null )
					return hatReward.HatItem.Sprite;
				break;
			case PlayerReward.Reward.Chest:
				ChestReward chestReward = playerReward as ChestReward;
				// The chest sprite is resolved by chest type, with a resource path prefix handed
				// to the chests manager.
				return Singleton<KittyChestsManager>.Instance.GetSpriteForChestType( chestReward.ChestType, "KittyChests/Chest_" );
			case PlayerReward.Reward.Candy:
				// Candy looks different per event: a candy cane for Christmas and a candy sprite
				// for Halloween. With no current event or any other category, it falls through to
				// null.
				SpecialEvent currentEvent = SpecialEventManager.Instance.GetCurrentEvent();

				if( currentEvent != null )
				{
					switch( currentEvent.EventCategory )
					{
						case SpecialEventManager.EventCategory.Christmas:
							return Singleton<SpriteLookup>.Instance.GetSprite( "CandyCane" );
						case SpecialEventManager.EventCategory.Halloween:
							return Singleton<SpriteLookup>.Instance.GetSprite( "Candy" );
						default: break;
					}
				}
				break;
            case PlayerReward.Reward.Ribbon:
                return Singleton<SpriteLookup>.Instance.GetSprite( "Ribbon" );
			default: break;
        }

		return null;
    }

	#pragma warning disable 0649
	[SerializeField] Image		itemImage;
	[SerializeField] TextMeshProUGUI	amount;
	#pragma warning restore 0649

	private IReward<PlayerReward> playerReward;
}
