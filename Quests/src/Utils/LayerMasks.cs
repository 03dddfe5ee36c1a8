/*
 * Each string must equal a layer name defined in the Unity project; LayerMask.NameToLayer gives -1
 * for a name it does not know.
 */
namespace Utils
{
    // Layer names, for LayerMask.NameToLayer and LayerMask.GetMask.
    public static class LayerMasks
    {
        public const string Floor = "Floor";
        public const string Photo = "Photo";
        public const string RoomSelection = "RoomSelection";
        public const string Kitty = "Kitty";
        public const string PlacementGuide = "PlacementGuide";
    }
}
