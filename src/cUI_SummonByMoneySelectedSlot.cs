/*
 * Selected-state variant of the money summon slot that runs the parent's full SetData and then
 * sets the triangle marker again. It also binds the marker from a different child path, so every
 * later visibility change applies to that sprite.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;

public class cUI_SummonByMoneySelectedSlot : cUI_SummonByMoneySlot
{
    public cUI_SummonByMoneySelectedSlot() { }

    public override void Init(GameObject GameObjectParent, int index)
    {
        base.Init(GameObjectParent, index);

        // Replaces the triangle that base.Init bound under "SelectedFrame", so both the base
        // SetData and this override toggle the sprite directly under ButtonGraphic.
        m_TriangleSprite = GameObjectParent.transform.Find("ButtonGraphic/TriangleSprite").GetComponent<tk2dSlicedSprite>();
    }

    public override void SetData(S_ItemMall_Tmp sData)
    {
        if (sData == null)
            return;

        base.SetData(sData);

        S_Gacha_Tmp pTmpGacha = GameDataDB.GachaDB.GetData(sData.GUID);
        if (pTmpGacha == null)
        {
            Debug.Log("找不到轉蛋的樣板資料，GUID: " + sData.GUID);
            return;
        }

        int nGachaLv_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
        int nGachaLv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;
        // The required gacha level comes from the last decimal digit of the GUID plus one. For
        // example, GUID 1234 gives 4 + 1 = 5, so a player level below 5 hides the triangle.
        int nLvNeedKeepPush = (sData.GetGUID() % 10) + 1;
        // Shown by default, because the base SetData always hides the triangle for ItemMallPoint
        // entries. Money types other than SP and ItemMallPoint keep it visible.
        m_TriangleSprite.gameObject.SetActive(true);

        switch (sData.MoneyType)
        {
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                {
                    if (nGachaLv_SP < nLvNeedKeepPush)
                    {
                        m_TriangleSprite.gameObject.SetActive(false);
                        return;
                    }
                }
                break;

            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                {
                    if (nGachaLv_IM < nLvNeedKeepPush)
                    {
                        m_TriangleSprite.gameObject.SetActive(false);
                        return;
                    }
                }
                break;
        }
    }
}
