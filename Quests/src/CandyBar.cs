using TMPro;
using UnityEngine;

/// <summary>
/// The event candy counter; while shown it follows CandyManager's candy amount.
/// </summary>
public class CandyBar : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI candyAmount;

    public TextMeshProUGUI CandyAmount
    {
        get { return candyAmount; }
    }

    private void OnEnable()
    {
        // Candy can be spent or won while the bar is on screen, e.g. in the candy store.
        if (CandyManager.Instance != null && CandyManager.Instance.CandyAmount != null)
        {
            CandyManager.Instance.CandyAmount.AddObserver(UpdateAmount);
            UpdateAmount();
        }
    }

    private void OnDisable()
    {
        if (CandyManager.Instance != null && CandyManager.Instance.CandyAmount != null)
        {
            CandyManager.Instance.CandyAmount.RemoveObserver(UpdateAmount);
        }
    }

    private void UpdateAmount()
    {
        candyAmount.text = CandyManager.Instance.CandyAmount.Value.ToString("n0");
    }
}
