/*
 * Explains one game loop with three pictures and captions, and closes on a tap. ShowWithGameLoop
 * stores the loop and shows the panel. OnShow loads the three items for that loop from Resources
 * and registers a TouchKit tap recognizer. Hiding removes that recognizer, unloads the loaded
 * textures and fires the LoopDismissed story-moment trigger.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameLoopPanel : Panel
{
    #region Enums

    public enum GameLoop { Explore, Quest, Variety }

    #endregion

    #region Exposed To Editor

    [SerializeField] private Image image1;
    [SerializeField] private Image image2;
    [SerializeField] private Image image3;

    [SerializeField] private TextMeshProUGUI text1;
    [SerializeField] private TextMeshProUGUI text2;
    [SerializeField] private TextMeshProUGUI text3;

    /// <summary>
    /// Each array needs at least three entries, because ShowPanel reads indexes 0 to 2 of the
    /// selected one.
    /// </summary>
    [SerializeField] private GameLoopItem[] exploreImages;
    [SerializeField] private GameLoopItem[] questImages;
    [SerializeField] private GameLoopItem[] varietyImages;

    #endregion

    #region Vars

    /// <summary>
    /// A fresh recognizer is created on every show and removed on hide, so taps stop closing the
    /// panel once it is hidden.
    /// </summary>
    private TKTapRecognizer tapRecognizer;
    private GameLoop gameLoop;

    #endregion

    #region Unity Methods

    protected override void OnShow()
    {
        base.OnShow();
        ShowPanel(gameLoop);
        ConfigureTap();
    }

    protected override void OnHide()
    {
        TouchKit.removeGestureRecognizer(tapRecognizer);
        ClearImages();
        // The story moment fires on every hide, whatever caused it.
        StoryMomentManager.Instance.TriggerMomentOnCurrentGroup(StoryMomentManager.MomentTriggers.LoopDismissed);
        base.OnHide();

    }

    #endregion

    #region Button Methods

    private void ConfigureTap()
    {
        tapRecognizer = new TKTapRecognizer();
        // Any tap the recognizer reports closes the panel.
        tapRecognizer.gestureRecognizedEvent += (r) =>
        {
            Hide();
        };

        TouchKit.addGestureRecognizer(tapRecognizer);
    }

    #endregion

    #region Public Methods

    public void ShowWithGameLoop(GameLoop gameLoop)
    {
        this.gameLoop = gameLoop;
        Show();
    }

    #endregion

    #region Images

    void ShowPanel(GameLoop gameLoop)
    {
        switch (gameLoop)
        {
            case GameLoop.Explore:
                // Sprites load from the Resources GameLoop folder, using each item's imageName.
                image1.sprite = Resources.Load<Sprite>("GameLoop/" + exploreImages[0].imageName);
                image2.sprite = Resources.Load<Sprite>("GameLoop/" + exploreImages[1].imageName);
                image3.sprite = Resources.Load<Sprite>("GameLoop/" + exploreImages[2].imageName);
                
                text1.text = exploreImages[0].Description;
                text2.text = exploreImages[1].Description;
                text3.text = exploreImages[2].Description;

                break;

            case GameLoop.Quest:
                image1.sprite = Resources.Load<Sprite>("GameLoop/" + questImages[0].imageName);
                image2.sprite = Resources.Load<Sprite>("GameLoop/" + questImages[1].imageName);
                image3.sprite = Resources.Load<Sprite>("GameLoop/" + questImages[2].imageName);
                
                text1.text = questImages[0].Description;
                text2.text = questImages[1].Description;
                text3.text = questImages[2].Description;
                break;

            case GameLoop.Variety:
                image1.sprite = Resources.Load<Sprite>("GameLoop/" + varietyImages[0].imageName);
                image2.sprite = Resources.Load<Sprite>("GameLoop/" + varietyImages[1].imageName);
                image3.sprite = Resources.Load<Sprite>("GameLoop/" + varietyImages[2].imageName);
                
                text1.text = varietyImages[0].Description;
                text2.text = varietyImages[1].Description;
                text3.text = varietyImages[2].Description;
                break;
        }
    }

    /// <summary>
    /// Unloads each texture loaded in ShowPanel and clears the sprite, so the next show loads the
    /// assets again.
    /// </summary>
    void ClearImages()
    {
        if (image1.sprite != null)
        {
            Resources.UnloadAsset(image1.sprite.texture);
            image1.sprite = null;
        }

        if (image2.sprite != null)
        {
            Resources.UnloadAsset(image2.sprite.texture);
            image2.sprite = null;
        }

        if (image3.sprite != null)
        {
            Resources.UnloadAsset(image3.sprite.texture);
            image3.sprite = null;
        }
        
    }

    #endregion
}

/// <summary>
/// Editor-set entry for one picture of a game loop.
/// </summary>
[Serializable]
public class GameLoopItem
{
    #region Exposed To Editor

    public string imageName;
    public string description;

    /// <summary>
    /// The caption comes from Translation keyed by imageName; for example, imageName X fills the
    /// key Panels/GameLoopPanel/X/Description.
    /// </summary>
    public string Description { get { return Translation.Get("Panels/GameLoopPanel/{0}/Description", imageName); } }

    #endregion
}
