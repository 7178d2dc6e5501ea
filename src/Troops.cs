using UnityEngine;

/// <summary>
/// One unit on the battlefield: the citizen's GUID, its object, and the buff that affects it
/// (buffTmpID -1 for none; buffEndTime in Time.time seconds).
/// </summary>
public class Troops
{
    public int guid;
    public GameObject gameObject;
    public int buffTmpID = -1;
    public float buffEndTime;
}

public class OffenseTroops : Troops
{
    public AIOffenseTroops ai;
    // GUIDs from 1000 upward are mercenaries made into temporary citizens.
    public bool isMercenary;
}

public class DefenseTroops : Troops
{
    public AIDefenseTroops ai;
    public int deployPointX;
    public int deployPointY;
}

/// <summary>
/// How many times a citizen was sent out during one fight.
/// </summary>
public class SentTroops
{
    public int guid;
    public int times;
}
