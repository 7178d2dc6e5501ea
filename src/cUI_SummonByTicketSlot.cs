/*
 * Drives one gacha slot paid with a ticket item. Init binds the disabled overlay, the note text
 * and the two ticket-count labels by fixed child paths. SetData then builds the note from a level
 * requirement and the sale dates, reads the ticket count from the player's items, and shows the
 * disabled overlay if any check fails. Init must run before SetData.
 */
using UnityEngine;
using TMPro;
using Holoville.HOTween;

public class cUI_SummonByTicketSlot : cUI_SummonBaseSlot
{
    public tk2dSlicedSprite m_BaseSprite_Disable;
    public TextMesh m_NoteText;

    public TextMeshPro m_TicketCountTop;
    public TextMeshPro m_TicketCountText;

    public cUI_SummonByTicketSlot() { }

    public override void Init(GameObject GameObjectParent)
    {
        base.Init(GameObjectParent);

        m_BaseSprite_Disable = GameObjectParent.transform.Find("ButtonGraphic/ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();

        m_NoteText = GameObjectParent.transform.Find("ButtonGraphic/NoteText").GetComponent<TextMesh>();

        m_TicketCountTop = GameObjectParent.transform.Find("ButtonGraphic/NameContent/TicketCountTop").GetComponent<TextMeshPro>();
        m_TicketCountText = GameObjectParent.transform.Find("ButtonGraphic/TicketCountContent/TicketCountText").GetComponent<TextMeshPro>();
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

        int nMaxLv = Mathf.Min((pTmpGacha.GetMaxLvPos() + 1), 5);

        string sIconResID = sData.IconResID;
        Project2App.instance.m_TextureManager.DoPreLoadTexture(sIconResID, SetTexture);

        // Each check below can only clear this flag, and the overlay is shown at the end if any
        // check cleared it.
        bool bIsValidSummon = true;
        string sNoteText_0 = "";
        // A castle level below RequireLV disables the slot and adds a formatted requirement line
        // to the note.
        if (sData.RequireLV > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
        {
            bIsValidSummon = false;
            sNoteText_0 += string.Format(GameDataDB.StrID(106), sData.RequireLV);
        }
        // The text "-1" marks a missing begin or end time. With both times present the note shows
        // a begin~end range across two lines; with only one, it shows that date with a start or
        // end suffix. A newline goes in only when a line already exists.
        if (sData.BeginTime != "-1" && sData.EndTime != "-1")
        {
            var tBegin = sData.GetBeginTime();
            var tEnd = sData.GetEndTime();
            if (sNoteText_0 != "")
                sNoteText_0 += "\n";
            sNoteText_0 += string.Format("{0}/{1}/{2}~\n{3}/{4}/{5}", tBegin.Year, tBegin.Month, tBegin.Day, tEnd.Year, tEnd.Month, tEnd.Day);
        }
        else if (sData.BeginTime != "-1")
        {
            var p = sData.GetBeginTime();
            if (sNoteText_0 != "")
                sNoteText_0 += "\n";
            sNoteText_0 += string.Format("{0}/{1}/{2}起", p.Year, p.Month, p.Day);
        }
        else if (sData.EndTime != "-1")
        {
            var p = sData.GetEndTime();
            if (sNoteText_0 != "")
                sNoteText_0 += "\n";
            sNoteText_0 += string.Format("{0}/{1}/{2}止", p.Year, p.Month, p.Day);
        }

        // A failed sell-time check disables the slot but adds nothing to the note.
        if (Project2App.instance.roleSystem.GetRoleData().CheckSellTime(sData) == false)
        {
            bIsValidSummon = false;
        }

        // The combined note is wrapped at 14 before it is displayed.
        m_NoteText.text = TextMeshHelper.WarpWord(sNoteText_0,14);

        S_ItemData findData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(sData.RelationGUID);
        // A missing ticket item and a count of zero both disable the slot. With no item, the count
        // labels show "x0".
        if (findData != null)
        {
            if (findData.count == 0)
            {
                bIsValidSummon = false;
            }

            m_TicketCountTop.text = m_TicketCountText.text = string.Format("x{0:N0}", findData.count);
        }
        else
        {
            bIsValidSummon = false;
            m_TicketCountTop.text = m_TicketCountText.text = string.Format("x{0:N0}", 0);
        }

        // The overlay is hidden before the final check, so a slot that was disabled and is then
        // filled with valid data shows as enabled again.
        RemoveBaseDisableBaseCallList(m_Base.gameObject);
        m_BaseSprite_Disable.gameObject.SetActive(false);

        if (!bIsValidSummon)
        {
            m_BaseSprite_Disable.gameObject.SetActive(true);
        }
    }

    public override void SetEmpty()
    {
        base.SetEmpty();
    }

    /// <summary>
    /// Swaps the name label for the top ticket count. Exactly one of the two is visible after the
    /// call.
    /// </summary>
    public void ShowMoneyTop(bool show)
    {
        m_TicketCountTop.gameObject.SetActive(show);
        m_NameText.gameObject.SetActive(!show);
    }
}
