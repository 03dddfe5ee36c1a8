/*
 * Treats info panel whose show and hide only call the base panel behaviour.
 */
using UnityEngine;

public class TreatsInfoPanel : Panel
{
    public TreatsInfoPanel()
    {
    }

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }
}
