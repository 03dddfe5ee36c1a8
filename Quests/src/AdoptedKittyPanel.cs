/*
 * Shows a newly adopted kitty's sprite and name under spinning light rays. On close it adds
 * PlayerKitties' selected kitty to the collection, then runs an optional one-shot callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AdoptedKittyPanel : Panel
{

    [SerializeField] private Image catImage;
    [SerializeField] private TextMeshProUGUI catName;
    [SerializeField] private Image lightRays;

    public delegate void CloseDelegate();
    public CloseDelegate closeDelegate;

    protected override void OnShow()
    {
        base.OnShow();
    }

    protected override void OnHide()
    {
        // The sprite obtained from kitty.GetSprite is handed back to SpriteLookup when the panel
        // hides.
        if (catImage.sprite != null)
        {
            SpriteLookup.ReleaseResourceSprite(catImage.sprite);
            catImage.sprite = null;
        }
        base.OnHide();
    }

    public void ShowWithKitty(KittyItem kitty, CloseDelegate closeDelegate = null)
    {
        this.closeDelegate = closeDelegate;

        // The callback is kept even when kitty is null, but the panel is then not shown.
        if (kitty == null)
        {
            return;
        }

        catImage.sprite = kitty.GetSprite();
        catName.text = string.Format("{0}!", kitty.Attributes.Name);

        Show();
    }

    private Sprite GetDialogueCharacterSprite(string name)
    {
        return Resources.Load<Sprite>("DialogueCharacters/" + name);
    }

    void Update()
    {
        if (lightRays != null)
        {
            // Unscaled time keeps the rays turning at 50 degrees per second while Time.timeScale
            // is zero.
            lightRays.transform.Rotate(0, 0, -50 * Time.unscaledDeltaTime);
        }
    }

    public void OnClose()
    {
        PlayerKitties.Instance.AddToCatCollection(PlayerKitties.Instance.SelectedKitty);

        if (closeDelegate != null)
        {
            closeDelegate();
        }
        // Cleared so that a later close cannot fire the same callback again.
        closeDelegate = null;

        // End it
        Hide();
    }

	public override void OnBackPressed ()
	{
		OnClose();
	}
}
