/*
 * Maps PVP experience to a trophy index and shows the sprite with that index padded to two digits,
 * e.g. 3 becomes "Trophy03".
 */
using UnityEngine;

public class cUI_PvpExpIcon : MonoBehaviour {

	public tk2dSprite m_iconSprite;

    public void SetSpriteByExp (int pvpExp) {
        int iTrophyIndex = WelriNia.GetTrophyIndex(pvpExp);
        string sTrophyIndex = string.Format("Trophy{0:D2}", iTrophyIndex);
        m_iconSprite.SetSprite(sTrophyIndex);
    }

}
