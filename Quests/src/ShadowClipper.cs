/*
 * Each frame it casts a ray along the projector's forward direction. It then narrows the near and
 * far clip planes to a thin band around the first surface hit, so the projection only reaches that
 * surface.
 */
using UnityEngine;

public class ShadowClipper : MonoBehaviour
{
    [SerializeField]
    private Projector shadowProjector = null;
    private Ray ray;
    private RaycastHit hit;
    private float dist;
    private float shadowDistanceTolerance = 0.02f;

    void Start()
    {
        if (shadowProjector == null)
        {
            shadowProjector = transform.GetComponentInChildren<Projector>();
        }
    }

    void Update()
    {
        if(shadowProjector == null)
        {
            return;
        }

        ray = new Ray(shadowProjector.transform.position, shadowProjector.transform.forward);
        Debug.DrawRay(ray.origin, ray.direction);
        // Inverting ignoreLayers leaves those layers out of the cast; with no hit within 10 units,
        // the planes keep their last values.
        if (Physics.Raycast(ray, out hit, 10f, ~shadowProjector.ignoreLayers))
        {
            dist = hit.distance;
            // Example: a hit at 0.5 gives planes 0.48 and 0.52; Max keeps the near plane at zero
            // for hits closer than 0.02.
            shadowProjector.nearClipPlane = Mathf.Max(dist - shadowDistanceTolerance, 0f);
            shadowProjector.farClipPlane = dist + shadowDistanceTolerance;
        }
    }
}
