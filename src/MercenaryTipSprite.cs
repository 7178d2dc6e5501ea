using UnityEngine;

/// <summary>
/// The tip bubble of the guild menu that tells about a mercenary lent to the guild: job, level,
/// HP, attack per second and defense.
/// </summary>
public class MercenaryTipSprite : GUITipSprite
{
    public void ShowTip(S_MercenaryIn mercenary, Vector3 pos)
    {
        if (mercenary == null)
            return;

        S_Citizen_Tmp templete = GameDataDB.CitizenDB.GetData(mercenary.tmpID);
        if (templete == null)
        {
            Debug.LogWarning("citizenTemplete == null! tmpID: " + mercenary.tmpID);
            return;
        }

        string text = string.Format("{0}  {1}{2}\nHP {3:N0}\nATK {4:N0} /s\nDEF {5:N0}",
            templete.VocName_CH, GameDataDB.StrID(164), mercenary.normalLV,
            mercenary.maxHP, WelriNia.GetAttackDPS(templete, mercenary.attack), mercenary.defense);
        ShowTip(text, pos);
    }
}
