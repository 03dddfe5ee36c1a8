namespace TorvaRa.Utils
{
    // Utils.IconAndText under the name that MapZoomedView imports.
    public static class IconAndText
    {
        public static string UnlocksAtLevel(int? level, bool isMapZoomed)
        {
            return global::Utils.IconAndText.UnlocksAtLevel(level, isMapZoomed);
        }
    }
}
