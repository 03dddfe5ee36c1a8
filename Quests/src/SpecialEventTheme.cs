/*
 * Holds the look of a special event: the event or category it belongs to (through its selector),
 * its currency icon and HUD bar background, a splash intro image and logo, end-of-event panel
 * sprites, and a panel material. SetImageMaterial asks SpecialEventManager for the theme of a
 * given event and applies that theme's material to an Image. The nested serializable classes group
 * inspector fields behind read-only properties.
 */
using System;
using TorvaRa.SpecialEvents;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "New SpecialEventTheme Item.asset", menuName = "KittyKeeper/SpecialEvents/Theme")]
public class SpecialEventTheme : ScriptableObject
{
    [SerializeField]
    private SpecialEventSelector specialEventSelector;

    [SerializeField]
    private ThemeCurrency currency;

    [SerializeField]
    private SplashTheme splash;

    [SerializeField]
    private EndPanelTheme endEventPanel;

    [SerializeField]
    private Material panelMaterial;

    public SpecialEventSelector SpecialEventSelector
    {
        get { return specialEventSelector; }
    }

    public ThemeCurrency Currency
    {
        get { return currency; }
    }

    public SplashTheme Splash
    {
        get { return splash; }
    }

    public EndPanelTheme EndEventPanel
    {
        get { return endEventPanel; }
    }

    public Material PanelMaterial
    {
        get { return panelMaterial; }
    }

    // helpers

    public static void SetImageMaterial(Image image, SpecialEvent specialEvent)
    {
        if (image == null)
        {
            return;
        }

        var theme = SpecialEventManager.GetTheme(specialEvent);

        // The image keeps its current material when no theme is found or the theme has no
        // material; nothing resets it to a default.
        if (theme != null && theme.PanelMaterial != null)
        {
            image.material = theme.PanelMaterial;
        }
    }

    // theme classes

    [Serializable]
    public class ThemeCurrency
    {
        /// <summary>
        /// Serialized, so the inspector sets it and ID returns that value.
        /// </summary>
        [SerializeField]
        private string identifier;

        [SerializeField]
        private Sprite icon;

        [SerializeField]
        private Sprite hudBarBackground;

        public string ID
        {
            get
            {
                return identifier;
            }
        }

        public Sprite Icon
        {
            get
            {
                return icon;
            }
        }

        public Sprite HudBarBackground
        {
            get
            {
                return hudBarBackground;
            }
        }
    }
    
    [Serializable]
    public class SplashTheme
    {
        /// <summary>
        /// Holds only a file name, not a sprite reference. The sprite is loaded on demand from a
        /// Resources folder.
        /// </summary>
        [SerializeField]
        private string introSplashFromResources;

        [SerializeField]
        private GameObject logoPrefab;

        public Sprite Intro
        {
            get
            {
                // Each read of Intro calls Resources.Load again. For a name such as Winter, the
                // path is SpecialEvents/SplashIntroImages/Winter. An empty or null name returns
                // null without loading.
                if (!string.IsNullOrEmpty(introSplashFromResources))
                {
                    return Resources.Load<Sprite>(@"SpecialEvents/SplashIntroImages/" + introSplashFromResources);
                }
                else
                {
                    return null;
                }
            }
        }

        public GameObject LogoPrefab
        {
            get { return logoPrefab; }
        }        
    }

    [Serializable]
    public class EndPanelTheme
    {
        [SerializeField]
        private Sprite titleLogo;

        [SerializeField]
        private Sprite candyConversionImage;

        public Sprite TitleLogo
        {
            get { return titleLogo; }
        }

        public Sprite CandyConversionImage
        {
            get { return candyConversionImage; }
        }
    }     
}
