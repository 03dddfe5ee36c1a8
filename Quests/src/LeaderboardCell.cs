/*
 * Holds serialized references to the username and position labels of one leaderboard row.
 */
using TMPro;
using UnityEngine;

public class LeaderboardCell : MonoBehaviour
{
	public void ConfigureCell()
	{
	}

	#pragma warning disable 0649
	[SerializeField] TextMeshProUGUI	username;
	[SerializeField] TextMeshProUGUI	position;
	#pragma warning restore 0649
}
