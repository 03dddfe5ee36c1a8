/*
 * Serves sprites from two sources: an inspector array searched by name, and Resources loads whose
 * textures are reference counted. Each GetResourceSprite adds one to its texture's count. Each
 * release of an unpacked sprite removes one, and the texture unloads at zero. The static entry
 * points return null or do nothing when no singleton instance exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteLookup : Singleton<SpriteLookup>
{
    [SerializeField]
    private Sprite[] nonResourceSprites;

    [SerializeField]
    private Sprite transparentSprite;

    private Dictionary<Texture, int> resourceSpriteTable;

    public Sprite TransparentSprite
    {
        get { return transparentSprite; }
    }

    /// <summary>
    /// Linear search returning the first sprite with that name, or null.
    /// </summary>
    public Sprite GetSprite(string name)
    {
        foreach (var sprite in nonResourceSprites)
        {
            if (sprite.name == name)
            {
                return sprite;
            }
        }

        return null;
    }

    public static Sprite GetResourceSprite(string resource)
    {
        if (Instance == null)
        {
            return null;
        }
        
        return Instance.LoadResourceSprite(resource);
    }

    public static void ReleaseResourceSprite(Sprite sprite)
    {
        if (Instance == null)
        {
            return;
        }
        
        // Packed sprites are skipped, so their texture counts are never decreased here.
        if (sprite != null && sprite.packed == false)
        {
            Instance.UnloadResourceSprite(sprite);
        }
    }

    private Sprite LoadResourceSprite(string resource)
    {
        if (string.IsNullOrEmpty(resource))
        {
            return null;
        }

        Sprite sprite = Resources.Load<Sprite>(resource);

        if (sprite != null)
        {
            IncreaseTextureCounter(sprite.texture);
        }

        return sprite;
    }

    private void UnloadResourceSprite(Sprite sprite)
    {
        if (sprite == null || sprite.texture == null)
        {
            return;
        }

        // Two loads of one texture give a count of 2. The first release leaves 1; the second
        // reaches 0, drops the entry and unloads. A texture missing from the table returns -1 and
        // is unloaded too.
        if (DecreaseTextureCounter(sprite.texture) <= 0)
        {
            Resources.UnloadAsset(sprite.texture);
        }
    }

    private void IncreaseTextureCounter(Texture texture)
    {
        if (texture == null)
        {
            return;
        }

        if (resourceSpriteTable == null)
        {
            resourceSpriteTable = new Dictionary<Texture, int>();
        }

        if (!resourceSpriteTable.ContainsKey(texture))
        {
            resourceSpriteTable.Add(texture, 1);
        }
        else
        {
            resourceSpriteTable[texture]++;
        }
    }

    private int DecreaseTextureCounter(Texture texture)
    {
        if (resourceSpriteTable != null && resourceSpriteTable.ContainsKey(texture))
        {
            resourceSpriteTable[texture]--;

            var count = resourceSpriteTable[texture];

            if (count <= 0)
            {
                resourceSpriteTable.Remove(texture);
            }

            return count;
        }

        return -1;
    }
}
