// Stands in for Unity UI's Image: a sprite drawn on a canvas.
using System;

namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        private float fill = 1f;

        public Sprite sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
        public override Texture mainTexture => sprite != null ? sprite.texture : null;
    }
}
