// Stands in for Unity's rendering components, which draw nothing: Camera, Screen, Renderer, Material, Shader, Canvas, CanvasGroup, Projector, Gizmos.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Unity reports the real window or display size. This stub always gives a 1080 by 1920
        /// portrait screen, which every camera without a target texture uses for its pixel size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }

        public static Camera main
        {
            get { return EngineLoop.objects.Where(g => g && g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
        }

        float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        Vector2 HalfExtents(float depth)
        {
            float halfH = orthographic ? orthographicSize : depth * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfH * PixelWidth / PixelHeight, halfH);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            return new Vector3(half.x == 0 ? 0.5f : local.x / half.x * 0.5f + 0.5f, half.y == 0 ? 0.5f : local.y / half.y * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * PixelWidth, v.y * PixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            var local = new Vector3((position.x / PixelWidth - 0.5f) * 2 * half.x, (position.y / PixelHeight - 0.5f) * 2 * half.y, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }

        public void Render() { }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Unity returns null for a shader name it cannot find. This stub returns a new Shader with
        /// that name for any string.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; properties = new Dictionary<string, object>(source.properties); }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return properties.TryGetValue("_MainTex", out object t) ? (Texture)t : null; } set { properties["_MainTex"] = value; } }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { return properties.TryGetValue(name, out object c) ? (Color)c : Color.white; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST"] = value; }
    }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Unity gives the world bounds of the rendered mesh. Here it is always a unit box at the
        /// transform's position.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
        public Material sharedMaterial { get { return shared.FirstOrDefault(); } set { shared = new[] { value }; } }

        public Material material
        {
            // Unity's material getter first replaces a shared material with a copy owned by this
            // renderer. Here the shared material itself is returned, so changes reach every user
            // of it. Only when there is none is a new one made.
            get { if (shared.Length == 0 || shared[0] == null) sharedMaterial = new Material((Shader)null); return shared[0]; }
            set { sharedMaterial = value; }
        }

        public Material[] materials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); } }
    }

    public class MeshRenderer : Renderer { }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class Projector : Behaviour
    {
        public int ignoreLayers { get; set; }
        public float nearClipPlane { get; set; } = 0.1f;
        public float farClipPlane { get; set; } = 100f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 local) && rect.rect.Contains(local);
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Unity casts the screen ray onto the rect's plane and returns false when it misses.
            // Here the point is taken at depth 0 from the camera, and the method always returns
            // true.
            Vector3 world = cam == null ? (Vector3)screenPoint : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}
