using UnityEngine;
using TMPro;

/// <summary>
/// The tab that switches to one barrack row in the fight HUD, with the row's name and troops left.
/// </summary>
public class UIItemBarrackTab
{
    public GameObject itemObject;
    public tk2dUIItem switchButton;
    public TextMeshPro teamText;
    public TextMeshPro numberText;
    public GameObject disableGraphic;
}
