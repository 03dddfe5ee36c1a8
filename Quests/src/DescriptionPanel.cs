/*
 * Shows a title with an optional description, then hides itself one second after showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class DescriptionPanel : Panel
{
    [SerializeField]
    private TextMeshProUGUI itemTitle;

    [SerializeField]
    private TextMeshProUGUI itemDescription;

    public void Configure( string title, string description = null )
    {
        itemTitle.text = title;
        itemDescription.text = description;

        // A null or empty description hides its text object, so only the title shows.
        itemDescription.gameObject.SetActive( !string.IsNullOrEmpty( description ) );

        Show();
    }

    protected override void OnShow()
    {
        base.OnShow();

        StartCoroutine( HideAfterDelay( 1f ) );
    }

    private IEnumerator HideAfterDelay( float time )
    {
        // The realtime wait means the hide still happens when time scale is zero.
        yield return new WaitForSecondsRealtime( time );

        Hide();
    }

    protected override void OnHide()
    {
        base.OnHide();
    }
}
