using UnityEngine;

// On a treat placed in a room: which treat it is. The cat walks to it and eats it.
public class KittyTreat : MonoBehaviour
{
    [SerializeField] private string treatID;

    public string TreatID
    {
        get { return treatID; }
        set { treatID = value; }
    }
}
