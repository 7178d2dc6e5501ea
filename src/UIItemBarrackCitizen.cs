using UnityEngine;
using TMPro;

/// <summary>
/// One troop slot of a barrack row in the fight HUD. guid is the citizen's guid (mercenaries
/// 1000 + slot), -1 for an empty slot; deadTime is the Time.time a mercenary died, 0 when it is
/// not cooling down.
/// </summary>
public class UIItemBarrackCitizen
{
    public GameObject itemObject;
    public tk2dUIItem citizenButton;
    public tk2dSprite buttonBackground;
    public tk2dSprite disableMask;
    public tk2dSprite portrait;
    public TextMeshPro guidText;
    public tk2dSprite starIcon;
    public TextMeshPro levelText;
    public tk2dUIProgressBar colddownProgressBar;
    public int guid = -1;
    public float deadTime;
}
