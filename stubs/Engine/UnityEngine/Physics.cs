// Stands in for Unity's physics, which simulates nothing: rays hit nothing; Plane, Ray, colliders and layers keep their data.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin { get; set; }
        /// <summary>
        /// Unity's direction setter normalizes the value it is given. This setter stores it as
        /// given, so only the constructor normalizes.
        /// </summary>
        public Vector3 direction { get; set; }
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct Plane
    {
        Vector3 normal;
        float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }

        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(along, 0f)) { enter = 0; return false; }
            enter = toPlane / along;
            return enter > 0;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default(RaycastHit); return false; }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) { return new RaycastHit[0]; }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }

        public static int NameToLayer(string layerName)
        {
            lock (layers)
            {
                // Unity returns -1 for a layer name that is not defined. Here an unknown name is
                // given the lowest free layer from 8 up and kept for later calls, and -1 comes
                // back only once layers 8 to 31 are taken.
                if (!layers.TryGetValue(layerName, out int layer))
                {
                    layer = 8;
                    while (layers.ContainsValue(layer)) layer++;
                    if (layer > 31) return -1;
                    layers[layerName] = layer;
                }
                return layer;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity gives the world bounds of the collider's own shape. Here every collider,
        /// BoxCollider's center and size included, is a box centred on the transform and sized by
        /// its lossy scale.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one)); } }
        public Vector3 ClosestPoint(Vector3 position) { return bounds.ClosestPoint(position); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Collider2D : Behaviour
    {
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, Vector3.one)); } }
    }
}
