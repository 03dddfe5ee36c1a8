// Stands in for UnityEngine.AI: NavMeshAgent arrives at its destination at once; every point is on the NavMesh.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public bool hit { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true };
            return true;
        }

        /// <summary>
        /// Any other name gives 3 here, where Unity gives -1 for an area that is not defined.
        /// </summary>
        public static int GetAreaFromName(string areaName) { return areaName == "Walkable" ? 0 : areaName == "Not Walkable" ? 1 : areaName == "Jump" ? 2 : 3; }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public bool autoBraking { get; set; } = true;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public bool isStopped { get; set; }
        public float stoppingDistance { get; set; }
        public Vector3 destination { get; set; }
        public float remainingDistance { get { return 0f; } }
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return true; } }
        public Vector3 velocity { get { return Vector3.zero; } }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            transform.position = target;
            return true;
        }

        public bool Warp(Vector3 newPosition) { transform.position = newPosition; destination = newPosition; return true; }
    }
}
