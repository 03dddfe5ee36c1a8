/*
 * The comparison a TestCondition applies, held in its opr field.
 */
namespace TorvaRa.Networking.ABTesting
{
	public enum ConditionOperator
	{
		Equal,
		NotEqual,
		GreaterThan,
		LessThan
	}
}
