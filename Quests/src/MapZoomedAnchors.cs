/*
 * Exposes read-only the RectTransforms set in the inspector: an array of kitty anchors and one
 * icon anchor, reached through MapLocation.MapZoomedAnchors.
 */
using UnityEngine;

public class MapZoomedAnchors : MonoBehaviour 
{
    [SerializeField]
    private RectTransform[] kittyAnchors        = null;
    [SerializeField]
    private RectTransform iconAnchor            = null;

    public RectTransform[] KittyAnchors {get{return kittyAnchors;}}
    public RectTransform IconAnchor{get{return iconAnchor;}}
}
