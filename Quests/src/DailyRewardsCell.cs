/*
 * Fills one day tile of a daily-reward strip with a day label, an amount, a reward sprite and a
 * completed marker, then styles it against the current position in a seven-day cycle. Configure
 * stores the reward so that OnDestroy can later release any sprite that GetItemSprite loaded from
 * resources. OnDestroy reads that stored reward, so Configure is expected to run first.
 */
using TorvaRa;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardsCell : MonoBehaviour
{
	public int DayIndex{ get{ return dayIndex; } }

	public void Configure( int dayIndex, DailyReward dailyReward, bool completed = false )
	{
		this.dayIndex = dayIndex;
		this.dailyReward = dailyReward;

		// dayIndex is zero-based but the label is one-based, so index 0 shows the translated word
		// for day followed by 1.
		day.text = string.Format("{0} {1}", Translation.Get("Time/Day"), dayIndex + 1);
		// The amount is shown only when it is above 1. For example, 1500 becomes "1,500" with the
		// culture's group separator, while an amount of 1 leaves the label empty.
		amount.text = dailyReward.amount > 1 ? string.Format("{0}", dailyReward.amount.ToString("n0")) : string.Empty;
		item.sprite = GetItemSprite();
		item.preserveAspect = true;
		complete.gameObject.SetActive(completed);

		// The running day count is reduced to a position in the week. Day 9 gives 2, so only the
		// tile with dayIndex 2 gets the banner and the selected sprite.
		int dayOfSeason = DataController.Instance.DailyRewardCurrentDay % 7;
		banner.gameObject.SetActive(dayOfSeason == dayIndex);
		if( dayOfSeason == dayIndex )
			GetComponent<Image>().sprite = selectedSprite;

		// Tiles earlier in the current cycle are faded to half alpha. Color is a struct, so each
		// one is copied, changed and assigned back.
		if( dayIndex < dayOfSeason )
		{
			Image img = GetComponent<Image>();
			Color c = img.color;
			c.a = 0.5f;
			img.color = c;

			c = item.color;
			c.a = 0.5f;
			item.color = c;

			c = day.color;
			c.a = 0.5f;
			day.color = c;

			c = amount.color;
			c.a = 0.5f;
			amount.color = c;
		}
	}

	/// <summary>
	/// Furniture and Treat sprites are loaded from resource paths built from the identifier, and
	/// coins and gems use named lookup sprites. Any other reward type returns null.
	/// </summary>
	Sprite GetItemSprite()
	{
		switch( dailyReward.reward )
		{
		case PlayerReward.Reward.Furniture:
			return SpriteLookup.GetResourceSprite("ShopItemImages/Thumbs/"+dailyReward.identifier);
		case PlayerReward.Reward.Treat:
			// This identifier contains a space, so it is mapped by hand to a resource name without
			// one.
			if( dailyReward.identifier == "Jelly Mice" ) return SpriteLookup.GetResourceSprite("Treats/JellyMice");
			return SpriteLookup.GetResourceSprite("Treats/" + dailyReward.identifier);
		case PlayerReward.Reward.Coins: return Singleton<SpriteLookup>.Instance.GetSprite("Coin_Shadow");
		case PlayerReward.Reward.Gems: return Singleton<SpriteLookup>.Instance.GetSprite("Gem_Shadow");		
		}

		return null;
	}

	void OnDestroy()
	{
		// Only Furniture and Treat sprites came from GetResourceSprite, so only those are
		// released. The coin and gem lookup sprites are left alone.
		if( item.sprite != null && (dailyReward.reward == PlayerReward.Reward.Furniture || dailyReward.reward == PlayerReward.Reward.Treat) )
		{
			SpriteLookup.ReleaseResourceSprite(item.sprite);
			item.sprite = null;
		}
	}

	#pragma warning disable 0649
	[SerializeField] TextMeshProUGUI day;
	[SerializeField] Image banner;
	[SerializeField] Image item;
	[SerializeField] TextMeshProUGUI amount;
	[SerializeField] Image complete;

	[SerializeField] Sprite selectedSprite;
	#pragma warning restore 0649

	int dayIndex;

	DailyReward dailyReward;
}
