/*
 * Eases this object every frame, after other updates, toward the target's position plus an offset
 * and toward a fixed rotation built once from initialRotation in Start.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {
    public Transform target;
    public Vector3 offset = new Vector3(0, 7.5f, 0);
    public Vector3 initialRotation;
    private Quaternion rotationAsQuaternion;

    [SerializeField]
    private bool ignoreTimeScale = false;

    [SerializeField]
    private float lerpSpeed = 20;

	// Use this for initialization
	void Start () {
        rotationAsQuaternion = Quaternion.Euler(initialRotation);
    }
	
	void LateUpdate ()
    {
        float time = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        // The blend factor is frame time times lerpSpeed: at 60 fps with speed 20 it covers about
        // a third of the gap each frame, and Lerp clamps factors above 1 to a snap.
        transform.position = Vector3.Lerp(transform.position, target.position + offset, time * lerpSpeed);
        transform.rotation = Quaternion.Lerp(transform.rotation, rotationAsQuaternion, time * lerpSpeed);
	}
}
