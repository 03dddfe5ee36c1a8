// Stands in for Unity UI's Graphic and MaskableGraphic: the base of every UI drawable (draws nothing here).
using UnityEngine;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get; set; }
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;

        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            return true;
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
