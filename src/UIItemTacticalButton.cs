using UnityEngine;

/// <summary>
/// A tactical button (targeting or advance) of the fight HUD. castingTime is the Time.time of the
/// last cast, 0 when not cooling down.
/// </summary>
public class UIItemTacticalButton
{
    public tk2dUIItem button;
    public GameObject disableGraphic;
    public tk2dSprite buttonIcon;
    public TextMesh caption;
    public tk2dUIProgressBar colddownProgressBar;
    public GameObject messageObject;
    public TextMesh message;
    public GameObject highlightMask;
    public float castingTime;
}
