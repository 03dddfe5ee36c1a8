/*
 * Redeems a typed content code. The code text goes to MKContentCodes.RequestContent, and its
 * callback either turns the returned JSON into a reward list and applies each reward, or turns
 * known server error texts into a player message. OnShow resets the panel to its input group.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;
using TorvaRa.Networking.ContentCodes;

public class ContentCodePanel : Panel
{
	[Header("Display groups")]
	[SerializeField] private GameObject inputGroup;
	[SerializeField] private GameObject sendingGroup;
	[Header("Input")]
	[SerializeField] private TMP_InputField codeInput;

	#region Display
	protected override void OnShow()
	{
		base.OnShow();
		inputGroup.SetActive(true);
		sendingGroup.SetActive(false);
	}
	#endregion

	#region Button Events
	public void ButtonEvent_RedeemCode()
	{
		// The callback gets an error text, which is empty on success, and the code record whose
		// json field holds the rewards.
		MKContentCodes.RequestContent(codeInput.text, (string error, MKContentCode contentCode) =>
		{
			if (string.IsNullOrEmpty(error))
			{
				KittyKeeperContent content = JsonConvert.DeserializeObject<KittyKeeperContent>(contentCode.json);
				if (content == null)
				{
					MessagePanel.ShowMessage(MessagePanel.MessageType.Generic, new string[] { "Code response malformed, please contact support.", "Okay" });
				}
				else
				{
					foreach (PlayerReward reward in content.rewards)
					{
						// Rewards whose type is not Coins, Gems or XP are skipped.
						switch (reward.type)
						{
							case PlayerReward.Reward.Coins: new CoinReward(reward).ApplyReward(); break;
							case PlayerReward.Reward.Gems: new GemReward(reward).ApplyReward(); break;
							case PlayerReward.Reward.XP: new XPReward(reward).ApplyReward(); break;
						}
					}
				}
			}
			else
			{
				// Errors are matched by exact text, so any other error text shows no message.
				switch (error)
				{
					case "This code has already been redeemed.":
						MessagePanel.ShowMessage(MessagePanel.MessageType.Generic, new string[] { "You have already redeemed this code.", "Okay" });
						break;
					case "This code has no more uses remaining.":
					case "UserID not eligible to redeem this code.":
					case "Unable to locate matching code on server.":
						MessagePanel.ShowMessage(MessagePanel.MessageType.Generic, new string[] { "Code is invalid, please check code and try again.", "Okay" });
						break;
				}
			}
		});
	}
	#endregion

	#region Data Collection
	public class KittyKeeperContent
	{
		public PlayerReward[] rewards;
	} 
	#endregion
}
