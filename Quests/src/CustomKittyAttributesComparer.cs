using System.Collections.Generic;

// Two attribute sets are the same cat when their catId matches, e.g. a collection entry and its
// catalogue template.
public class CustomKittyAttributesComparer : IEqualityComparer<CustomKittyAttributes>
{
    public bool Equals(CustomKittyAttributes x, CustomKittyAttributes y)
    {
        if (x == null || y == null)
        {
            return x == y;
        }

        return x.catId == y.catId;
    }

    public int GetHashCode(CustomKittyAttributes kitty)
    {
        return kitty.catId == null ? 0 : kitty.catId.GetHashCode();
    }
}
