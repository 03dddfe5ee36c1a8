/*
 * Swaps an Image's sprite between normal and story variants when QuestPopupCell calls SetType on
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class QuestTypeSprite : QuestTypeSensitive
{
    [SerializeField]
    private Sprite normalQuest;

    [SerializeField]
    private Sprite storyQuest;

    [SerializeField]
    private bool hideIfNull = true;

    private new Image image;
    
    /// <summary>
    /// The Image is looked up once and reused. With hideIfNull set, a null sprite hides the object
    /// and a non-null one activates it, even if it was inactive before.
    /// </summary>
    public override void SetType(Type type)
    {
        image = image ?? GetComponent<Image>();

        switch (type)
        {
            case Type.Normal:
                image.sprite = normalQuest;
                break;
            case Type.Story:
                image.sprite = storyQuest;
                break;
        }

        gameObject.SetActive(!(hideIfNull && image.sprite == null));
    }
}
