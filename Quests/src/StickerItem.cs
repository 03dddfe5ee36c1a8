/*
 * Defines a sticker asset whose image is loaded from Stickers/ plus its ID and whose type name is
 * translated from a Stickers/Type key.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Sticker Item.asset", menuName = "KittyKeeper/StickerItems/Sticker")]
public class StickerItem : ScriptableObject
{
    [SerializeField] private StickerType type;

    [SerializeField] private string stickerId;

    public StickerType Type => type;

    public string TypeName => Translation.Get("Stickers/Type/{0}",type.ToString());

    public string StickerId => stickerId;

    public Sprite Sprite => SpriteLookup.GetResourceSprite("Stickers/" + stickerId);
}
