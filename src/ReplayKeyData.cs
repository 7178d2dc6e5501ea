using System.Collections.Generic;
using UnityEngine;
using Robot;

/// <summary>
/// One recorded action of a combat replay: when, what, by whom, where and at whom.
/// JSON_ReplayKeyData is its form on the wire.
/// </summary>
public class ReplayKeyData
{
    public float time;
    public ENUM_ReplayKeyType type;
    public int guid;
    public Vector2 spot;
    public Vector2 direction;
    public List<int> targets;
}
