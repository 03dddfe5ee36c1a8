/*
 * Panel whose back handler returns at once, so back never closes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPurchasePanel : Panel
{
    public override void OnBackPressed()
    {
        return;
    }
}
