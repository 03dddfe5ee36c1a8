/*
 * Records the player's consent through the GDPR singleton, true for accept and false for decline,
 * then calls hideDelegate if the owner set one.
 */
using UnityEngine;

public class GDPRPanel : MonoBehaviour
{

    public delegate void HideDelegate();
    public HideDelegate hideDelegate = null;

    public void Accept()
    {
        Singleton<GDPR>.Instance.SaveGDPR(true);

        if (hideDelegate != null)
        {
            hideDelegate();
        }
    }

    public void Decline()
    {
        Singleton<GDPR>.Instance.SaveGDPR(false);

        if (hideDelegate != null)
        {
            hideDelegate();
        }
    }
}
