/*
 * Holds a singular and a plural text, each with an availability flag, and picks one for a count. A
 * count of 1 or -1 uses the singular when it is available. Any other count, or a missing singular,
 * falls back to the plural. With neither available, GetString returns null and GetReturnType logs
 * an error and returns Unknown.
 */
using UnityEngine;

[System.Serializable]
public class PluralString
{
	public enum PluralTypes
	{
		Plural,
		Zero,
		One,
		Two,
		Four,
		Many,
		Unknown,
	}

	[SerializeField]
	protected StringAvailable plural;

	[SerializeField]
	protected StringAvailable one;
	
	public virtual string GetString(int count)
	{
		int absCount = Mathf.Abs(count);
		if (absCount == 1 && one.Available)
		{
			return one.text;
		}
        else if (plural.Available)
		{
			return plural.text;
		}
		return null;
	}

    public PluralTypes GetReturnType(int count)
    {
        int absCount = Mathf.Abs(count);
        if (absCount == 1 && one.Available)
        {
            return PluralTypes.One;
        }
        else if (plural.Available)
        {
            return PluralTypes.Plural;
        }
		Debug.LogError("Invalid Plural Type. Check Data");
        return PluralTypes.Unknown; 
    }

    public bool IsReturnTypeAvailable(PluralTypes type)
    {
        switch (type)
        {
            case PluralTypes.Plural:
                return plural.Available;
            case PluralTypes.One:
                return one.Available;
            default:
                return false;
        }
    }

	[System.Serializable]
	public struct StringAvailable
	{
		[SerializeField]
		private bool available;

		public bool Available
		{
			get
			{
				// Counts as available only when the flag is set and the text is non-empty.
				return available && !string.IsNullOrEmpty(text);
			}
			set
			{
				available = value;
			}
		}

		public string text;
	}
}
