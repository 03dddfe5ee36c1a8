/*
 * Location variant that holds a serialized lure count. It draws its visit time straight from the
 * location's min and max, without the level scaling the base class applies.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Island Location Item.asset", menuName = "KittyKeeper/LocationItems/IslandLocation")]
public class IslandLocationItem : LocationItem
{
    [Header("Island details")]
    [SerializeField]
    private IslandLure islandLocationLure;

    /// <summary>
    /// Island lure.
    /// </summary>
    public IslandLure IslandLocationLure
    {
        get
        {
            return islandLocationLure;
        }
    }

    [System.Serializable]
    public struct IslandLure
    {
        // total lures given
        public int islandLure;

        public IslandLure(int islandLure)
        {
            this.islandLure = islandLure;
        }
    }


    public override int GetRandomVisitTime()
    {
        // The integer overload of Random.Range excludes the maximum, so the default 30 and 60 give
        // values from 30 to 59.
        return Random.Range(MinVisitTime, MaxVisitTime);
    }
}
