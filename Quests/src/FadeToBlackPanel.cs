/*
 * Stays up for two real-time seconds after showing and then hides itself; the back button is
 * ignored, so it cannot be closed earlier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FadeToBlackPanel : Panel
{
    protected override void OnShow()
    {
        base.OnShow();
        StartCoroutine(HideAfterTime());
    }

    IEnumerator HideAfterTime()
    {
        yield return new WaitForSecondsRealtime(2f);
        Hide();
    }

    public override void OnBackPressed()
    {
        //do nothing
    }
}
