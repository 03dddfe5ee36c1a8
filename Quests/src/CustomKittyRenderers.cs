/*
 * Component that exposes three renderers set in the inspector, main, no-outline and eye, as
 * read-only properties for other code.
 */
using UnityEngine;

public class CustomKittyRenderers : MonoBehaviour
{
    // public properties
    public Renderer MainTextureRenderer => mainTextureRenderer;
    public Renderer NoOutlineTextureRenderer => noOutlineTextureRenderer;
    public Renderer EyeTextureRenderer => eyeTextureRenderer;

    // inspector
    [SerializeField] private Renderer mainTextureRenderer;
    [SerializeField] private Renderer noOutlineTextureRenderer;
    [SerializeField] private Renderer eyeTextureRenderer;
}
