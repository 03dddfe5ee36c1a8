/*
 * On Awake, spawns one itemPrefab copy as a child at this object's pose.
 */
using UnityEngine;

public class HouseTrimmings : MonoBehaviour {
    [SerializeField]
    private GameObject itemPrefab;
    
    private void Awake() {
        Instantiate(itemPrefab, transform.position, transform.rotation, transform);
    }
}
