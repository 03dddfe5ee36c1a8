/*
 * Runs the laser pointer toy. Configure loads the chosen kitty at the spawn point, tunes its
 * NavMeshAgent, then sets configured so Update starts working. While the left button is held, the
 * clamped floor point under the cursor becomes the laser's target, and the kitty walks toward the
 * laser.
 */
using UnityEngine;
using UnityEngine.AI;
using TorvaRa;

public class ToyInteractionLaserPointer : ToyInteraction
{
    [SerializeField] private Transform laser;
    [SerializeField] private Transform kittySpawnPoint;
    [SerializeField] private float laserClampRadius;
    NavMeshAgent kittyNavMeshAgent;

    public override void Configure(CustomKittyAttributes attributes)
    {
        base.Configure(attributes);
        MKLog.Log("CONFIGURING LASER POINTER");

        //load the kitty for editing
        GameObject kitty = KittyGenerator.Instance.LoadKitty(attributes, true);
        kitty.transform.position = kittySpawnPoint.position;
        kittyNavMeshAgent = kitty.GetComponent<NavMeshAgent>();
        kittyNavMeshAgent.angularSpeed = 500;
        kittyNavMeshAgent.speed = 2;
        kittyNavMeshAgent.autoBraking = true;
        kittyNavMeshAgent.enabled = false;
        // Toggling the agent off and on makes it place itself on the NavMesh at the position just
        // assigned.
        kittyNavMeshAgent.enabled = true;

        configured = true;
    }

    private void Update()
    {
        if (!configured) return;

        if (Input.GetMouseButton(0))
        {
            Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit raycastHit;

            if (Physics.Raycast(mouseRay, out raycastHit, 50f, LayerMask.GetMask(Utils.LayerMasks.Floor)))
            {
                Vector3 targetPos = new Vector3(raycastHit.point.x, laser.transform.position.y, raycastHit.point.z);

                float radius = laserClampRadius;
                Vector3 origin = transform.localPosition;

                float distance = Vector3.Distance(targetPos, origin);

                if (distance > radius)
                {
                    Vector3 fromOriginToObject = targetPos - origin;
                    // Scales the offset back onto the circle: with radius 3 and a target 6 away,
                    // it is multiplied by 0.5, keeping the direction at distance 3.
                    fromOriginToObject *= radius / distance;
                    targetPos = origin + fromOriginToObject;
                }

                MKLog.Log($"Hit: {raycastHit.point}");
                // The laser closes about a sixth of the gap per frame at 60 fps, and the agent
                // follows the laser rather than the raw hit point.
                laser.transform.position = Vector3.Lerp(laser.transform.position, targetPos, Time.deltaTime * 10f);
                kittyNavMeshAgent.SetDestination(laser.transform.position);
            }
        }
    }
}
