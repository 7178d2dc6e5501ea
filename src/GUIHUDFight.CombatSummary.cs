/*
 * Builds and plays the end-of-combat summary screen and keeps the opponent SP counter up to date
 * during the fight. ShowCombatSummaryMenu lays out the panel for the combat mode and fills in the
 * result picture, point change, sent troops, resource bars and bonus-box slots. On a win it starts
 * a star animation chain: each star's tween completion calls OnStarFlyIn, which schedules
 * FlyInNextStar or, after the last star, OnStarFlyEnd. m_StarFliedIn is the shared counter that
 * steps through this chain. On a loss the chain is skipped and the result info fades in at once.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using Robot;

public partial class GUIHUDFight : MonoBehaviour
{
    /// <summary>
    /// Shows the opponent's current SP and fills its bar with Value as a fraction of
    /// m_CombatData.resSP. For example, 250 of 1000 gives 0.25. Calls made before combat data
    /// exists are ignored.
    /// </summary>
    public void OnUpdateOpponentSPNumber(int Value)
    {
        if (m_CombatData == null)
        {
            return;
        }
        // N0 adds group separators and no decimals, so 12345 appears as "12,345" under a culture
        // that uses commas.
        m_OpponentSPNumberText.text = string.Format("{0:N0}", Value);
        m_OpponentSPProgressBar.Value = (float)Value / m_CombatData.resSP;
    }

    /// <summary>
    /// Set-up order matters here. Win/lose visuals are set before the star chain starts, and every
    /// fading element is made transparent before anything fades it in. The point label must hold a
    /// plain integer before it is parsed back.
    /// </summary>
    public void ShowCombatSummaryMenu()
    {
        // Restarts the star chain; OnStarFlyIn uses this value as the index of the star that just
        // landed.
        m_StarFliedIn = 0;
        Project2App.instance.AddShowTranslucentMaskMenuList(base.gameObject);
        m_CombatSummaryMenu.SetActive(true);
        if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
        {
            // Event combats have no points row, so the result picture is moved down 50 units into
            // the freed space.
            m_CSMLoseWinPic.transform.position = new Vector3(m_CSMLoseWinPic.transform.position.x, m_CSMLoseWinPic.transform.position.y - 50f, m_CSMLoseWinPic.transform.position.z);
            m_CSMPVPPointPanel.gameObject.SetActive(false);
        }
        // Practice combats hide both the points and the resource panels. The stars, percent and
        // result picture move down while the troop and button panels move up. Every shift is
        // relative to the element's current position.
        if (m_CombatData.mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
        {
            m_CSMStarIcon[0].transform.parent.position = new Vector3(m_CSMStarIcon[0].transform.parent.position.x, m_CSMStarIcon[0].transform.parent.position.y - 100f, m_CSMStarIcon[0].transform.parent.position.z);
            m_CSMPercentText.transform.position = new Vector3(m_CSMPercentText.transform.position.x, m_CSMPercentText.transform.position.y - 100f, m_CSMPercentText.transform.position.z);
            m_CSMLoseWinPic.transform.position = new Vector3(m_CSMLoseWinPic.transform.position.x, m_CSMLoseWinPic.transform.position.y - 150f, m_CSMLoseWinPic.transform.position.z);
            m_CSMSandTroopsPanel.transform.position = new Vector3(m_CSMSandTroopsPanel.transform.position.x, m_CSMSandTroopsPanel.transform.position.y + 100f, m_CSMSandTroopsPanel.transform.position.z);
            m_CSMButtonPanel.transform.position = new Vector3(m_CSMButtonPanel.transform.position.x, m_CSMButtonPanel.transform.position.y + 100f, m_CSMButtonPanel.transform.position.z);
            m_CSMPVPPointPanel.gameObject.SetActive(false);
            m_CSMResourceSummaryPanel.SetActive(false);
        }
        // starCounter above zero counts as a win everywhere in this file. It picks the picture and
        // hides the PVP or PVE lose prompt, while a loss shows that prompt.
        if (m_CombatData.starCounter > 0)
        {
            m_CSMLoseWinPic.SetSprite("Pic_Win_Big_new");
            if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pvp)
            {
                Singleton<GUIPVP>.instance.m_LoseGamePrompt.SetActive(false);
            }
            if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
            {
                Singleton<GUIPVE>.instance.m_LoseGamePrompt.SetActive(false);
            }
        }
        else
        {
            m_CSMLoseWinPic.SetSprite("Pic_Lose_Big_new");
            Project2App.instance.PlayBGMusicByGUID(10024);
            if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pvp)
            {
                Singleton<GUIPVP>.instance.m_LoseGamePrompt.SetActive(true);
            }
            if (m_CombatData.combatMode == ENUM_CombatSysType.ENUM_CombatSys_Pve)
            {
                Singleton<GUIPVE>.instance.m_LoseGamePrompt.SetActive(true);
            }
        }
        // Starts fully transparent so FadeInCSMWinLoseInfo can tween the alpha from 0 to 1.
        m_CSMLoseWinPic.color = new Color(1f, 1f, 1f, 0f);
        // Only the first star is launched here; the rest follow through OnStarFlyIn and
        // FlyInNextStar.
        if (m_CombatData.starCounter > 0)
        {
            m_CSMStarIcon[0].gameObject.SetActive(true);
            // Places the first star 150 units left of and 200 units above its layout spot, then
            // tweens it back by the same amounts in world space over 0.2 s while it shrinks from
            // double size.
            m_CSMStarIcon[0].transform.localPosition = new Vector3(m_CSMStarIcon[0].transform.localPosition.x - 150f, m_CSMStarIcon[0].transform.localPosition.y + 200f, m_CSMStarIcon[0].transform.localPosition.z);
            m_CSMStarIcon[0].transform.DOMove(new Vector3(m_CSMStarIcon[0].transform.position.x + 150f, m_CSMStarIcon[0].transform.position.y - 200f, m_CSMStarIcon[0].transform.position.z), 0.2f).SetEase(Ease.InCubic);
            m_CSMStarIcon[0].transform.localScale = new Vector3(2f, 2f, 1f);
            // The scale tween, not the move, carries the OnComplete callback that drives the rest
            // of the chain.
            m_CSMStarIcon[0].transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.InCubic).OnComplete(OnStarFlyIn);
            Project2App.PlaySoundEffectOneShotByGUID(20230);
            // Background effect chosen by star count, one-based: two stars activate entry 1.
            m_SummaryBgEffect[m_CombatData.starCounter - 1].SetActive(true);
        }
        else
        {
            // On a loss the mood menu is shown here, because OnStarFlyEnd never runs on this path.
            ShowMoodMenu();
        }
        m_CSMPercentText.text = m_CombatData.gotedPercent.ToString() + "%";
        m_CSMPercentText.color = new Color(1f, 1f, 1f, 0f);
        m_CSMPercentText.gameObject.SetActive(false);
        // The points panel, icon and texts copy the percent text's transparent white so they all
        // fade in together.
        m_CSMPVPPointPanel.color = m_CSMPercentText.color;
        m_CSMPVPPointIcon.m_iconSprite.color = m_CSMPercentText.color;
        m_CSMPVPPointText.color = m_CSMPercentText.color;
        m_CSMGetPVPPointText.color = m_CSMPercentText.color;
        // The default gain colour is a green gradient. The zero and negative branches below
        // replace it with grey or red.
        m_CSMGetPVPPointText.colorGradient = new VertexGradient(new Color32(50, 216, 0, 255), new Color32(50, 216, 0, 255), new Color32(0, 106, 5, 255), new Color32(0, 106, 5, 255));
        // Event combats also pass this check, which is why the Event case below hides the panel
        // again.
        if (m_CombatData.mode != ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
        {
            m_CSMPVPPointPanel.gameObject.SetActive(true);
        }
        switch (m_CombatData.combatMode)
        {
        case ENUM_CombatSysType.ENUM_CombatSys_Pve:
            // PVE gives one point only for a win on a level whose stored score is still zero. A
            // level already scored, or a loss, shows a greyed "+0".
            if (Project2App.instance.combatManager.PveLevelData.score > 0 || m_CombatData.starCounter == 0)
            {
                m_CSMGetPVPPointText.text = "+0";
                m_CSMGetPVPPointText.colorGradient = new VertexGradient(new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(157, 157, 157, 255), new Color32(157, 157, 157, 255));
            }
            else
            {
                m_CSMGetPVPPointText.text = "+1";
            }
            break;
        case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
            {
                int tmpExp = 0;
                int tmpExp2 = 0;
                // CalPvpExp takes the stars, percent and both sides' pvpExp and writes the offense
                // gain into tmpExp. Only tmpExp is used here.
                Project2App.instance.combatManager.CalPvpExp(m_CombatData.starCounter, m_CombatData.gotedPercent, Project2App.instance.combatManager.OffenseSideRoleData.baseRoleData.pvpExp, Project2App.instance.combatManager.DefenseSideRoleData.baseRoleData.pvpExp, ref tmpExp, ref tmpExp2);
                if (tmpExp > 0)
                {
                    m_CSMGetPVPPointText.text = "+" + tmpExp;
                }
                else if (tmpExp == 0)
                {
                    m_CSMGetPVPPointText.text = "+0";
                    m_CSMGetPVPPointText.colorGradient = new VertexGradient(new Color32(255, 255, 255, 255), new Color32(255, 255, 255, 255), new Color32(157, 157, 157, 255), new Color32(157, 157, 157, 255));
                }
                else
                {
                    // Negative values already carry their minus sign, so no prefix is added; -3
                    // shows as "-3" in red.
                    m_CSMGetPVPPointText.text = tmpExp.ToString();
                    m_CSMGetPVPPointText.colorGradient = new VertexGradient(new Color32(255, 70, 39, 255), new Color32(255, 70, 39, 255), new Color32(193, 18, 0, 255), new Color32(193, 18, 0, 255));
                }
                break;
            }
        case ENUM_CombatSysType.ENUM_CombatSys_Event:
            m_CSMPVPPointPanel.gameObject.SetActive(false);
            break;
        }
        // Both counters are parsed back from their label text, so every branch above must leave a
        // plain integer in them ("+5" and "-3" parse, "12,000" does not). In Event mode the panel
        // is hidden and the parse is skipped.
        if (m_CombatData.combatMode != ENUM_CombatSysType.ENUM_CombatSys_Event)
        {
            int oldPvpPoint = System.Convert.ToInt32(m_CSMPVPPointText.text);
            int newPvpPoint = oldPvpPoint + System.Convert.ToInt32(m_CSMGetPVPPointText.text);
            m_CSMPVPPointIcon.SetSpriteByExp(newPvpPoint);
            // The old and new totals are mapped to trophy tiers. m_NewPvpLv and m_NewPvpPoint are
            // only written when the tier rises, and OnStarFlyEnd then schedules the rank-up panel.
            int oldTrophyIndex = WelriNia.GetTrophyIndex(oldPvpPoint);
            int newTrophyIndex = WelriNia.GetTrophyIndex(newPvpPoint);
            if (newTrophyIndex > oldTrophyIndex)
            {
                m_NewPvpLv = newTrophyIndex;
                m_NewPvpPoint = newPvpPoint;
            }
        }
        // Fills one int list for the troop strip, god powers first, then sent troops.
        List<SentTroops> sentTroops = Project2App.instance.combatManager.GetSentTroops();
        List<int> list = new List<int>();
        for (int i = 0; i < Project2App.instance.combatManager.UsedGodPower.Count; i++)
        {
            // Each god power guid gets 10000 added so both kinds can share the list; guid 12
            // becomes 10012.
            list.Add(10000 + Project2App.instance.combatManager.UsedGodPower[i].guid);
        }
        for (int j = 0; j < sentTroops.Count; j++)
        {
            list.Add(sentTroops[j].guid);
        }
        m_CSMSandTroopsList.m_DisplayData = list;
        m_CSMSandTroopsList.UpdateListGraphics();
        m_CSMSandTroopsList.RefreshAllListObject();
        // The total count is framed by two localized strings looked up by ID.
        m_CSMTotalSandTroopsText.text = GameDataDB.StrID(5105) + Project2App.instance.combatManager.SentTroopsCount + GameDataDB.StrID(5106);
        // The resource caption is chosen by the win/loss result.
        if (m_CombatData.starCounter == 0)
        {
            m_CSMResourceSummaryCaption.text = GameDataDB.StrID(5111);
        }
        else
        {
            m_CSMResourceSummaryCaption.text = GameDataDB.StrID(5108);
        }
        m_CSMGotGoldNumberText.text = "x" + string.Format("{0:N0}", m_CombatData.gotedGold);
        m_CSMGotGoldProgressBar.Value = 0f;
        // Each resource bar is reset to 0 and then tweened linearly over 1 s to gained/available.
        // For example, 300 of 1200 gold ends at 0.25.
        DOTween.To(() => m_CSMGotGoldProgressBar.Value, delegate(float x)
        {
            m_CSMGotGoldProgressBar.Value = x;
        }, (float)m_CombatData.gotedGold / m_CombatData.resGold, 1f).SetEase(Ease.Linear);
        m_CSMGotSPNumberText.text = "x" + string.Format("{0:N0}", m_CombatData.gotedSP);
        m_CSMGotSPProgressBar.Value = 0f;
        DOTween.To(() => m_CSMGotSPProgressBar.Value, delegate(float x)
        {
            m_CSMGotSPProgressBar.Value = x;
        }, (float)m_CombatData.gotedSP / m_CombatData.resSP, 1f).SetEase(Ease.Linear);
        // The defense side's first building sets the level that offsets the PVE and PVP gift-box
        // IDs.
        S_Unit_Tmp data = GameDataDB.UnitDB.GetData(Project2App.instance.combatManager.DefenseSideRoleData.buildingData[0].tmpID);
        int level = data.Level;
        int[] bonusBoxIDs = new int[3];
        int[] bonusBoxCounts = new int[3];
        // Each of the three bonus types maps to a gift-box template ID only when its count is
        // positive. Otherwise the ID and count stay 0 and the loop below skips that type.
        if (Project2App.instance.combatManager.GotedAttackBonus.type1 > 0)
        {
            switch (m_CombatData.combatMode)
            {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                // The ID is the mode's start ID plus level minus one, so a level 3 building uses
                // the start ID plus 2.
                bonusBoxIDs[0] = GameDefine.TMP_GIFTBOX_PVETYPE1_STARTID + level - 1;
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                bonusBoxIDs[0] = GameDefine.TMP_GIFTBOX_PVPTYPE1_STARTID + level - 1;
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                bonusBoxIDs[0] = GetEventGifBoxGuid(m_EventTemplete, 0);
                break;
            }
            bonusBoxCounts[0] = Project2App.instance.combatManager.GotedAttackBonus.type1;
        }
        if (Project2App.instance.combatManager.GotedAttackBonus.type2 > 0)
        {
            switch (m_CombatData.combatMode)
            {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                bonusBoxIDs[1] = GameDefine.TMP_GIFTBOX_PVETYPE2_STARTID + level - 1;
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                bonusBoxIDs[1] = GameDefine.TMP_GIFTBOX_PVPTYPE2_STARTID + level - 1;
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                bonusBoxIDs[1] = GetEventGifBoxGuid(m_EventTemplete, 1);
                break;
            }
            bonusBoxCounts[1] = Project2App.instance.combatManager.GotedAttackBonus.type2;
        }
        if (Project2App.instance.combatManager.GotedAttackBonus.type3 > 0)
        {
            switch (m_CombatData.combatMode)
            {
            case ENUM_CombatSysType.ENUM_CombatSys_Pve:
                bonusBoxIDs[2] = GameDefine.TMP_GIFTBOX_PVETYPE3_STARTID + level - 1;
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Pvp:
                bonusBoxIDs[2] = GameDefine.TMP_GIFTBOX_PVPTYPE3_STARTID + level - 1;
                break;
            case ENUM_CombatSysType.ENUM_CombatSys_Event:
                bonusBoxIDs[2] = GetEventGifBoxGuid(m_EventTemplete, 2);
                break;
            }
            bonusBoxCounts[2] = Project2App.instance.combatManager.GotedAttackBonus.type3;
        }
        // itemSlot packs the non-currency rewards into the leading display slots. If type 1 is
        // gold and types 2 and 3 are items, those items fill slots 0 and 1.
        int itemSlot = 0;
        for (int k = 0; k < 3; k++)
        {
            // Resetting fragment k is enough for the slot written below, because itemSlot never
            // exceeds k and that fragment has already been hidden in this pass.
            m_CSMFragment[k].gameObject.SetActive(false);
            if (bonusBoxCounts[k] <= 0)
            {
                continue;
            }
            S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(bonusBoxIDs[k]);
            // Only the box's first gift is inspected. Gold and SP bonuses take no slot; their
            // totals go into m_GotedBonusGold or m_GotedBonusSP as box count times gift count.
            if (giftBox.Gifts[0].Type == ENUM_GiftType.ENUM_GiftType_Gold)
            {
                m_CSMGotGoldNumberText.ForceMeshUpdate();
                m_GotedBonusGold = bonusBoxCounts[k] * giftBox.Gifts[0].Count;
                continue;
            }
            if (giftBox.Gifts[0].Type == ENUM_GiftType.ENUM_GiftType_SP)
            {
                m_CSMGotSPNumberText.ForceMeshUpdate();
                m_GotedBonusSP = bonusBoxCounts[k] * giftBox.Gifts[0].Count;
                continue;
            }
            // After a win the slot's icon renderer and amount text start hidden, and the amount is
            // prepared as box count times gift count.
            if (m_CombatData.starCounter > 0)
            {
                m_CSMBonusIcon[itemSlot].GetComponent<Renderer>().enabled = false;
                m_CSMBonusNumberText[itemSlot].gameObject.SetActive(false);
                m_CSMBonusNumberText[itemSlot].text = "x" + string.Format("{0:N0}", bonusBoxCounts[k] * giftBox.Gifts[0].Count);
            }
            m_CSMTreasureBoxItemEffect[itemSlot].gameObject.SetActive(true);
            switch (giftBox.Gifts[0].Type)
            {
            case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                m_CSMBonusIcon[itemSlot].SetSprite("Icon_ItemMallPoint_new");
                m_CSMTreasureBoxItemIcon[itemSlot].SetSprite("Icon_ItemMallPoint_new");
                break;
            case ENUM_GiftType.ENUM_GiftType_GachaTicket:
                m_CSMBonusIcon[itemSlot].SetSprite("Icon_Ticket_new");
                m_CSMTreasureBoxItemIcon[itemSlot].SetSprite("Icon_Ticket_new");
                break;
            case ENUM_GiftType.ENUM_GiftType_Item:
            {
                S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(giftBox.Gifts[0].ID);
                tk2dSpriteCollectionData tk2dUIItemMallCollection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>("ItemMallUIIconCollection");
                // A positive CitizenGUID draws the icon through SpriteHelper at full scale and
                // shows the fragment marker. Otherwise the item-mall icon is drawn at half scale
                // without the marker.
                if (giftBox.CitizenGUID > 0)
                {
                    SpriteHelper.SetGiftIconSprite(m_CSMBonusIcon[itemSlot], null, giftBox.Gifts[0].Type, giftBox.Gifts[0].ID, giftBox.CitizenGUID);
                    SpriteHelper.SetGiftIconSprite(m_CSMTreasureBoxItemIcon[itemSlot], null, giftBox.Gifts[0].Type, giftBox.Gifts[0].ID, giftBox.CitizenGUID);
                    m_CSMFragment[itemSlot].gameObject.SetActive(true);
                    m_CSMBonusIcon[itemSlot].gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    m_CSMBonusIcon[itemSlot].SetSprite(tk2dUIItemMallCollection, itemMallData.IconResID);
                    m_CSMTreasureBoxItemIcon[itemSlot].SetSprite(tk2dUIItemMallCollection, itemMallData.IconResID);
                    m_CSMFragment[itemSlot].gameObject.SetActive(false);
                    m_CSMBonusIcon[itemSlot].scale = new Vector3(0.5f, 0.5f, 1f);
                }
                // The treasure-box copy of the icon is half scale in both cases.
                m_CSMTreasureBoxItemIcon[itemSlot].scale = new Vector3(0.5f, 0.5f, 1f);
                break;
            }
            case ENUM_GiftType.ENUM_GiftType_EP_STR:
                m_CSMBonusIcon[itemSlot].SetSprite("Icon_StarChip0");
                m_CSMTreasureBoxItemIcon[itemSlot].SetSprite("Icon_StarChip0");
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                m_CSMBonusIcon[itemSlot].SetSprite("Icon_StarChip1");
                m_CSMTreasureBoxItemIcon[itemSlot].SetSprite("Icon_StarChip1");
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_INT:
                m_CSMBonusIcon[itemSlot].SetSprite("Icon_StarChip2");
                m_CSMTreasureBoxItemIcon[itemSlot].SetSprite("Icon_StarChip2");
                break;
            case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                m_CSMBonusIcon[itemSlot].SetSprite("Icon_StarChip3");
                m_CSMTreasureBoxItemIcon[itemSlot].SetSprite("Icon_StarChip3");
                break;
            }
            itemSlot++;
        }
        // A loss has no star chain to finish the screen, so the result info fades in and the
        // buttons are enabled immediately.
        if (m_CombatData.starCounter == 0)
        {
            FadeInCSMWinLoseInfo();
            EnableCSMButton();
        }
    }

    /// <summary>
    /// The ID is the event start ID plus ten times the event GUID plus the order. For example, GUID
    /// 7 and order 1 give the start ID plus 71. Challenge events use GetChallengeGUID instead.
    /// IsChallenge comes from the argument, while the GUID comes from m_EventTemplete, and the
    /// callers here pass that same template.
    /// </summary>
    private int GetEventGifBoxGuid(S_Event_Tmp eventTmp, int order)
    {
        int result = ((eventTmp.IsChallenge != 1) ? (GameDefine.TMP_GIFTBOX_EVENT_STARTID + m_EventTemplete.GUID * 10 + order) : (GameDefine.TMP_GIFTBOX_EVENT_STARTID + m_EventTemplete.GetChallengeGUID() * 10 + order));

        return result;
    }
    
    /// <summary>
    /// Runs when a star's scale tween ends. It lights that star's effect, then either waits 0.5 s
    /// for the next star or, after the last one, fades in the result info and waits 0.5 s for
    /// OnStarFlyEnd. With two stars: index 0 lands and the counter becomes 1, FlyInNextStar runs;
    /// index 1 lands, the counter becomes 2 and the chain ends.
    /// </summary>
    private void OnStarFlyIn()
    {
        m_CSMStarIconEffect[m_StarFliedIn].SetActive(true);
        m_StarFliedIn++;
        if (m_StarFliedIn < m_CombatData.starCounter)
        {
            // Invoke looks the method up by its string name, so renaming FlyInNextStar or
            // OnStarFlyEnd breaks the chain without a compile error.
            Invoke("FlyInNextStar", 0.5f);
        }
        else
        {
            Invoke("OnStarFlyEnd", 0.5f);
            FadeInCSMWinLoseInfo();
        }
    }

    /// <summary>
    /// Fades the percent text, result picture and every points element from their transparent start
    /// to opaque white over 0.33 s. It runs exactly once on each path: from the last star on a win,
    /// or directly on a loss.
    /// </summary>
    private void FadeInCSMWinLoseInfo()
    {
        m_CSMPercentText.gameObject.SetActive(true);
        DOTween.To(() => m_CSMPercentText.color, delegate(Color x)
        {
            m_CSMPercentText.color = x;
        }, new Color(1f, 1f, 1f, 1f), 0.33f).SetEase(Ease.OutCubic);
        DOTween.To(() => m_CSMLoseWinPic.color, delegate(Color x)
        {
            m_CSMLoseWinPic.color = x;
        }, new Color(1f, 1f, 1f, 1f), 0.33f).SetEase(Ease.OutCubic);
        DOTween.To(() => m_CSMPVPPointPanel.color, delegate(Color x)
        {
            m_CSMPVPPointPanel.color = x;
        }, new Color(1f, 1f, 1f, 1f), 0.33f).SetEase(Ease.OutCubic);
        DOTween.To(() => m_CSMPVPPointIcon.m_iconSprite.color, delegate(Color x)
        {
            m_CSMPVPPointIcon.m_iconSprite.color = x;
        }, new Color(1f, 1f, 1f, 1f), 0.33f).SetEase(Ease.OutCubic);
        DOTween.To(() => m_CSMPVPPointText.color, delegate(Color x)
        {
            m_CSMPVPPointText.color = x;
        }, new Color(1f, 1f, 1f, 1f), 0.33f).SetEase(Ease.OutCubic);
        DOTween.To(() => m_CSMGetPVPPointText.color, delegate(Color x)
        {
            m_CSMGetPVPPointText.color = x;
        }, new Color(1f, 1f, 1f, 1f), 0.33f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// Launches the star at m_StarFliedIn with the same double-size shrink and OnComplete hook as
    /// the first star. The guard stops the chain when the count has been reached.
    /// </summary>
    private void FlyInNextStar()
    {
        if (m_StarFliedIn < m_CombatData.starCounter)
        {
            m_CSMStarIcon[m_StarFliedIn].gameObject.SetActive(true);
            m_CSMStarIcon[m_StarFliedIn].transform.localScale = new Vector3(2f, 2f, 1f);
            m_CSMStarIcon[m_StarFliedIn].transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.InCubic).OnComplete(OnStarFlyIn);
            // Star 1 drops straight down from 200 units above and star 2 comes from the upper
            // right. Each has its own sound. Only indices 1 and 2 get a move; any other index
            // would only scale.
            switch (m_StarFliedIn)
            {
            case 1:
                m_CSMStarIcon[m_StarFliedIn].transform.localPosition = new Vector3(m_CSMStarIcon[m_StarFliedIn].transform.localPosition.x, m_CSMStarIcon[m_StarFliedIn].transform.localPosition.y + 200f, m_CSMStarIcon[m_StarFliedIn].transform.localPosition.z);
                m_CSMStarIcon[m_StarFliedIn].transform.DOMove(new Vector3(m_CSMStarIcon[m_StarFliedIn].transform.position.x, m_CSMStarIcon[m_StarFliedIn].transform.position.y - 200f, m_CSMStarIcon[m_StarFliedIn].transform.position.z), 0.2f).SetEase(Ease.InCubic);
                Project2App.PlaySoundEffectOneShotByGUID(20231);
                break;
            case 2:
                m_CSMStarIcon[m_StarFliedIn].transform.localPosition = new Vector3(m_CSMStarIcon[m_StarFliedIn].transform.localPosition.x + 150f, m_CSMStarIcon[m_StarFliedIn].transform.localPosition.y + 200f, m_CSMStarIcon[m_StarFliedIn].transform.localPosition.z);
                m_CSMStarIcon[m_StarFliedIn].transform.DOMove(new Vector3(m_CSMStarIcon[m_StarFliedIn].transform.position.x - 150f, m_CSMStarIcon[m_StarFliedIn].transform.position.y - 200f, m_CSMStarIcon[m_StarFliedIn].transform.position.z), 0.2f).SetEase(Ease.InCubic);
                Project2App.PlaySoundEffectOneShotByGUID(20232);
                break;
            }
        }
    }

    /// <summary>
    /// Ends the win sequence. Open bonuses show the treasure-box effect and set m_IsWaitForBoxOpen
    /// without enabling the buttons here. A trophy rise shows the rank panel after 2 s and enables
    /// the buttons after 5 s. Otherwise the buttons are enabled at once.
    /// </summary>
    private void OnStarFlyEnd()
    {
        if (m_CombatData.starCounter > 0)
        {
            Project2App.instance.PlayBGMusicByGUID(10023);
        }
        if (Project2App.instance.combatManager.GotedAttackBonus.type1 > 0 || Project2App.instance.combatManager.GotedAttackBonus.type2 > 0 || Project2App.instance.combatManager.GotedAttackBonus.type3 > 0)
        {
            m_CSMTreasureBoxEffect.SetActive(true);
            m_CSMTreasureBoxEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
            m_CSMTreasureBoxEffect.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.InCubic);
            m_IsWaitForBoxOpen = true;
        }
        else if (m_NewPvpLv > 0)
        {
            Invoke("ShowRankUpgradePanel", 2f);
            Invoke("EnableCSMButton", 5f);
        }
        else
        {
            EnableCSMButton();
        }
        // The mood menu follows in every case here, matching the loss path, which calls it from
        // ShowCombatSummaryMenu.
        ShowMoodMenu();
    }
}
