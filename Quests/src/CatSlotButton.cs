using UnityEngine;

// One extra cat slot in AdditionalCatsPanel; the panel switches it on and off.
public class CatSlotButton : MonoBehaviour
{
    [SerializeField] private GameObject activeImage;
    [SerializeField] private GameObject inactiveImage;

    private bool isActive;

    public bool IsActive
    {
        get { return isActive; }
        set
        {
            isActive = value;
            activeImage.SetActive(value);
            inactiveImage.SetActive(!value);
        }
    }
}
