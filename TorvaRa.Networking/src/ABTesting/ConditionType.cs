/*
 * The kinds a TestCondition's type field can name for its value string.
 */
namespace TorvaRa.Networking.ABTesting
{
	public enum ConditionType
	{
		Integer,
		Boolean,
		Float,
		DateTime,
		Long,
		Custom
	}
}
