/*
 * A story step row with a completion tick. Start translates the text and sizes the row to fit it,
 * so Configure must run before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TorvaRa;

public class StoryOverviewCell : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI content;
    [SerializeField] private GameObject tick;

    private string text;

    public void Configure (bool complete, string text)
    {
        this.text = text;
        tick.SetActive(complete);
    }

    private void Start()
    {
        content.text = Translation.Get(this.text);

        RectTransform rTransform = GetComponent<RectTransform>();
        Vector2 sizeDelta = rTransform.sizeDelta;
        // Copying the height into the LayoutElement keeps a parent layout group from shrinking the
        // row back.
        sizeDelta.y = content.preferredHeight;
        rTransform.sizeDelta = sizeDelta;

        LayoutElement layoutElement = GetComponent<LayoutElement>();
        layoutElement.preferredHeight = sizeDelta.y;
    }
}
