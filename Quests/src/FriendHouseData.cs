using System.Collections.Generic;

// The friend's house being visited: what FriendHouseLoader read, for FriendHouseController to
// build in the friend's scene.
public static class FriendHouseData
{
    // Room id to the furniture placed in that room.
    public static Dictionary<string, List<FurnitureAttributes>> FriendFurniture;

    public static List<CustomKittyAttributes> FriendCatCollection;
}
