/*
 * Serializable value for one reward: its kind, an amount that defaults to zero and a source label
 * that defaults to empty. ToString prints only the type and amount.
 */
using UnityEngine;

[System.Serializable]
public struct PlayerReward
{
	public enum Reward
	{
		Coins,
		Gems,
		Cat,
		Furniture,
		Room,
		Keepsake,
		Toy,
		Hardware,
		XP,
        scrapbook,
        Treat,
        Hat,
        Chest,
        Candy,
        Ribbon,
	}

	public Reward type;
	public int amount;
	public string source;

	public PlayerReward(Reward type, int amount = 0, string source = "")
	{
		this.type = type;
		this.amount = amount;
		this.source = source;
	}

	public override string ToString()
	{
		return string.Format("[PlayerReward]: type = {0}, amount = {1}", type, amount);
	}
}
