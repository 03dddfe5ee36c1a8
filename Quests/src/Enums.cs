public static class Enums
{
    // The edit modes of ItemPlacement, which callers compare these with.
    public static class EditMode
    {
        public const ItemPlacement.EditModes None = ItemPlacement.EditModes.None;
    }
}
