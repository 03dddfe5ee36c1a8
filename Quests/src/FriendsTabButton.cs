/*
 * A tab button on the friends panel that switches its sprite between the selected and deselected
 * looks and reports presses to FriendsPanel.TabSelected.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsTabButton : KittyButton
{
    [SerializeField]
    private Image tabIcon;

    [SerializeField]
    private Sprite selectedSprite;

    [SerializeField]
    private Sprite deselectedSprite;

    private Image buttonImage;

    protected override void Awake()
    {
        // GetComponentInChildren also searches this GameObject itself, so an Image on the button
        // is found before any child's Image.
        buttonImage = base.GetComponentInChildren<Image>();
        Deselect();
    }

    public void Select()
    {
        if (buttonImage != null)
        {
            buttonImage.sprite = selectedSprite;
        }
        
        // A selected tab cannot be pressed again until Deselect makes it interactable.
        Interactable = false;
    }

    public void Deselect()
    {
        if (buttonImage != null)
        {
            buttonImage.sprite = deselectedSprite;
        }

        Interactable = true;
    }

    public void TabPressed()
    {
        Singleton<PanelManager>.Instance.GetPanel<FriendsPanel>().TabSelected(this);
    }
}
