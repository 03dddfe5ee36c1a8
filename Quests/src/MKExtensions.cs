/*
 * Extension helpers: picking a random list element, shuffling a list in place, setting a layer on
 * an object or its whole hierarchy, reordering a transform's children by name, and making a
 * block-averaged scaled copy of a texture. The helpers share no state, and the random ones draw
 * from UnityEngine.Random.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MKExtensions
{
    public enum ImageFilterMode
    {
        Average
    }

    // Lists and arrays: one element picked at random; the list must not be empty.
    public static T RandomItem<T>(this IList<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    public static void Shuffle<T>(this IList<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // Int Random.Range excludes its maximum, so j runs from 0 to i; swapping from the end
            // down gives every ordering the same chance.
            int j = Random.Range(0, i + 1);
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }

    public static void SetLayer(this GameObject gameObject, int layer, bool includeChildren)
    {
        gameObject.layer = layer;

        if (includeChildren)
        {
            foreach (Transform child in gameObject.transform)
            {
                // The recursive call passes true, so the layer reaches every descendant, not just
                // direct children.
                child.gameObject.SetLayer(layer, true);
            }
        }
    }

    public static void SortChildrenAlphabetically(this Transform parent)
    {
        // Children are copied out first, because SetSiblingIndex reorders the transform being
        // enumerated.
        List<Transform> children = new List<Transform>();
        foreach (Transform child in parent)
        {
            children.Add(child);
        }

        // Ordinal order puts capitals before lowercase: "Zed" sorts ahead of "apple".
        children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

        for (int i = 0; i < children.Count; i++)
        {
            children[i].SetSiblingIndex(i);
        }
    }

    // A copy scaled by scale (0.25 gives a quarter of the width and height); Average gives each
    // new pixel the mean of the source pixels it covers.
    public static Texture2D ResizeTexture(this Texture2D source, ImageFilterMode filterMode, float scale)
    {
        int width = Mathf.Max(1, Mathf.RoundToInt(source.width * scale));
        int height = Mathf.Max(1, Mathf.RoundToInt(source.height * scale));
        Color[] sourcePixels = source.GetPixels();
        Color[] pixels = new Color[width * height];

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Each output pixel covers a block of source pixels: width 8 at scale 0.25 gives 2
                // columns, x 0 covering 0 to 3 and x 1 covering 4 to 7.
                int fromX = x * source.width / width;
                // When scaling up a block would be empty (width 4 to 8, x 0 gives 0 to 0), so it
                // takes at least one source pixel.
                int toX = Mathf.Max(fromX + 1, (x + 1) * source.width / width);
                int fromY = y * source.height / height;
                int toY = Mathf.Max(fromY + 1, (y + 1) * source.height / height);

                float r = 0f, g = 0f, b = 0f, a = 0f;
                for (int sy = fromY; sy < toY; sy++)
                {
                    for (int sx = fromX; sx < toX; sx++)
                    {
                        Color pixel = sourcePixels[sy * source.width + sx];
                        r += pixel.r;
                        g += pixel.g;
                        b += pixel.b;
                        a += pixel.a;
                    }
                }

                float count = (toX - fromX) * (toY - fromY);
                pixels[y * width + x] = new Color(r / count, g / count, b / count, a / count);
            }
        }

        Texture2D result = new Texture2D(width, height, TextureFormat.RGBA32, false);
        result.SetPixels(pixels);
        result.Apply();
        return result;
    }
}
