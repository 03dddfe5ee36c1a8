namespace TorvaRa.Networking.ABTesting
{
	// Compares the player data under key with value, read as type.
	public class TestCondition
	{
		public ConditionType type;
		public string key;
		public ConditionOperator opr;
		public string value;
	}
}
