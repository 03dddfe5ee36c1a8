using System;
using UnityEngine;

// Paints textures onto a canvas of its own and bakes the result into a Texture2D, as the photo
// editor does to put stickers on a photo. Positions are canvas pixels from the bottom left,
// rotations are degrees anticlockwise, and a painted texture is tinted and blended over the
// canvas by its alpha. Only readable textures (Texture2D) can be painted.
public class TexturePainter
{
    private readonly int width;
    private readonly int height;
    private Color[] canvas;

    public TexturePainter(Vector2Int size, Color clearColor, RenderTextureFormat format)
    {
        width = size.x;
        height = size.y;
        canvas = new Color[width * height];
        for (int i = 0; i < canvas.Length; i++)
        {
            canvas[i] = clearColor;
        }
    }

    // Covers the whole canvas with the texture, repeated tiling times along each side.
    public void FillTiling(Texture texture, Vector2 tiling, Color tint, float rotation)
    {
        Paint(texture, new Vector2(width * 0.5f, height * 0.5f), new Vector2(width, height), tiling, tint, rotation);
    }

    // Paints the texture centred on position with its longer side size pixels long.
    public void PaintTexture(Texture texture, Vector2 position, Color tint, float size, float rotation)
    {
        if (texture == null || texture.width == 0 || texture.height == 0)
        {
            return;
        }

        float scale = size / Mathf.Max(texture.width, texture.height);
        Paint(texture, position, new Vector2(texture.width * scale, texture.height * scale), Vector2.one, tint, rotation);
    }

    public Texture2D BakeToTexture2D(TextureFormat format, string name)
    {
        Texture2D texture = new Texture2D(width, height, format, false);
        texture.name = name;
        texture.SetPixels(canvas);
        texture.Apply();
        return texture;
    }

    public void Destroy()
    {
        canvas = null;
    }

    // Walks the canvas pixels under the rotated rectangle and samples the texture at each.
    private void Paint(Texture texture, Vector2 centre, Vector2 size, Vector2 tiling, Color tint, float rotation)
    {
        Texture2D source = texture as Texture2D;
        if (source == null || source.width == 0 || size.x <= 0f || size.y <= 0f)
        {
            return;
        }

        float cos = (float)Math.Cos(rotation * Mathf.Deg2Rad);
        float sin = (float)Math.Sin(rotation * Mathf.Deg2Rad);
        float reach = size.magnitude * 0.5f;
        int xMin = Mathf.Max(0, Mathf.FloorToInt(centre.x - reach)), xMax = Mathf.Min(width, Mathf.CeilToInt(centre.x + reach));
        int yMin = Mathf.Max(0, Mathf.FloorToInt(centre.y - reach)), yMax = Mathf.Min(height, Mathf.CeilToInt(centre.y + reach));

        for (int y = yMin; y < yMax; y++)
        {
            for (int x = xMin; x < xMax; x++)
            {
                float dx = x + 0.5f - centre.x, dy = y + 0.5f - centre.y;
                float u = (dx * cos + dy * sin) / size.x + 0.5f;
                float v = (dy * cos - dx * sin) / size.y + 0.5f;
                if (u < 0f || u >= 1f || v < 0f || v >= 1f)
                {
                    continue;
                }

                u *= tiling.x;
                v *= tiling.y;
                Color c = source.GetPixel((int)((u - (float)Math.Floor(u)) * source.width), (int)((v - (float)Math.Floor(v)) * source.height));
                float a = c.a * tint.a;
                Color d = canvas[y * width + x];
                canvas[y * width + x] = new Color(
                    c.r * tint.r * a + d.r * (1f - a),
                    c.g * tint.g * a + d.g * (1f - a),
                    c.b * tint.b * a + d.b * (1f - a),
                    a + d.a * (1f - a));
            }
        }
    }
}
