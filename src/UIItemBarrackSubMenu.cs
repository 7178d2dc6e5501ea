using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One barrack row (team) of the fight HUD: its troop slots and the button that sends the whole
/// row. leftTroops counts the slots whose troop can still be sent.
/// </summary>
public class UIItemBarrackSubMenu
{
    public GameObject itemObject;
    public tk2dUIItem sendRowButton;
    public List<UIItemBarrackCitizen> citizenItems = new List<UIItemBarrackCitizen>();
    public int leftTroops;
}
