using System;
using UnityEngine;

// One piece of furniture placed in a room, as a friend's house lists it: which item and where.
[Serializable]
public class FurnitureAttributes
{
    public string identifier;
    public Vector3 position;
    public Vector3 rotation;
}
