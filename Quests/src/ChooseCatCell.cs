/*
 * Shows one cat offered for adoption, built from either raw attributes or a KittyItem. It loads
 * the portrait and a background material from resources by name. When the adopt button is pressed,
 * it reports its index to a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ChooseCatCell : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI catName;
	[SerializeField] private TextMeshProUGUI catPersonality;
	[SerializeField] private Image catImage;
	[SerializeField] private Image backgroundImage;
	[SerializeField] private KittyButton adoptButton;
	
	private CustomKittyAttributes kitty;

	private int index;
	
	public delegate void AdoptDelegate(int index);
	public AdoptDelegate adoptDelegate;

	public KittyButton AdoptButton{
		get { return adoptButton; }
	}
	
	public void Configure(int index, CustomKittyAttributes kitty, AdoptDelegate adoptDelegate = null)
	{
		this.kitty = kitty;
		this.index = index;
		this.adoptDelegate = adoptDelegate;
		
		UpdateDetails();
	}
	
	public void Configure(int index, KittyItem kittyItem, AdoptDelegate adoptDelegate = null)
	{
		this.kitty = kittyItem.Attributes;
		this.index = index;
		this.adoptDelegate = adoptDelegate;
		
		UpdateDetails();
	}
	
	private void UpdateDetails()
	{
		catName.text = kitty.Name;
		catPersonality.text = kitty.Personalities;
		// The portrait path is Kitties/ followed by the catId. The sprite is handed back to
		// SpriteLookup in OnDestroy.
		catImage.sprite = SpriteLookup.GetResourceSprite("Kitties/" + kitty.catId);

		// The material path ends with the cat's generated or user-defined name, so a name with no
		// matching material gives a null material.
		backgroundImage.material = Resources.Load<Material>(string.Format("Materials/ChooseCat/ChooseCat{0}", kitty.GeneratedOrUserDefinedName));
	}
	
	private Sprite GetDialogueCharacterSprite(string name)
	{
		return Resources.Load<Sprite>("DialogueCharacters/" + name);
	}
	
	public void OnAdopt()
	{
		if(adoptDelegate != null)
		{
			adoptDelegate(index);
		}
	}

	public void OnDestroy()
	{
		if(catImage.sprite != null)
		{
			SpriteLookup.ReleaseResourceSprite (catImage.sprite);
			catImage.sprite = null;
		}
		adoptDelegate = null;
	}
}
