/*
 * Button that adds a settable text label to KittyButton's press, click and animation behaviour.
 */
using UnityEngine;
using TMPro;

public class KittyTextButton : KittyButton
{
    #region Internals
    [SerializeField]
    private TextMeshProUGUI buttonText;

    public void SetText(string text)
    {
        buttonText.text = text;
    }

    public string GetText()
    {
        return buttonText.text;
    }

    #endregion
}
