/*
 * A key-value text row whose value can switch between a regular and a highlighted font material;
 * Configure always resets it to regular.
 */
using UnityEngine;
using TMPro;

public class ProfileCell : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI key;
    [SerializeField] private TextMeshProUGUI value;
    [SerializeField] private Material regularMaterial;
    [SerializeField] private Material highlightMaterial;

    /// <summary>
    /// Key and Value read the labels' current text, so they reflect the last Configure call.
    /// </summary>
    public string Key
    {
        get
        {
            return key.text;
        }
    }

    public string Value
    {
        get
        {
            return value.text;
        }
    }

    public void Configure (string title, string info)
    {
        key.text = title;
        value.text = info;
        HighlightCell(false);
    }

    public void HighlightCell(bool highlight = true)
    {
        value.fontSharedMaterial = highlight ? highlightMaterial : regularMaterial;
    }
}
