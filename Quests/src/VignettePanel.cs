/*
 * Panel that ignores the back button and adds no other behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;
using DG.Tweening;

public class VignettePanel : Panel
{
    public override void OnBackPressed()
    {
    }
}
