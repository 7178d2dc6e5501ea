using UnityEngine;
using TMPro;

/// <summary>
/// One god power button of the fight HUD, cloned from its template by GUIHUDFight. count is the
/// charges left, buyedCount the charges bought with premium currency in this fight (it sets the
/// next price), castingTime the Time.time of the last cast, 0 when not cooling down.
/// </summary>
public class UIItemGodPower
{
    public GameObject itemObject;
    public tk2dUIItem skillButton;
    public tk2dSprite skillIcon;
    public TextMeshPro timesText;
    public tk2dUIProgressBar colddownProgressBar;
    public tk2dUIItem itemMallButton;
    public TextMeshPro priceText;
    public GameObject messageObject;
    public TextMesh message;
    public GameObject highlightMask;
    public int count;
    public int buyedCount;
    public float castingTime;
}
