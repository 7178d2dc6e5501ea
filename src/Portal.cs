using UnityEngine;

/// <summary>
/// The portal that troops enter the fight through: its map tile, the combat cell troops are put
/// on, and its object.
/// </summary>
public class Portal
{
    public GameObject gameObject;
    public Vector2 position;
    public Vector2 putPoint;
}
