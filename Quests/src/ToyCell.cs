/*
 * Holds a toy and passes it to an optional selection callback when the cell is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToyCell : MonoBehaviour
{
    [SerializeField] private Image itemImage;
    [SerializeField] private Image lockIcon;
    [SerializeField] private TextMeshProUGUI lockLevel;
    private ToyItem toy;
    public SelectionDelegate selectionDelegate;

    public void Configure(ToyItem toy, SelectionDelegate selectionDelegate)
    {
        this.toy = toy;
        this.selectionDelegate = selectionDelegate;
    }

    public void OnSelection()
    {
        // With no callback, selection does nothing.
        if(selectionDelegate != null)
        {
            selectionDelegate(toy);
        }
    }

    public delegate void SelectionDelegate(ToyItem toy);
}
