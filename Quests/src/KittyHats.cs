/*
 * Shows the hats whose id matches after hiding all of them; an unknown id leaves every hat hidden,
 * and duplicate ids all show.
 */
using System.Collections.Generic;
using UnityEngine;

public class KittyHats : MonoBehaviour
{
    [SerializeField]
    private List<KittyHat>hats;

    public void ShowHat(string hatId, bool showPayoff = false)
    {
        HideHats();
        foreach (KittyHat hat in hats)
        {
            if (hat.HatId == hatId)
            {
                hat.Show(showPayoff);
            }
        }
    }

    public void HideHats()
    {
        foreach (KittyHat hat in hats)
        {
            hat.Hide();
        }
    }
}
