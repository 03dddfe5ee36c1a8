using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Makes cats. Generated (Common) cats are one base prefab dressed in the coat and eyes their
/// attributes pick; catalogue cats are the rig of their KittyItem. The UI shows generated cats
/// from a picture taken here, saved under the persistent data path.
/// </summary>
public class KittyGenerator : Singleton<KittyGenerator>
{
    private const int ImageSize = 256;

    [SerializeField] private GameObject kittyPrefab;
    [SerializeField] private Texture2D[] coatTextures;
    [SerializeField] private Texture2D[] eyeTextures;
    [SerializeField] private NamesManager namesManager;
    [SerializeField] private CatBioManager catBioManager;
    [SerializeField] private Camera photoCamera;
    [SerializeField] private Transform photoSpot;

    /// <summary>
    /// The new cat joins the collection found but not owned, so a later save keeps it once the
    /// player adopts it, and its picture is taken straight away.
    /// </summary>
    public CustomKittyAttributes GenerateNewKittyAttributes(KittyController.Gender gender, string roomNumber = "", bool isNew = false)
    {
        Bio bio = catBioManager.GenerateBio();
        CustomKittyAttributes kitty = new CustomKittyAttributes
        {
            catId = "C" + Guid.NewGuid().ToString("N"),
            GeneratedOrUserDefinedName = namesManager.GenerateName(gender),
            rarity = KittyController.Rarity.Common,
            gender = gender,
            interests = bio.interests,
            personalities = bio.personalities,
            favouriteFoods = bio.favouriteFoods,
            favouriteToys = bio.favouriteToys,
            coatIndex = UnityEngine.Random.Range(0, coatTextures.Length),
            eyeIndex = UnityEngine.Random.Range(0, eyeTextures.Length),
            roomNumber = roomNumber,
            isNew = isNew,
            playerAgeOnCreation = TorvaRa.MKAnalytics.SessionManager.DaysPlayed,
            playerSessionCountOnCreation = TorvaRa.MKAnalytics.SessionManager.SessionCount,
        };

        PlayerKitties.Instance.AddToCatCollection(kitty);
        SaveCatImage(kitty);
        return kitty;
    }

    /// <summary>
    /// A cat loaded for editing (the toy scene moves it itself) keeps its controller switched off.
    /// </summary>
    public GameObject LoadKitty(CustomKittyAttributes attributes, bool forEditing = false)
    {
        GameObject kitty = Instantiate(kittyPrefab);
        CustomKittyRenderers renderers = kitty.GetComponentInChildren<CustomKittyRenderers>();
        if (renderers != null && coatTextures.Length > 0 && eyeTextures.Length > 0)
        {
            Texture2D coat = coatTextures[attributes.coatIndex % coatTextures.Length];
            renderers.MainTextureRenderer.material.mainTexture = coat;
            renderers.NoOutlineTextureRenderer.material.mainTexture = coat;
            renderers.EyeTextureRenderer.material.mainTexture = eyeTextures[attributes.eyeIndex % eyeTextures.Length];
        }

        return SetUp(kitty, attributes, false, forEditing);
    }

    // Without attributes there is no catalogue entry to take the rig from.
    public GameObject LoadKittyRig(CustomKittyAttributes attributes)
    {
        KittyItem item = attributes != null ? KittyManager.Instance.GetKittyItem(attributes.catId) : null;
        if (item == null)
        {
            return null;
        }

        return SetUp(Instantiate(item.Rig), attributes, true, false);
    }

    private GameObject SetUp(GameObject kitty, CustomKittyAttributes attributes, bool isRig, bool forEditing)
    {
        KittyController controller = kitty.GetComponent<KittyController>();
        controller.Attributes = attributes;
        controller.IsHeroCat = isRig;
        controller.enabled = !forEditing;
        return kitty;
    }

    /// <summary>
    /// Catalogue cats have their art in Resources, so only generated cats are photographed.
    /// </summary>
    public void SaveCatImage(CustomKittyAttributes attributes)
    {
        if (attributes == null || attributes.rarity != KittyController.Rarity.Common)
        {
            return;
        }

        GameObject kitty = LoadKitty(attributes, true);
        kitty.transform.position = photoSpot.position;
        kitty.transform.rotation = photoSpot.rotation;

        RenderTexture target = new RenderTexture(ImageSize, ImageSize, 24);
        photoCamera.targetTexture = target;
        photoCamera.Render();
        RenderTexture.active = target;
        Texture2D image = new Texture2D(ImageSize, ImageSize, TextureFormat.RGBA32, false);
        image.ReadPixels(new Rect(0, 0, ImageSize, ImageSize), 0, 0);
        image.Apply();
        RenderTexture.active = null;
        photoCamera.targetTexture = null;

        Directory.CreateDirectory(Path.GetDirectoryName(attributes.ImagePath));
        File.WriteAllBytes(attributes.ImagePath, image.EncodeToPNG());
        Destroy(kitty);
    }
}
