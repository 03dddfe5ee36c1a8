// The sticker categories of the photo editor, one tab each in this order; the name picks the tab
// icon (StickerTabs/Icon_<name>) and the category name (Stickers/Type/<name>).
public enum StickerType
{
    Cats,
    Hats,
    Faces,
    Hearts,
    Stars,
    Food,
    Toys,
    Words
}
