/*
 * Defines a treat asset, identified by treatName, with cost, type, images and an array of tiers.
 * The display name and sprite are derived from the treat type, the asset's object name and
 * imageName. Duration reads only the first tier.
 */
using TorvaRa;
using UnityEngine;

[CreateAssetMenu(fileName = "New Treat Item.asset", menuName = "KittyKeeper/TreatItems/Treat")]
public class TreatItem : ScriptableObject
{
	[Header("Details")]
	[SerializeField, Tooltip("this is a unique id and should not be changed")] private string treatName;
	[SerializeField] private string treatDisplayName;
	[SerializeField] private string treatDescription;
	[SerializeField] private int treatCost;
	[SerializeField] private Type treatType;
    [SerializeField] private string imageName;
	[SerializeField] private string[] packImages;
    [Header("Tiers")]
    [SerializeField] private TreatTier[] tiers;

    public string TreatId => treatName;

    /// <summary>
    /// Builds the key from the asset's object name, not from treatName or treatDisplayName.
    /// </summary>
    public string TreatDisplayName => Translation.Get("Treats/{0}/{1}/DisplayName",treatType.ToString(),name);

    public string TreatDescription => treatDescription;

    public int TreatCost => treatCost;

    public Type TreatType => treatType;

    public string ImageName => imageName;

    public string[] PackImages => packImages;

	public TreatTier[] Tiers => tiers;

    public Sprite Sprite
    {
        get { return SpriteLookup.GetResourceSprite("Treats/" + imageName); }
    }

    public int Duration
    {
        get
        {
            // Missing or empty tiers, or a null first tier, log a message and give a duration of 0
            // rather than throwing.
            if (tiers == null || tiers.Length < 1)
            {
                Debug.Log("no treat tiers available");
                return 0;
            }

			if(tiers[0] == null)
            {
                Debug.Log("invalid tier data");
                return 0;
            }

			return tiers[0].duration;
        }
    }


    public enum Type
    {
        Room,
        Cat
    }
}
