/*
 * Extends the role data base class with queries and in-place recalculations over the role's
 * buildings, citizens, traps, items, god-power runes, PVE progress and account flags. Most methods
 * look up a stored record by key, resolve its template through the GameDataDB tables, and then
 * either return a derived number or write results back into shared collections such as
 * tempBuildingData and tempCitizenData. Attribute setup runs in two stages: a table stage copies
 * template values, then a final stage derives working values from it, and the building and citizen
 * battle formulas read the final stage. Time checks compare against UTC now plus
 * Project2App.instance.CorrectionTime, and 1970-01-01 serves as the unset marker for DateTime
 * fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Linq;
using Robot;

// 擴充RoleData的類別函數集
public class C_RoleDataEx : S_RoleData
{
    // -------------
    // Data Function
    // -------------
    // 回傳商城點數(付費+免費)
    public int GetItemMallPoint()
    {
        // The two stored balances are added as they are, with no clamping.
        return baseRoleData.itemMallPointP + baseRoleData.itemMallPointG;
    }

    //
    // 建築物相關
    //
    /// <summary>取得建築物的等級 (0:Fail)</summary> 
    public int GetBuildingLv(S_BuildingData pBuilding)
    {
        // A null building and a template missing from UnitDB both return 0, the value the summary
        // marks as failure.
        if (null == pBuilding)
            return 0;

        S_Unit_Tmp pTmp = GameDataDB.UnitDB.GetData(pBuilding.tmpID);
        if (null == pTmp)
            return 0;

        int iLV     = pTmp.Level;

        // An upgrading building's tmpID is treated as one level ahead of the level in effect, so
        // one is subtracted: template Level 5 in the Upgrade state reports 4. SetBuildAttr_Table
        // applies the same shift by stepping tmpID back by one.
        if (pBuilding.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            iLV -= 1;

        return iLV;
    }

    /// <summary>取得城堡的等級</summary> 
    public int GetCastleLv()
    {
        return GetBuildingLv( GetBuildingData_Castle() );
    }

    /// <summary>取得市民強化的等級上限</summary> 
    public int GetCitizenIntensifyLvLimitation()
    {
        // The castle level comes through GetBuildingLv, so an upgrading castle counts at its level
        // before the upgrade.
        return GetCitizenIntensifyLvLimitationWithLv( GetBuildingLv( GetBuildingData_Castle() ) );
    }

    /// <summary>取得市民強化的等級上限 (依詢問等級為準)</summary> 
    public int GetCitizenIntensifyLvLimitationWithLv(int Lv)
    {
        // Linear cap: level 0 gives 10 and level 3 gives 25, with each castle level adding 5.
        return Lv * 5 + 10;
    }

    /// <summary>取得兵營的等級</summary> 
    public int GetBarrackLv()
    {
        // The barrack and guild levels use the first building whose template type matches. A
        // missing building makes GetBuildingLv return 0.
        return GetBuildingLv(GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Barrack));
    }

    /// <summary>取得公會的等級</summary> 
    public int GetGuildLv()
    {
        return GetBuildingLv(GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild));
    }

    /// <summary>取得城堡資料</summary> 
    public S_BuildingData GetBuildingData_Castle()
    {
        // Key 0 of buildingData is taken to be the castle and key 1 the teleport, and nothing
        // checks their template type. GetResourceMaxNow and CheckSpaceExpand rely on key 0 for
        // castle expansion data.
        return buildingData[0];
    }

    /// <summary>取得傳送陣資料</summary> 
    public S_BuildingData GetBuildingData_Teleport()
    {
        return buildingData[1];
    }

    /// <summary>根據指定類型取得功能性建築(不能用在鄰境,因為有兩個)</summary> 
    public S_BuildingData GetFunctionBuildingData(ENUM_UnitType type)
    {
        // Non-functional types return null before any scan, so asking for a Citadel or a defence
        // tower here yields nothing even if one exists.
        if (false == IsFunctionBuildingUnit(type))
            return null;

        // Linear scan in buildingData's enumeration order. The first building whose template Type
        // matches is returned, and records with a missing template are skipped.
        foreach (KeyValuePair<int, S_BuildingData> pair in buildingData)
        {
            S_Unit_Tmp pTmp = GameDataDB.UnitDB.GetData(pair.Value.tmpID);
            if (null != pTmp && pTmp.Type == type)
                return pair.Value;
        }

        return null;
    }

    /// <summary>
    /// 根據CombatDBID取得結算紀錄的防守資料
    /// </summary>
    /// <param name="combatDBID"></param>
    /// <returns></returns>
    public S_CombatHistory GetCombatHistoryDef_ByCombatDBID(ulong combatDBID)
    {
        // Linear search of the defence history by combatDBID. The first match wins, and null means
        // no match.
        foreach (KeyValuePair<int, S_CombatHistory> pair in combatHistoryDef)
        {
            if (pair.Value.combatDBID == combatDBID)
                return pair.Value;
        }

        return null; 
    }

    /// <summary>
    /// 根據ItemDBFID取得道具資料
    /// </summary>
    /// <param name="itemDBFID">道具DBFID</param>
    /// <returns>S_ItemData</returns>
    public S_ItemData GetItemData_ByItemDBFID(int itemDBFID)
    {
        foreach (KeyValuePair<int, S_ItemData> pair in itemData)
        {
            // The stored DBFID is cast to long before it is compared with the int argument. The
            // first matching slot is returned.
            if ((long)pair.Value.itemDBFID == itemDBFID)
                return pair.Value;
        }

        return null;
    }

    /// <summary>
    /// 根據pos取得PVE關卡資料
    /// </summary>
    /// <param name="pos">位置</param>
    /// <returns>S_PveLevelData</returns>
    public S_PveLevelData GetPveLevelData_ByPos(int pos)
    {
        // Keyed by level position. A position without stored data returns null, which
        // CheckPveOpenCondition and CheckCond_PveUpgradeHardLv treat as not cleared.
        if (false == pveLevelData.ContainsKey(pos))
            return null;
        else
            return pveLevelData[pos];
    }

    /// <summary>
    /// 根據pos取得神力符文資料
    /// </summary>
    /// <param name="pos">位置</param>
    /// <param name="eventTmp">活動模板</param>
    /// <returns>S_GodPower</returns>
    public S_GodPower GetGodPower_ByPos(int pos, S_Event_Tmp eventTmp = null)
    {
        bool isChallengeMode = false;
        // Challenge mode applies only when an event template is passed and its IsChallenge equals
        // 1. Any other value, or no template, falls back to the role's own rune list.
        if (null != eventTmp && 1 == eventTmp.IsChallenge)
            isChallengeMode = true;

        if (true == isChallengeMode)
        {
            // In challenge mode the runes come from the event template's challengeGodPower list
            // instead of the role, indexed by the same position.
            if (pos >= eventTmp.challengeGodPower.Count)
                return null;
            return eventTmp.challengeGodPower[pos];
        }
        else
        {
            // An out-of-range position returns null instead of indexing the list.
            if (pos < 0 || pos >= godPower.Count)
                return null;
            return godPower[pos];
        }
    }

    /// <summary>
    /// 根據pos取得PVP騎士資料
    /// </summary>
    /// <param name="pos">位置</param>
    /// <returns>S_PvpRivalData</returns>
    public S_PvpRivalData GetPvpRivalData_ByPos(int pos)
    {
        if (pos < 0 || pos >= pvpRivalData.Count)
            return null;
        return pvpRivalData[pos];
    }

    /// <summary>Bootstrap用方法, 重置特殊建築物記錄的時間)</summary>
    public void ResetBizData(int guid)
    {
        // A building is changed only when its template type passes IsBizBuildingUnit and its state
        // is Disable or Normal. Every other case returns without a change.
        S_BuildingData pBuilding = buildingData[guid];
        if (null == pBuilding)
            return;

        S_Unit_Tmp pTmp = GameDataDB.UnitDB.GetData(pBuilding.tmpID);
        if (null == pTmp)
            return;

        // 不是特殊建築物
        if (false == IsBizBuildingUnit(pTmp.Type))
            return;

        // BuildingState_None和BuildingState_Upgrade, 不再繼續計算 
        if (ENUM_BuildingState.ENUM_BuildingState_None == pBuilding.state || ENUM_BuildingState.ENUM_BuildingState_Upgrade == pBuilding.state)
            return;

        if (ENUM_BuildingState.ENUM_BuildingState_Disable == pBuilding.state)
        {
            // A disabled building gets the 1970-01-01 marker, the same value used elsewhere for an
            // unset time.
            pBuilding.business.startTime = new DateTime(1970,1,1);
        }
        else if (ENUM_BuildingState.ENUM_BuildingState_Normal == pBuilding.state)
        {
            // A normal building restarts its business timer at the corrected time, UTC now plus
            // CorrectionTime, the same clock every time check in this class uses.
            pBuilding.business.startTime = DateTime.UtcNow;
            pBuilding.business.startTime = pBuilding.business.startTime.Add(Project2App.instance.CorrectionTime);
        }
    }

    /// <summary>設置特殊建築物的地點等級</summary>
    public void SetupBizLocationLv(S_BuildingData pBuilding)
    {
        // Stores the highest map location level found under the building's footprint into its temp
        // record. This needs a temp record, a Biz-type template and the Normal state; otherwise
        // nothing is written.
        if (null == pBuilding)
            return;

        S_TempBuildingData pTempBuilding = null;
        tempBuildingData.TryGetValue(pBuilding.guid, out pTempBuilding);
        if (null == pTempBuilding)
            return;

        S_Unit_Tmp pTmp = GameDataDB.UnitDB.GetData(pBuilding.tmpID);

        if (null == pTmp)
            return;

        if (false == IsBizBuildingUnit(pTmp.Type))
            return;

        if (pBuilding.state != ENUM_BuildingState.ENUM_BuildingState_Normal)
            return;

        // (長,寬)=(1,1) => Up(1) Down(1), Left(0) Right(0)
        // (長,寬)=(2,2) => Up(1) Down(2), Left(0) Right(1)
        // (長,寬)=(3,3) => Up(1) Down(3), Left(0) Right(2)
        // (長,寬)=(4,4) => Up(1) Down(4), Left(0) Right(3)
        // Up(1) = 公式中的-1
        // Down(SpaceX, SpaceY) = pBuilding.x / pBuilding.y
        // Left(SpaceX, SpaceY) = (pBuilding.x - pTmp.spaceX) + 1
        // Right(SpaceX, SpaceY) = (pBuilding.x - pTmp.spaceX) + (SpaceX-1) + 1

        int iX1 = pBuilding.x - pTmp.SpaceX + 1;
        // (x, y) is the footprint's bottom-right cell, and the area extends SpaceX-1 cells left
        // and SpaceY-1 cells up. For example, x=10, y=12 with a 2x2 template scans x 9..10 and y
        // 11..12.
        int iY1 = pBuilding.y - pTmp.SpaceY + 1;
        int iX2 = pBuilding.x;
        int iY2 = pBuilding.y;
        int Lv = 0;
        int iY = 0;
        for (int iX = iX1; iX <= iX2; iX++)
        {
            for (int iY_Pos = iY1; iY_Pos <= iY2; iY_Pos++)
            {
                // Location levels are stored per column: the MapLocationLvDB row is keyed by X,
                // and its Y array holds one value per row. Columns with no row are skipped.
                S_MapLocationLv_Tmp pLvTmp = GameDataDB.MapLocationLvDB.GetData(iX);
                if (null == pLvTmp) continue;

                // 區域的Y偏移量計算 (在Citadel上, 實際表格位置不變)
                iY = iY_Pos - (baseRoleData.mapExpandLv - 1) * 2;

                // The Y index is shifted down by 2 for every map expansion level above 1, so with
                // mapExpandLv 2, row 11 reads Y[9]. Indices outside 0..63 are ignored, which
                // leaves Lv at 0 when nothing matches, and the result is capped at 5 before it is
                // stored.
                if (iY >= 0 && iY < 64 && pLvTmp.Y[iY] > Lv)
                    Lv = pLvTmp.Y[iY];
            }
        }

        // 最高等級 = 5
        pTempBuilding.locationLv = Math.Min(Lv, 5);
    }

    /// <summary>計算並取得特殊建築物的地點等級 (目前取代客務列表中的功能)</summary>
    public int GetBizLocationLv(int posX, int posY, int tmpID)
    {
        // Same footprint scan as SetupBizLocationLv, but for any position and template, with no
        // placed building needed. It returns -1 only for an unknown template and otherwise a value
        // in 0..5.
        S_Unit_Tmp pTmp = GameDataDB.UnitDB.GetData(tmpID);
        if (null == pTmp)
            return -1;

        int iX1 = posX - pTmp.SpaceX + 1;
        int iY1 = posY - pTmp.SpaceY + 1;
        int iX2 = posX;
        int iY2 = posY;
        int Lv = 0;
        int iY = 0;
        for (int iX = iX1; iX <= iX2; iX++)
        {
            for (int iY_Pos = iY1; iY_Pos <= iY2; iY_Pos++)
            {
                S_MapLocationLv_Tmp pLvTmp = GameDataDB.MapLocationLvDB.GetData(iX);
                if (null == pLvTmp) continue;

                // 區域的Y偏移量計算 (在Citadel上, 實際表格位置不變)
                iY = iY_Pos - (baseRoleData.mapExpandLv - 1) * 2;

                if (iY >= 0 && iY < 64 && pLvTmp.Y[iY] > Lv)
                    Lv = pLvTmp.Y[iY];
            }
        }

        // 最高等級 = 5
        return Math.Min(Lv, 5);
    }

    //
    // 建築物屬性相關 
    //
    //

    /// <summary>依據難度調整建築物模板GUID (找出血量達到目標值的等級)</summary>
    /// <param name="type">PVE/Event</param>
    /// <param name="orgTmp">原始Tmp</param>
    /// <returns>調整後的GUID</returns>
    public int GetNewBuildingGUID_RefByHardLv(ENUM_AccountType type, S_Unit_Tmp orgTmp)
    {
        // Finds the level in the same building line whose MaxHP first reaches the
        // difficulty-scaled target. Returns 0 for a null template, and the original GUID when the
        // difficulty level is 0 or less or the PVE or event template is missing.
        if( null ==  orgTmp )
            return 0;

        int baseRate = 0; // 基礎數據
        int basePara = 0; // 額外數據
        int hardLv   = 0;

        if (ENUM_AccountType.ENUM_AccountType_PVE == type)
        {
            // PVE difficulty and its rates come from this object's tempRoleData and from the PVE
            // template selected by pveTmpID.
            hardLv = tempRoleData.pveHardLv;
            if( 0 >= hardLv )
            {
                return orgTmp.GUID;
            }

            S_Pve_Tmp pvpTmp = GameDataDB.PveDB.GetData(tempRoleData.pveTmpID);
            if (null == pvpTmp)
            {
                return orgTmp.GUID;
            }

            baseRate = pvpTmp.HardRate;
            basePara = pvpTmp.ParamBuilding;
        }
        else if( ENUM_AccountType.ENUM_AccountType_Event == type)
        {
            // Event difficulty is read from the role data held by Project2App.instance.roleSystem,
            // not from this object's tempRoleData.
            hardLv = Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventHardLv;
            if (0 >= hardLv)
            {
                return orgTmp.GUID;
            }

            S_Event_Tmp eventTmp = GetEventTmp();
            if (null == eventTmp)
            {
                return orgTmp.GUID;
            }

            baseRate = eventTmp.HardRate;
            basePara = eventTmp.ParamBuilding;
        }

        // HardRate is in thousandths. targetMaxHP = MaxHP * (1 + HardRate/1000 * hardLv) +
        // ParamBuilding * hardLv; for example MaxHP 1000, HardRate 100, ParamBuilding 50 and
        // hardLv 2 give 1000*1.2 + 100 = 1300. For account types other than PVE and Event, the
        // rates and hardLv stay 0, so the target equals the original MaxHP.
        float baseRateResult = ((float)(baseRate))/1000.0f;
        int targetMaxHP = 0;


        // 取出GUID和上限GUID
        int guid = orgTmp.GUID;
        int guidUpperBound = orgTmp.GUID;
        int currentLv = orgTmp.Level;
        // Levels of one building line are taken to sit at consecutive GUIDs, so the level-1 GUID
        // is GUID - Level + 1: GUID 105 at Level 5 gives 101.
        int lvLowerBound = guidUpperBound - currentLv + 1;

        // 算出可接受的目標HP值
        targetMaxHP = (int)(orgTmp.Attr.MaxHP * (1.0f + (baseRateResult * hardLv)) + (basePara * hardLv));

        // 把target目標Lv算出來
        for(int iSrcLv = currentLv; iSrcLv <= 20; iSrcLv++)
        {
            // Probes levels from the current one up to 20, starting at the original GUID. It stops
            // at the first template whose MaxHP meets the target. If a GUID has no template, it
            // steps back to the last existing level. If level 20 passes without a match, the
            // level-20 GUID is returned, and a template already above level 20 returns its own
            // GUID.
            guid = lvLowerBound + iSrcLv - 1;

            S_Unit_Tmp dstTmp = GameDataDB.UnitDB.GetData(guid);
            // 過界, 跳出
            if (null == dstTmp)
            {
                guid -= 1;
                break;
            }

            if (dstTmp.Attr.MaxHP >= targetMaxHP)
                break;
        }

        // 回傳
        return guid;
    }

    /// <summary>計算傳送陣+地點等級加成</summary>
    public static float CalLocationLvPlus(int telePortLv, int locationLv)
    {
        // A teleport or location level of 0 or less yields 0, and so does teleport level 1,
        // because the formula runs only above 1.
        if( 0 >= telePortLv || 0 >= locationLv )
        {
            return 0;
        }

        float result = 0;

        if( telePortLv > 1 )
        {
            // The bonus is 25, plus 5 per location level, plus 2.5 per teleport level above 20
            // (negative below 20), with a floor of 0. For example, teleport 20 with location 3
            // gives 40, and teleport 2 with location 1 gives 25+5-45 = -15, clamped to 0.
            result = 25 + (locationLv*5) + ((telePortLv-20) * 2.5f);
            if( result < 0 )
                result = 0;
        }

        return result; 
    }

    /// <summary>
    /// 取得市民的最大一般等級
    /// </summary>
    /// <param name="tmpID">市民模板ID</param>
    /// <returns></returns>
    public int GetCitizenMaxNormalLV(int tmpID)
    {
        // The normal level cap is 20 per star, clamped into 0..99: 3 stars give 60, and 5 stars
        // give 100, clamped to 99. An unknown template returns 0.
        int iResult = 0;

        S_Citizen_Tmp pTmp = GameDataDB.CitizenDB.GetData(tmpID);
        if (null == pTmp)
        {
            return iResult;
        }

        iResult = pTmp.StarLV * 20;
        iResult = Math.Min(iResult, 99);
        iResult = Math.Max(iResult, 0);

        return iResult;
    }

    /// <summary>
    /// 取得市民數量
    /// </summary>
    /// <returns>市民數量</returns>
    public int GetCitizenCount()
    {
        int iResult = 0;

        // Counts records whose tmpID is 0 or more. Entries with a negative tmpID are treated as
        // empty slots and are not counted.
        foreach (KeyValuePair<int, S_CitizenData> pair in citizenData)
        {
            if (pair.Value.tmpID >= 0)
                iResult++;
        }

        return iResult;
    }

    /// <summary>
    /// 取得市民剩餘空間
    /// </summary>
    /// <returns>市民剩餘空間</returns>
    public int GetCitizenRemainingSpace()
    {
        int iMaxSpace = GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen);
        int iCurValue = GetCitizenCount();

        // Goes negative if the stored count is above the current citizen cap.
        return iMaxSpace - iCurValue;
    }

    /// <summary>
    /// 計算市民品質
    /// </summary>
    /// <param name="randValue">隨機值:範圍20--20</param>
    /// <returns>市民品質</returns>
    public static int CalCitizenQuility(int randValue)
    {
        // Inclusive bands over -20..20. Any value outside that range returns 0.
        int iResult = 0;

        if (20 >= randValue && randValue >= 15) // 20~15
            iResult = (int)ENUM_CitizenQuility.ENUM_CitizenQuility_Special; 
        else if (14 >= randValue && randValue >= 7) // 14~7
            iResult = (int)ENUM_CitizenQuility.ENUM_CitizenQuility_Good;
        else if (6 >= randValue && randValue >= -6) // 6~-6
            iResult = (int)ENUM_CitizenQuility.ENUM_CitizenQuility_Normal;
        else if (-7 >= randValue && randValue >= -20) // -7~-20
            iResult = (int)ENUM_CitizenQuility.ENUM_CitizenQuility_Bad;

        return iResult;
    }

    /// <summary>
    /// 計算市民強化花費
    /// </summary>
    /// <param name="totalExp">市民經驗</param>
    /// <param name="targetCitizenNormalLV">市民的一般等級</param>
    /// <returns>強化花費</returns>
    public static int CalCitizenIntensifyCost(int totalExp, int targetCitizenNormalLV)
    {
        // 新公式 = 200 + 市民經驗 * 2 * (1+ 0.075*市民當前一般等級)
        return (int)( 200.0f + (totalExp * 2.0f * (1.0f + 0.075f * targetCitizenNormalLV)) );
    }

    /// <summary>
    /// 設定建築物屬性
    /// </summary>
    public void SetBuildAttr(int guid)
    {
        // The table stage runs before the final stage because the final stage copies table values.
        // In the other order, the final attributes would come from the previous template.
        S_BuildingData pBuilding = buildingData[guid];
        if (null == pBuilding)
            return;

        SetBuildAttr_Table(pBuilding);

        SetBuildAttr_Final(pBuilding);
    }

    /// <summary>
    /// 設定建築物屬性(Table資訊)
    /// </summary>
    public void SetBuildAttr_Table(S_BuildingData buildingData)
    {
        if (null == buildingData)
        {
            return;
        }

        int iTmpID = buildingData.tmpID;
        // An upgrading building is evaluated one template back, matching GetBuildingLv.
        if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            iTmpID--;
        }

        S_Unit_Tmp pTmp = GameDataDB.UnitDB.GetData(iTmpID);
        if (null == pTmp)
            return;
        
        // [PVE/EVENT需要依據難度算出來屬性再去算, 這裡取代手動調整數值]
        // 需要先檢查建築物Lv是否需要再調整, 調整完後再去做計算和數值設定
        if( accountData.accountType == ENUM_AccountType.ENUM_AccountType_PVE ||
            accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event )
        {
            // For PVE and event accounts the template may be raised to a harder level of the same
            // line. When that happens, tmpID is overwritten, so later lookups such as
            // CalFinalAttack_Building read the raised template too.
            int targetGUID = GetNewBuildingGUID_RefByHardLv(accountData.accountType, pTmp);
            if( targetGUID > pTmp.GUID )
            {
                pTmp = GameDataDB.UnitDB.GetData(targetGUID);
                if (null == pTmp)
                    return;

                buildingData.tmpID = targetGUID;
            }
        }

        // tempBuildingData must already hold a record for this guid. Only a null buildAttr inside
        // it is checked.
        S_BuildAttr pBuildAttr = tempBuildingData[buildingData.guid].buildAttr;
        if (null == pBuildAttr)
        {
            return;
        }    
        
        // Each template attribute is clamped to be non-negative as it is copied into the table
        // stage.
        pBuildAttr.table.MaxHP               = Math.Max(0, pTmp.Attr.MaxHP);
        pBuildAttr.table.Attack              = Math.Max(0, pTmp.Attr.Attack);
        pBuildAttr.table.Defense             = Math.Max(0, pTmp.Attr.Defense);
        pBuildAttr.table.PhysicalAtk_Per     = Math.Max(0, pTmp.Attr.PhysicalAtk_Per);
        pBuildAttr.table.MagicAtk_Per        = Math.Max(0, pTmp.Attr.MagicAtk_Per);
        pBuildAttr.table.AirAtk_Per          = Math.Max(0, pTmp.Attr.AirAtk_Per);
        pBuildAttr.table.GroundAtk_Per       = Math.Max(0, pTmp.Attr.GroundAtk_Per);
        pBuildAttr.table.PhysicalDef_Per     = Math.Max(0, pTmp.Attr.PhysicalDef_Per);
        pBuildAttr.table.MagicDef_Per        = Math.Max(0, pTmp.Attr.MagicDef_Per);
        pBuildAttr.table.AirDef_Per          = Math.Max(0, pTmp.Attr.AirDef_Per);
        pBuildAttr.table.GroundDef_Per       = Math.Max(0, pTmp.Attr.GroundDef_Per);
        pBuildAttr.table.AttackSpeed         = Math.Max(0, pTmp.Attr.AttackSpeed);
        pBuildAttr.table.MoveSpeed           = Math.Max(0, pTmp.Attr.MoveSpeed);
        pBuildAttr.table.SightRange          = Math.Max(0, pTmp.Attr.SightRange);
        pBuildAttr.table.AttackRangeMax      = Math.Max(0, pTmp.Attr.AttackRangeMax);
        pBuildAttr.table.AttackRangeMin      = Math.Max(0, pTmp.Attr.AttackRangeMin);
    }

    /// <summary>
    /// 設定建築物屬性(Final複本, 用來做數值變動)
    /// </summary>
    public void SetBuildAttr_Final(S_BuildingData buildingData)
    {
        if (null == buildingData)
        {
            return;
        }

        // Copies the table values into the final stage one to one, with the same zero floor. The
        // building battle formulas read from final.
        S_BuildAttr pBuildAttr = tempBuildingData[buildingData.guid].buildAttr;
        if (null == pBuildAttr)
        {
            return;
        }

        pBuildAttr.final.maxHP           = Math.Max(0, pBuildAttr.table.MaxHP);
        pBuildAttr.final.attack          = Math.Max(0, pBuildAttr.table.Attack);
        pBuildAttr.final.defense         = Math.Max(0, pBuildAttr.table.Defense);
        pBuildAttr.final.physicalAtk_Per = Math.Max(0, pBuildAttr.table.PhysicalAtk_Per);
        pBuildAttr.final.magicAtk_Per    = Math.Max(0, pBuildAttr.table.MagicAtk_Per);
        pBuildAttr.final.airAtk_Per      = Math.Max(0, pBuildAttr.table.AirAtk_Per);
        pBuildAttr.final.groundAtk_Per   = Math.Max(0, pBuildAttr.table.GroundAtk_Per);
        pBuildAttr.final.physicalDef_Per = Math.Max(0, pBuildAttr.table.PhysicalDef_Per);
        pBuildAttr.final.magicDef_Per    = Math.Max(0, pBuildAttr.table.MagicDef_Per);
        pBuildAttr.final.airDef_Per      = Math.Max(0, pBuildAttr.table.AirDef_Per);
        pBuildAttr.final.groundDef_Per   = Math.Max(0, pBuildAttr.table.GroundDef_Per);
        pBuildAttr.final.attackSpeed     = Math.Max(0, pBuildAttr.table.AttackSpeed);
        pBuildAttr.final.moveSpeed       = Math.Max(0, pBuildAttr.table.MoveSpeed);
        pBuildAttr.final.sightRange      = Math.Max(0, pBuildAttr.table.SightRange);
        pBuildAttr.final.attackRangeMax  = Math.Max(0, pBuildAttr.table.AttackRangeMax);
        pBuildAttr.final.attackRangeMin  = Math.Max(0, pBuildAttr.table.AttackRangeMin);
    }

    /// <summary>
    /// 調整所有市民的強化屬性
    /// </summary>
    /// <param name="type">PVE/Event</param>
    public void AdjustAllCitizenData_RefByHardLv(ENUM_AccountType type)
    {        
        // Applies difficulty to every citizen. It raises each normal level by ParamCitizen *
        // hardLv, moves the citizen to a higher-star template when the new level needs it, and
        // recomputes MaxHP, attack and defense from the intensify tables. It returns early,
        // changing nothing, when the difficulty level is 0 or less or the PVE or event template is
        // missing.
        int baseParam = 0;
        int hardLv    = 0;

        if (ENUM_AccountType.ENUM_AccountType_PVE == type)
        {
            hardLv = tempRoleData.pveHardLv;
            if (0 >= hardLv)
            {
                return;
            }

            S_Pve_Tmp pvpTmp = GameDataDB.PveDB.GetData(tempRoleData.pveTmpID);
            if (null == pvpTmp)
            {
                return;
            }

            baseParam = pvpTmp.ParamCitizen;
        }
        else if (ENUM_AccountType.ENUM_AccountType_Event == type)
        {
            // Event difficulty comes from roleSystem's role data, as in
            // GetNewBuildingGUID_RefByHardLv.
            hardLv = Project2App.instance.roleSystem.GetRoleData().tempRoleData.eventHardLv;
            if (0 >= hardLv)
            {
                return;
            }

            S_Event_Tmp eventTmp = GetEventTmp();
            if (null == eventTmp)
            {
                return;
            }

            baseParam = eventTmp.ParamCitizen;
        }

        foreach( KeyValuePair<int,S_CitizenData> pair in citizenData  )
        {
            // Citizens whose template is missing are left untouched.
            S_Citizen_Tmp srcTmp = GameDataDB.CitizenDB.GetData(pair.Value.tmpID);
            if( null != srcTmp )
            {
                // Step 1 : "市民的等級"調整
                int currentStargLV = srcTmp.StarLV;

                // 有給配置的, 要跳過去找目標的星等
                for (int iStarLv = srcTmp.StarLV + 1; iStarLv < 6; iStarLv++)
                {
                    // Counts how many higher-star templates follow this one at consecutive GUIDs
                    // (GUID+1 for one star up, and so on, up to star 5) to find the highest star
                    // this citizen line can reach.
                    S_Citizen_Tmp stepTmp = GameDataDB.CitizenDB.GetData(srcTmp.GUID + iStarLv - srcTmp.StarLV);
                    if (null == stepTmp)
                    {
                        break;
                    }

                    currentStargLV++;
                }

                // The level cap is 20 per reachable star, at most 99. For example, a 2-star
                // citizen whose line has templates up to 4 stars gets a cap of 80, and normalLV 30
                // with ParamCitizen 5 and hardLv 3 becomes 45.
                int starLimitLv = Math.Min(currentStargLV * 20, 99);
                int normalLv    = pair.Value.normalLV + (baseParam * hardLv);
                normalLv = Math.Min(normalLv, starLimitLv);

                // The required star is 1 + level/20 with integer division, so level 45 needs 3
                // stars. When this is above the current star, tmpID advances by the difference
                // (here +1), and the new template supplies the base stats below. If that GUID has
                // no template, the citizen is skipped without changes.
                int checkStarLV = 1 + normalLv / 20;
                int currentStarLV = srcTmp.StarLV;

                // 升星到另外的市民TmpID去取得資料
                if (checkStarLV > currentStarLV)
                {
                    int guid = pair.Value.tmpID + (checkStarLV - srcTmp.StarLV);
                    srcTmp = GameDataDB.CitizenDB.GetData(guid);
                    if (null == srcTmp)
                        continue;

                    pair.Value.tmpID = guid;
                }

                // Step 2 : "市民屬性"調整                
                if (normalLv > pair.Value.normalLV)
                {
                    // 預先設定透過等級計算出來的屬性 HP(攻(R)2)*1.xx^(N)  Attack(攻(G)2)*1.xx^(N)  Defense(防(G)2)*1.xx^(N)
                    int rate1 = 0;
                    // Stats are recomputed only when the level actually rose. Intensify entries
                    // are keyed StarLV*100 + level for levels 1..normalLv-1, using the possibly
                    // raised star; missing entries add nothing. AddHP, AddAtk and AddDef are
                    // summed in thousandths.
                    int rate2 = 0;
                    int rate3 = 0;
                    for (int i = 1; i < normalLv; i++)
                    {
                        S_Intensify_Tmp pInTensify = GameDataDB.IntensifyDB.GetData( (srcTmp.StarLV * 100) + i );
                        if (null != pInTensify)
                        {
                            rate1 += pInTensify.AddHP;
                            rate2 += pInTensify.AddAtk;
                            rate3 += pInTensify.AddDef;
                        }
                    }

                    // HP
                    double fRate = 0;                    
                    // The summed growth is spread evenly over the normalLv-1 steps and compounded:
                    // rate = (1 + sum/1000/(n-1))^(n-1). For example, a sum of 300 with n=4 gives
                    // 1.1^3 = 1.331, so base MaxHP 1000 becomes 1331. Attack and defense below use
                    // the same form with their own sums.
                    fRate = 1.0f + ((float)rate1 / 1000.0f / (float)(normalLv - 1));
                    fRate = Math.Pow(fRate, (normalLv - 1));
                    int hp = (int)(srcTmp.Attr.MaxHP * fRate);

                    // Attack
                    fRate = 1.0f + ((float)rate2 / 1000.0f / (float)(normalLv - 1));
                    fRate = Math.Pow(fRate, (normalLv - 1));
                    int attack = (int)(srcTmp.Attr.Attack * fRate);

                    // Defense
                    fRate = 1.0f + ((float)rate3 / 1000.0f / (float)(normalLv - 1));
                    fRate = Math.Pow(fRate, (normalLv - 1));
                    int defense = (int)(srcTmp.Attr.Defense * fRate);

                    // Level and stats are written back to citizenData. SetCitizenAttr_Final later
                    // reads maxHP, attack and defense from these fields, not from the template.
                    pair.Value.normalLV = normalLv;
                    pair.Value.maxHP = hp;
                    pair.Value.attack = attack;
                    pair.Value.defense = defense;
                }
            }
        }
    }


    /// <summary>設定所有市民的屬性</summary>
    public void SetAllCitizenAttr(bool isEffectByBunker)
    {
        // Iterates tempCitizenData, so only citizens with a temp record are refreshed, and a
        // citizenData entry must exist for each of those keys. Every refreshed citizen is left at
        // full HP.
        foreach (KeyValuePair<int, S_TempCitizenData> pair in tempCitizenData)
        {
            SetCitizenAttr(pair.Key, isEffectByBunker);
            pair.Value.hp = (int)(pair.Value.citizenAttr.final.maxHP);
        }
    }

    /// <summary>
    /// 設定市民屬性
    /// </summary>
    /// <param name="guid">市民GUID</param>
    public void SetCitizenAttr(int guid, bool isEffectByBunker)
    {
        // The table stage must run first. The final stage takes HP, attack and defense from the
        // citizen record but copies the remaining attributes from the table. Buff ID 0 is passed,
        // and the multipliers stay 1.0 whenever SkillDB returns null for the ID.
        SetCitizenAttr_Table(citizenData[guid]);

        SetCitizenAttr_Final(citizenData[guid], 0, isEffectByBunker);

        // Current HP is reset to the new final maximum.
        tempCitizenData[guid].hp = (int)(tempCitizenData[guid].citizenAttr.final.maxHP);        
    }

    /// <summary>
    /// 設定市民屬性(Table資訊)
    /// </summary>
    public void SetCitizenAttr_Table(S_CitizenData citizenData)
    {
        if (null == citizenData)
        {
            return;
        }

        S_Citizen_Tmp pTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (null == pTmp)
            return;

        // The temp record for this guid must exist. Only its citizenAttr is checked for null.
        S_CharAttr pCharAttr = tempCitizenData[citizenData.guid].citizenAttr;

        if( null == pCharAttr )
            return;

        pCharAttr.table.MaxHP               = Math.Max(0, pTmp.Attr.MaxHP);
        pCharAttr.table.Attack              = Math.Max(0, pTmp.Attr.Attack);
        pCharAttr.table.Defense             = Math.Max(0, pTmp.Attr.Defense);
        pCharAttr.table.PhysicalAtk_Per     = Math.Max(0, pTmp.Attr.PhysicalAtk_Per);
        pCharAttr.table.MagicAtk_Per        = Math.Max(0, pTmp.Attr.MagicAtk_Per);
        pCharAttr.table.AirAtk_Per          = Math.Max(0, pTmp.Attr.AirAtk_Per);
        pCharAttr.table.GroundAtk_Per       = Math.Max(0, pTmp.Attr.GroundAtk_Per);
        pCharAttr.table.PhysicalDef_Per     = Math.Max(0, pTmp.Attr.PhysicalDef_Per);
        pCharAttr.table.MagicDef_Per        = Math.Max(0, pTmp.Attr.MagicDef_Per);
        pCharAttr.table.AirDef_Per          = Math.Max(0, pTmp.Attr.AirDef_Per);
        pCharAttr.table.GroundDef_Per       = Math.Max(0, pTmp.Attr.GroundDef_Per);
        pCharAttr.table.AttackSpeed         = Math.Max(0, pTmp.Attr.AttackSpeed);
        pCharAttr.table.MoveSpeed           = Math.Max(0, pTmp.Attr.MoveSpeed);
        pCharAttr.table.SightRange          = Math.Max(0, pTmp.Attr.SightRange);
        pCharAttr.table.AttackRange         = Math.Max(0, pTmp.Attr.AttackRange);
        pCharAttr.table.Gold                = Math.Max(0, pTmp.Attr.Gold);
        pCharAttr.table.SP                  = Math.Max(0, pTmp.Attr.SP);
    }

    /// <summary>
    /// 設定市民屬性(Final複本, 用來做數值變動)
    /// </summary>
    public void SetCitizenAttr_Final(S_CitizenData citizenData, int buffID, bool isEffectByBunker)
    {
        if (null == citizenData)
        {
            return;
        }

        // Buff multipliers default to 1.0. A skill's Effect values are percentage changes, so
        // Effect_Attack 20 gives 1.2 and -50 gives 0.5.
        double fEffect_Attack = 1.0f;
        double fEffect_Defense = 1.0f;
        double fEffect_AttackSpeed = 1.0f;
        double fEffect_MoveSpeed = 1.0f;

        S_Skill_Tmp pBuff = GameDataDB.SkillDB.GetData(buffID);

        if (pBuff != null)
        {
            fEffect_Attack      = (pBuff.Effect_Attack + 100) / 100.0f;
            fEffect_Defense     = (pBuff.Effect_Defense + 100) / 100.0f;
            fEffect_AttackSpeed = (pBuff.Effect_AttackSpeed + 100) / 100.0f;
            fEffect_MoveSpeed   = (pBuff.Effect_MoveSpeed + 100) / 100.0f;
        }

        S_Citizen_Tmp pTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (null == pTmp)
            return;

        S_CharAttr pCharAttr = tempCitizenData[citizenData.guid].citizenAttr;

        if (null == pCharAttr)
            return;

        // HP, attack, defense, gold and SP come from the citizen's own record, not from the table
        // stage. Only attack, defense and the two speeds are scaled by the buff, and every value
        // has a floor of 0.
        pCharAttr.final.maxHP           =  Math.Max(0, _CitizenF_maxHP(citizenData, isEffectByBunker));
        pCharAttr.final.attack          =  Math.Max(0, citizenData.attack * fEffect_Attack);
        pCharAttr.final.defense         =  Math.Max(0, citizenData.defense * fEffect_Defense);
        pCharAttr.final.physicalAtk_Per =  Math.Max(0, pCharAttr.table.PhysicalAtk_Per);
        pCharAttr.final.magicAtk_Per    =  Math.Max(0, pCharAttr.table.MagicAtk_Per);
        pCharAttr.final.airAtk_Per      =  Math.Max(0, pCharAttr.table.AirAtk_Per);
        pCharAttr.final.groundAtk_Per   =  Math.Max(0, pCharAttr.table.GroundAtk_Per);
        pCharAttr.final.physicalDef_Per =  Math.Max(0, pCharAttr.table.PhysicalDef_Per);
        pCharAttr.final.magicDef_Per    =  Math.Max(0, pCharAttr.table.MagicDef_Per);
        pCharAttr.final.airDef_Per      =  Math.Max(0, pCharAttr.table.AirDef_Per);
        pCharAttr.final.groundDef_Per   =  Math.Max(0, pCharAttr.table.GroundDef_Per);
        pCharAttr.final.attackSpeed     =  Math.Max(0, pCharAttr.table.AttackSpeed * fEffect_AttackSpeed);
        pCharAttr.final.moveSpeed       =  Math.Max(0, pCharAttr.table.MoveSpeed * fEffect_MoveSpeed);
        pCharAttr.final.sightRange      =  Math.Max(0, pCharAttr.table.SightRange);
        pCharAttr.final.attackRange     =  Math.Max(0, pCharAttr.table.AttackRange);
        pCharAttr.final.gold            =  Math.Max(0, citizenData.gold);
        pCharAttr.final.sp              =  Math.Max(0, citizenData.sp);
    }

    /// <summary>
    /// 取得市民血最大值(Final複本, 用來做數值變動)
    /// 因為地鼠洞的特殊性質, 所以比較特殊[每一層地鼠洞都會做強化，所以要用算的]
    /// </summary>
    public int _CitizenF_maxHP(S_CitizenData citizenData, bool isEffectByBunker)
    {
        if (null == citizenData)
        {
            return 0;
        }

        // Starts from the stored maxHP. With isEffectByBunker set, the Attack attribute of the
        // assigned bunker's template is added as flat HP. A bunkerGUID with no building or no
        // template adds nothing.
        int result = citizenData.maxHP;
        if (isEffectByBunker)
        {
            S_BuildingData pBunker = null;
            buildingData.TryGetValue(citizenData.bunkerGUID, out pBunker);
            if (null != pBunker)
            {
                S_Unit_Tmp pUnitTmp = GameDataDB.UnitDB.GetData(pBunker.tmpID);
                if (null != pUnitTmp)
                {
                    int iBonus = pUnitTmp.Attr.Attack;
                    result += iBonus;
                }
            }
        }

        return result;
    }

    // ------------
    // Battle計算式
    // ------------
    /// <summary>
    /// 最終建築物攻擊力 
    /// </summary>
    /// <param name="pBuilding">攻擊者 (建築物)</param>
    /// <param name="pSkill">技能</param>
    public int CalFinalAttack_Building(int guid, int skillTmpID, bool isGround)
    {
        // Chains from the building record to its template (for AttackType), then to the final
        // attributes, then to the skill. Any missing link returns 0.
        S_BuildingData pBuilding = buildingData[guid];
        if (null == pBuilding)
            return 0;

        S_Unit_Tmp pTmp = GameDataDB.UnitDB.GetData(pBuilding.tmpID);
        if (null == pTmp)
            return 0;

        S_BuildAttr pBuildAttr = tempBuildingData[pBuilding.guid].buildAttr;
        if (null == pBuildAttr)
            return 0;

        S_Skill_Tmp pTmpBuff = GameDataDB.SkillDB.GetData(skillTmpID);
        if (null == pTmpBuff)
            return 0;

        // The attack kind comes from the building template's AttackType, and the target kind from
        // isGround. An AttackType that is neither physical nor magic leaves fAtk at 0, so the
        // result is 0.
        double fAtk = 0;
        if (pTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            fAtk = pBuildAttr.final.physicalAtk_Per;
        else if (pTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            fAtk = pBuildAttr.final.magicAtk_Per;

        double fTarget = 0;
        if (isGround)
            fTarget = pBuildAttr.final.groundAtk_Per;
        else
            fTarget = pBuildAttr.final.airAtk_Per;

        // The result is attack * kind% * target% * skill power%. For example, attack 500 with
        // physical 100, ground 80 and Effect_Power 150 gives 500 * 1.0 * 0.8 * 1.5 = 600,
        // truncated to int.
        return (int)(pBuildAttr.final.attack * (fAtk / 100.0) * (fTarget / 100.0) * (pTmpBuff.Effect_Power / 100.0f));
    }

    /// <summary>
    /// 最終建築物防禦力 
    /// </summary>
    /// <param name="pBuilding">防禦者 (建築物)</param>
    /// <param name="skillTmpID">(技能)攻擊者攻擊類型</param>
    public int CalFinalDefense_Building(int guid, int skillTmpID, bool isGround)
    {
        // Unlike the other final-value methods, this one checks the key first and returns 0 for an
        // unknown guid.
        if (false == buildingData.ContainsKey(guid))
            return 0;

        S_BuildingData pBuilding = buildingData[guid];
        if (null == pBuilding)
            return 0;

        S_Unit_Tmp pTmp = GameDataDB.UnitDB.GetData(pBuilding.tmpID);
        if (null == pTmp)
            return 0;

        S_BuildAttr pBuildAttr = tempBuildingData[pBuilding.guid].buildAttr;
        if (null == pBuildAttr)
            return 0;

        S_Skill_Tmp pTmpBuff = GameDataDB.SkillDB.GetData(skillTmpID);
        if (null == pTmpBuff)
            return 0;

        // The defence kind follows the incoming skill's AttackType, not the defender's. For
        // example, defence 400 with magicDef 50 and airDef 100, against a magic skill hitting air,
        // gives 400 * 0.5 * 1.0 = 200.
        double fDef = 0;
        if (pTmpBuff.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            fDef = pBuildAttr.final.physicalDef_Per;
        else if (pTmpBuff.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            fDef = pBuildAttr.final.magicDef_Per;

        double fTarget = 0;
        if (isGround)
            fTarget = pBuildAttr.final.groundDef_Per;
        else
            fTarget = pBuildAttr.final.airDef_Per;

        // 回傳防禦值
        return (int)(pBuildAttr.final.defense * (fDef / 100.0) * (fTarget / 100.0));
    }

    /// <summary>
    /// 最終陷阱攻擊力 
    /// </summary>
    /// <param name="trapData">攻擊者 (陷阱)</param>
    /// <param name="skillTmpID">(技能)攻擊者攻擊類型</param>
    public int CalFinalAttack_Trap(int guid, int skillTmpID, bool isGround)
    {
        // Traps have no final stage, so every value, including Attack and the percentages, is read
        // directly from the trap template.
        S_TrapData trapData_ = trapData[guid];
        if (null == trapData_)
            return 0;

        S_Trap_Tmp pTmp_ = GameDataDB.TrapDB.GetData(trapData_.tmpID);
        if (null == pTmp_)
            return 0;

        S_Skill_Tmp pTmpBuff = GameDataDB.SkillDB.GetData(skillTmpID);
        if (null == pTmpBuff)
            return 0;

        double fAtk = 0;
        if (pTmp_.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            fAtk = pTmp_.PhysicalAtk_Per;
        else if (pTmp_.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            fAtk = pTmp_.MagicAtk_Per;

        double fTarget = 0;
        if (isGround)
            fTarget = pTmp_.GroundAtk_Per;
        else
            fTarget = pTmp_.AirAtk_Per;

        return (int)(pTmp_.Attack * (fAtk / 100.0) * (fTarget / 100.0) * (pTmpBuff.Effect_Power / 100.0f));
    }

    /// <summary>
    /// 最終市民攻擊力 
    /// </summary>
    /// <param name="pCitizen">攻擊者 (市民)</param>
    /// <param name="skillTmpID">(技能)攻擊者攻擊類型</param>
    public int CalFinalAttack_Citizen(int guid, int skillTmpID, bool isGround)
    {
        S_CitizenData pCitizen = citizenData[guid];
        if (null == pCitizen)
            return 0;

        S_Citizen_Tmp pTmp = GameDataDB.CitizenDB.GetData(pCitizen.tmpID);
        if (null == pTmp)
            return 0;

        // Same formula as for buildings, using the citizen's final stage, which SetCitizenAttr
        // fills.
        S_CharAttr pCharAttr = tempCitizenData[guid].citizenAttr;
        if (null == pCharAttr)
            return 0;

        S_Skill_Tmp pTmpBuff = GameDataDB.SkillDB.GetData(skillTmpID);
        if (null == pTmpBuff)
            return 0;

        double fAtk = 0;
        if (pTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            fAtk = pCharAttr.final.physicalAtk_Per;
        else if (pTmp.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            fAtk = pCharAttr.final.magicAtk_Per;

        double fTarget = 0;
        if (isGround)
            fTarget = pCharAttr.final.groundAtk_Per;
        else
            fTarget = pCharAttr.final.airAtk_Per;

        return (int)(pCharAttr.final.attack * (fAtk / 100.0) * (fTarget / 100.0) * (pTmpBuff.Effect_Power / 100.0f));
    }

    /// <summary>
    /// 最終市民防禦力 
    /// </summary>
    /// <param name="pCitizen">防禦者 (市民)</param>
    /// <param name="skillTmpID">(技能)攻擊者攻擊類型</param>
    public int CalFinalDefense_Citizen(int guid, int skillTmpID, bool isGround)
    {
        S_CitizenData pCitizen = citizenData[guid];
        if (null == pCitizen)
            return 0;

        S_Citizen_Tmp pTmp = GameDataDB.CitizenDB.GetData(pCitizen.tmpID);
        if (null == pTmp)
            return 0;

        S_CharAttr pCharAttr = tempCitizenData[guid].citizenAttr;
        if (null == pCharAttr)
            return 0;

        S_Skill_Tmp pTmpBuff = GameDataDB.SkillDB.GetData(skillTmpID);
        if (null == pTmpBuff)
            return 0;

        // The defence kind follows the attacking skill's AttackType, as it does for buildings.
        double fDef = 0;
        if (pTmpBuff.AttackType == ENUM_AttackType.ENUM_AttackType_Physical)
            fDef = pCharAttr.final.physicalDef_Per;
        else if (pTmpBuff.AttackType == ENUM_AttackType.ENUM_AttackType_Magic)
            fDef = pCharAttr.final.magicDef_Per;

        double fTarget = 0;
        if (isGround)
            fTarget = pCharAttr.final.groundDef_Per;
        else
            fTarget = pCharAttr.final.airDef_Per;

        // 回傳防禦值
        return (int)(pCharAttr.final.defense * (fDef / 100.0) * (fTarget / 100.0));
    }

    /// <summary>
    /// 計算攻防傷害數值 
    /// </summary>
    /// <param name="finalAttack">最終攻擊力</param>
    /// <param name="finalDefense">最終防禦力</param>
    public int CalDamage(int finalAttack, int finalDefense)
    {
        // Damage reduction is defense/(1000+defense), capped at 0.9. Defence 1000 halves the
        // damage, and the cap is reached at 9000. The result is truncated but is never below 1, so
        // every hit deals at least 1.
        double rate = finalDefense / (1000.0f + finalDefense);
        rate = Math.Min(0.9f, rate);
        double acDamage = (double)finalAttack * (1.0 - rate);

        if (acDamage < 1)
            return 1;

        return (int)acDamage;
    }

    // ------------
    // Citizen軍營 
    // ------------
    //

    /// <summary>
    /// 計算軍營中剩餘的空格數
    /// </summary>
    public int CalEmptyBarrackPos()
    {
        // Counts the slots holding -1 among the first barrackSize slots. The size comes from the
        // barrack-level resource cap, which is at most 16.
        int count = 0;

        int barrackSize = GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);

        for (int i = 0; i < barrackSize; ++i)
        {
            if (-1 == barrackData.citizenGUID[i])
                ++count;
        }

        return count;
    }

    /// <summary>取得軍營中市民的總市民星等</summary> 
    public int GetBarrackNowStarLv()
    {
        // Sums the star levels of citizens in the active barrack slots. GUIDs with no citizen or
        // template are skipped, and each star is capped at 5, so a 6-star citizen counts as 5.
        int result = 0;

        int barrackSize = GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);

        for (int i = 0; i < barrackSize; ++i)
        {
            if (-1 != barrackData.citizenGUID[i])
            {
                S_CitizenData pCitizenData = null;
                citizenData.TryGetValue(barrackData.citizenGUID[i], out pCitizenData);

                if (null != pCitizenData)
                {
                    S_Citizen_Tmp pTmp = GameDataDB.CitizenDB.GetData(pCitizenData.tmpID);
                    if (null != pTmp)
                    {
                        int iStarLv = pTmp.StarLV;
                        if (iStarLv >= 6)
                        {
                            iStarLv = 6 - 1;
                        }

                        result += iStarLv;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 取得市民位於軍營的第幾格之位置，引數 citizenGUID 是市民的GUID
    /// </summary>
    public int GetPosInBarrack(int citizenGUID)
    {
        // Membership is checked against citizenData of roleSystem's role data, while the slot scan
        // reads this object's barrackData. Returns -1 if the citizen is unknown or not seated.
        if (false == Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
            return -1;

        // 檢查有沒有超過目前上限數量
        int barrackSize = GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);

        // Scans at most 16 slots and stops earlier at the current barrack size.
        for (int i = 0; i < 16; ++i)
        {
            if (i >= barrackSize)
                break;

            if (barrackData.citizenGUID[i] == citizenGUID)
                return i;
        }

        return -1;
    }

    /// <summary>
    /// 判斷是否符合PVE關卡的開放時間
    /// </summary>
    /// <param name="pveTmp">PVE關卡Tmp實體</param>
    /// <returns>是否符合開放時間</returns>
    public bool CheckPveOpenTime(S_Pve_Tmp pveTmp)
    {
        if (null == pveTmp)
            return false;

        // Checked against corrected UTC time. The string "-1" in BeginTime or EndTime means no
        // bound on that side, and "-1" in both means the level is always open. Both bounds are
        // inclusive.
        DateTime utcTime = DateTime.UtcNow;
        utcTime = utcTime.Add(Project2App.instance.CorrectionTime);

        if ("-1" == pveTmp.BeginTime && "-1" == pveTmp.EndTime)
            return true;

        if ( "-1" != pveTmp.BeginTime)
        {
            DateTime dtBegin = pveTmp.GetBeginTime();
            
            if (utcTime < dtBegin)
                return false;
        }

        if ( "-1" != pveTmp.EndTime)
        {
            DateTime dtEnd = pveTmp.GetEndTime();

            if (utcTime > dtEnd)
                return false;
        }
        return true;
    }

    /// <summary>
    /// 判斷是否符合PVE關卡的開放條件
    /// </summary>
    /// <param name="pveTmp">PVE關卡Tmp實體</param>
    /// <returns>是否符合開放條件</returns>
    public bool CheckPveOpenCondition(S_Pve_Tmp pveTmp)
    {
        // Up to two prerequisite level positions are collected. Values outside 0..99 mean no
        // condition, and a level with none is open.
        List<int> conditionList = new List<int>();
        conditionList.Clear();

        if (pveTmp.Cond1 >= 0 && pveTmp.Cond1 < 100)
            conditionList.Add(pveTmp.Cond1);

        if (pveTmp.Cond2 >= 0 && pveTmp.Cond2 < 100)
            conditionList.Add(pveTmp.Cond2);

        bool isStar = false;
        int amount = conditionList.Count;
        for (int i = 0; i < amount; ++i)
        {
            int condPos = conditionList[i];
            if (1 == pveTmp.CondType)
                isStar = false;

            // A prerequisite with no stored level data fails the whole check immediately, whatever
            // the CondType.
            S_PveLevelData pPeveLevelData = GetPveLevelData_ByPos(condPos);
            if (null == pPeveLevelData)
                return false;

            // For levels whose GUID ends in 0, a prerequisite also counts as met when GetPveHardLv
            // for its position is above 0. Otherwise it needs a score of at least 1.
            if (0 == pveTmp.GUID % 10)
            {
                // 困難模式, 只要前置條件有通過那該關任一模式即可
                if (GetPveHardLv(condPos) > 0)
                    isStar = true;
                else if (pPeveLevelData.score >= 1)
                    isStar = true;               
            }
            else
            {
                if (pPeveLevelData.score >= 1)
                    isStar = true;
            }

            // 運算模式
            // 0: 有滿足其中一個就結束檢查
            // 1: 遇到未滿足的就結束檢查
            if (0 == pveTmp.CondType)
            {
                // CondType 0 acts as OR: the first satisfied prerequisite ends the loop. isStar is
                // never cleared in this mode, so once true it stays true.
                if (true == isStar)
                    break;
            }
            else if (1 == pveTmp.CondType)
            {
                // CondType 1 acts as AND: isStar is cleared for each prerequisite, and the loop
                // stops at the first unmet one.
                if (false == isStar)
                    break;
            }
        }

        // The outcome is the isStar value left by the loop. With no prerequisites, the level is
        // open.
        if (amount > 0 && false == isStar)
            return false;
                
        // 沒有timecond且沒有cond就是及早限defaultpve, 那都是可以玩的
        return true;
    }

    /// <summary>
    /// 判斷是否符合Paid ItemMall的購買時間
    /// </summary>
    /// <param name="itemTmp">ItemMall道具模板</param>
    /// <returns>是否符合購買時間</returns>
    public bool CheckSellTime(S_ItemMall_Tmp itemTmp)
    {
        if (null == itemTmp )
            return false;

        // Uses the same "-1" sentinel and inclusive window as CheckPveOpenTime, applied to mall
        // item sale periods.
        DateTime utcTime = DateTime.UtcNow;
        utcTime = utcTime.Add(Project2App.instance.CorrectionTime);
        
        if ( "-1" == itemTmp.BeginTime && "-1" == itemTmp.EndTime)
            return true;

        if ( "-1" != itemTmp.BeginTime)
        {
            DateTime dtBegin = itemTmp.GetBeginTime();
            
            if (utcTime < dtBegin)
                return false;
        }

        if ( "-1" != itemTmp.EndTime)
        {
            DateTime dtEnd = itemTmp.GetEndTime();

            if (utcTime > dtEnd)
                return false;
        }

        return true;
    }

    /// <summary>取得該欲購買數量的整數單價 (當發生錯誤, 回傳false, 且iPrice = 0)</summary> 
    public static bool GetResourceBuyPrice(ENUM_ResourceBuyType type, int resCount, ref int price)
    {
        // price is zeroed first, so every false return leaves it at 0. The type must lie between 1
        // and the Amount member, excluding Amount.
        price = 0;
        if ((int)type < 1 || (int)type >= (int)ENUM_ResourceBuyType.ENUM_ResourceBuy_Amount)
            return false;

        // 購物車數量為0
        if (resCount <= 0)
            return false;

        S_ResourceBuy_Tmp pResourceBuy = GameDataDB.ResourceBuyDB.GetData((int)type);
        if (null == pResourceBuy)
            return false;

        // 找到整數單價區間          
        int idx = 0;
        // Walks at most 10 tiers until resCount is within a tier's Resource threshold. A -1 in
        // either array before that point, or running past all 10 tiers, fails.
        for (; idx < 10; ++idx)
        {
            if (pResourceBuy.Resource[idx] == -1 || pResourceBuy.Price[idx] == -1)
                return false;

            if (resCount <= pResourceBuy.Resource[idx])
                break;
        }

        // 找不到, 代表錯誤 (過界了)
        if (10 == idx)
            return false;

        // 計算1個的單價
        if (0 == idx)
        {
            // Within the first tier, the price is that tier's flat Price.
            price = pResourceBuy.Price[idx];
        }
        else
        {
            // In later tiers the price is linearly interpolated between the previous tier and the
            // current one. For example, Resource [100, 500], Price [10, 30] and resCount 300 give
            // (300-100) / ((500-100)/(30-10)) + 10 = 200/20 + 10 = 20. The result is truncated to
            // int, and a price of 0 or less fails.
            float resultRate = (float)resCount - (float)(pResourceBuy.Resource[idx - 1]);
            resultRate /= ((float)(pResourceBuy.Resource[idx] - pResourceBuy.Resource[idx - 1]) / (float)(pResourceBuy.Price[idx] - pResourceBuy.Price[idx - 1]));
            resultRate += pResourceBuy.Price[idx - 1];
            price = (int)resultRate;
        }

        if (price <= 0)
            return false;

        return true;
    }

    /// <summary>取得將所有符文補滿SP道具補滿SP耗費的金額 </summary>
    public bool CalPrice_GPFillInstantDone(ref int iPrice)
    {
        iPrice = 0;

        // SP部份
        int iPriceSP = 0;

        // The SP cost is priced only when some SP is needed; zero needed SP adds nothing.
        int iNeedSP = CalGPFillNeedSP();
        if (iNeedSP > 0 && false == GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_SP, iNeedSP, ref iPriceSP))
            return false;

        // 時間部份
        int iPriceTime = 0;
        // The time part is the time to fill every rune to its heap cap (type 1). No remaining time
        // fails the whole quote.
        int iTime = CalTotalGPCreateRemainTime(1);
        if (iTime <= 0)
            return false;
        if (false == GetResourceBuyPrice(ENUM_ResourceBuyType.ENUM_ResourceBuy_Time, iTime, ref iPriceTime))
            return false;

        // The SP and time prices are summed, taken at 75% and rounded up: 40 + 60 gives 75, and 41
        // + 60 gives 75.75, rounded to 76.
        float fPrice = (iPriceSP + iPriceTime) * 0.75f;
        iPrice = (int)Mathf.Ceil(fPrice);
        if (iPrice <= 0)
            return false;

        return true;
    }

    /// <summary>取得購買單一符文的灌注次數的價格 </summary>
    public static bool CalPrice_GPBuySingle(ref int iPrice, S_GodPower_Tmp pGodPowerTmp, int iTimes)
    {
        if (null == pGodPowerTmp)
            return false;

        // The cost comes from WelriNia.GetFibonacciNumber, called with 60% of DiamondsVar
        // (truncated), DiamondsVar and iTimes; DiamondsVar 10 passes 6 and 10. The result is
        // capped at 999, and a price of 0 or less fails.
        int iDiamondVar/*灌注1個的費用*/ = pGodPowerTmp.DiamondsVar;
        int iFibonacci0 = (int)(iDiamondVar * 0.6f);
        iPrice = WelriNia.GetFibonacciNumber(iFibonacci0, iDiamondVar, iTimes);

        // 避免過大的數量 (上限999)
        iPrice = Math.Min(iPrice, 999);

        if (iPrice <= 0)
            return false;

        return true;
    }

    /// <summary>計算刷新PVP Rival花費</summary> 
    public int CalIMPrice_RefreshPvpRivalList(S_ItemMall_Tmp pItemTmp)
    {
        if (null == pItemTmp)
            return 0;

        // The multiplier is the refresh count + 1: Price 10 costs 10 with a count of 0 and 30 with
        // a count of 2.
        return pItemTmp.Price * (baseRoleData.refreshRivalListCount_IM + 1); // {買第一次=2倍 或 刷新第2次=3倍}
    }

    /// <summary>[GodPower]確認所有神力符文中是否有製作中的</summary> 
    public bool IsAnyGodPowerCreating()
    {
        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            // Any creation time later than 1970-01-01 means a build is in progress, and the marker
            // itself means idle.
            if (pair.Value.createTime > new DateTime(1970, 1, 1))
                return true;
        }

        return false;
    }

    /// <summary>[GodPower]確認所有神力符文中是否有灌注中的</summary> 
    public bool IsAnyGodPowerUpgrading()
    {
        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            if (pair.Value.upgradeTime > new DateTime(1970, 1, 1))
                return true;
        }

        return false;
    }

    /// <summary>[GodPower]取得下一個給[建築製作中]神力符文的次序</summary> 
    public int GetGPFreeCreateOrder()
    {
        // Returns one past the highest createOrder. The queue is numbered 1, 2, 3 and so on, with
        // 0 meaning not queued, so with nothing queued the next order is 1.
        int iResult = 0;

        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            if (pair.Value.createOrder > iResult)
                iResult = pair.Value.createOrder;
        }

        return iResult + 1;
    }

    /// <summary>[GodPower]更新[建築製作中]神力符文的次序 - 造成待建數減少, 通常是因為進行購買 及 取消</summary> 
    public void UpdateGPCreateOrder_CreateCancel(int order)
    {
        // Orders outside 1..ENUM_GodPower_Amount are ignored. The matching entry leaves the queue
        // (order 0), and every later entry moves up one; for example, orders 1, 2, 3 become 1, 0,
        // 2 after cancelling 2.
        if (order < 1 || order > (int)ENUM_GodPower.ENUM_GodPower_Amount)
            return;
        
        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            if (pair.Value.createOrder == order)
                pair.Value.createOrder = 0;
            else if (pair.Value.createOrder > order)
                pair.Value.createOrder--;
        }
    }

    /// <summary>[GodPower]更新[建築製作中]神力符文的次序 - 代表建造中的那個建築物完成了</summary> 
    public void UpdateGPCreateOrder_CreateCompleted()
    {
        // Every queued order drops by one, so order 1 becomes 0 and order 2 becomes the new head.
        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            if (pair.Value.createOrder > 0)
                pair.Value.createOrder--;
        }
    }   

    /// <summary>[GodPower]取得[建築製作中]最高優先順位 </summary> 
    public int GetGPHighestCreateOrderPos()
    {
        // Returns the godPower key of the entry with order 1, or -1 when no entry has order 1.
        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            if (pair.Value.createOrder == 1)
                return pair.Key;
        }

        return -1;
    }

    /// <summary>[GodPower]取消所有神力符文的建造 </summary> 
    public void CancelAllGPCreating()
    {
        // Clears the queue state for every rune: waiting count, order, and creation time back to
        // the 1970 marker. nowCount is left as it is.
        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            pair.Value.waitCount = 0;
            pair.Value.createOrder = 0;
            pair.Value.createTime = new DateTime(1970, 1, 1);
        }
    }

    /// <summary>[GodPower]取得神力符文滿補所需的SP花費 </summary> 
    public int CalGPFillNeedSP()
    {
        // 需要有神殿
        S_BuildingData pTemple = GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        // Without a temple, or with an unknown temple template, the method returns 0.
        if (null == pTemple)
            return 0;

        if (null == GameDataDB.UnitDB.GetData(pTemple.tmpID))
            return 0;

        S_GodPower_Tmp pGPTmp = null;

        int iGPTmpID;
        int iCountAll;
        int iResult = 0;
        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            // The rune template ID is (key + 1) * 10 + level, so key 2 at level 3 reads template
            // 33. Runes whose template EnableLv is above the temple level are skipped.
            iGPTmpID = (pair.Key + 1) * 10 + pair.Value.lv;
            pGPTmp = GameDataDB.GodPowerDB.GetData(iGPTmpID);
            // (需達到模板的啟用等級)
            if (null != pGPTmp && pGPTmp.EnableLv <= GetBuildingLv(pTemple))
            {
                // Missing units = min(MaxHeap, 20) - waiting - built. For example, MaxHeap 25 with
                // 3 waiting and 10 built gives 7, costing 7 * CreateCost SP.
                iCountAll = Math.Min(pGPTmp.MaxHeap, 20) - pair.Value.waitCount - pair.Value.nowCount;
                if (iCountAll > 0)
                    iResult += pGPTmp.CreateCost * iCountAll;
            }
        }

        return iResult;
    }


    /// <summary>[GodPower]取得神力符文完全建造的剩餘時間 </summary>
    /// <param name="type">0:待建時總時間 1:已滿補時總時間</param>
    public int CalTotalGPCreateRemainTime(int type)
    {
        // Type 0 totals the queued work, and type 1 totals the time needed to reach the heap cap.
        // Any other type, no temple, or an unknown temple template gives 0.
        if (type < 0 || type > 1)
            return 0;

        S_BuildingData pTemple = GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (null == pTemple)
            return 0;

        if (null == GameDataDB.UnitDB.GetData(pTemple.tmpID))
            return 0;

        S_GodPower_Tmp pGPTmp = null;

        int iGPTmpID;
        int iCountAll;

        DateTime timeNow = DateTime.UtcNow;
        timeNow = timeNow.Add(Project2App.instance.CorrectionTime);

        TimeSpan timeSpan = new TimeSpan(0);
        int iWaitTimeReduce = 0;
        int iResult = 0;
        int iIgnoreCountByCreating = 0;

        foreach (KeyValuePair<int, S_GodPower> pair in godPower)
        {
            iWaitTimeReduce = 0;
            iIgnoreCountByCreating = 0;

            iGPTmpID = (pair.Key + 1) * 10 + pair.Value.lv;
            pGPTmp = GameDataDB.GodPowerDB.GetData(iGPTmpID);
            // (需達到模板的啟用等級)
            if (null != pGPTmp && pGPTmp.EnableLv <= GetBuildingLv(pTemple))
            {
                // 建造中的剩餘時間
                if (pair.Value.createTime > new DateTime(1970, 1, 1))
                {
                    // The time left for the unit being built is CreateTime minus the elapsed
                    // seconds rounded up, with a floor of 0. For example, CreateTime 600 with
                    // 100.2 s elapsed leaves 499.
                    timeSpan = timeNow - pair.Value.createTime;
                    iWaitTimeReduce = Math.Max(0, (pGPTmp.CreateTime - Mathf.CeilToInt((float)timeSpan.TotalSeconds)));
                    iResult += iWaitTimeReduce;
                }

                if (0 == type)
                {
                    // 待建數量的剩餘時間
                    if (pair.Value.waitCount >= 1)
                    {
                        // 建造中的那個已經計算過了
                        if (pair.Value.createTime > new DateTime(1970, 1, 1))
                            iIgnoreCountByCreating = 1;
                        // Each queued unit beyond the one in progress costs a full CreateTime. The
                        // unit in progress was counted above, so it is excluded while a build is
                        // running.
                        iResult += pGPTmp.CreateTime * (pair.Value.waitCount - iIgnoreCountByCreating);
                    }
                }
                else if (1 == type)
                {
                    // 已建至滿補的剩餘時間
                    iCountAll = Math.Min(pGPTmp.MaxHeap, 20) - pair.Value.nowCount;
                    // Units still missing up to min(MaxHeap, 20), minus the one in progress. For
                    // example, a cap of 20 with 12 built and one building gives 7 full CreateTimes
                    // plus the partial time above.
                    if (pair.Value.createTime > new DateTime(1970, 1, 1))
                        iCountAll -= 1;
                        
                    if (iCountAll > 0)
                        iResult += pGPTmp.CreateTime * iCountAll;
                }
            }
        }

        return iResult;
    }

    /// <summary>取得角色廣義狀態 (非Args.gameState就是個單機遊戲才對, 多個節點下的操作流程)</summary> 
    public bool IsFarmState()
    {
        // Each of the three state checks compares tempRoleData.gameState with one enum member.
        return ENUM_RoleGameState.ENUM_RoleGameState_Farm == tempRoleData.gameState;
    }

    /// <summary>取得角色廣義狀態 (非Args.gameState就是個單機遊戲才對, 多個節點下的操作流程)</summary> 
    public bool IsAttackState()
    {
        return ENUM_RoleGameState.ENUM_RoleGameState_Attack == tempRoleData.gameState;
    }

    /// <summary>取得角色廣義狀態 (非Args.gameState就是個單機遊戲才對, 多個節點下的操作流程)</summary> 
    public bool IsDefenseState()
    {
        return ENUM_RoleGameState.ENUM_RoleGameState_Defense == tempRoleData.gameState;
    }

    /// <summary>是否為建築物單位類型</summary> 
    public static bool IsBuildingUnit(ENUM_UnitType type)
    {
        // 5 <= 建築物類型 <= 31
        return (int)type >= (int)ENUM_UnitType.ENUM_UnitType_Citadel && (int)type <= (int)ENUM_UnitType.ENUM_UnitType_Amount;
    }

    /// <summary>是否為防禦建築物單位類型</summary> 
    public static bool IsDefBuildingUnit(ENUM_UnitType type)
    {
        // 10 <= 防禦建築物類型 <= 11
        return (int)type >= (int)ENUM_UnitType.ENUM_UnitType_Arrow && (int)type <= (int)ENUM_UnitType.ENUM_UnitType_Cannon;
    }

    /// <summary>是否為功能性建築物單位類型</summary> 
    public static bool IsFunctionBuildingUnit(ENUM_UnitType type)
    {
        // 18 <= 功能性建築物類型 <= 27
        return (int)type >= (int)ENUM_UnitType.ENUM_UnitType_SummonTower && (int)type <= (int)ENUM_UnitType.ENUM_UnitType_ShoeStore;
    }

    /// <summary>是否為特殊建築物單位類型</summary> 
    public static bool IsBizBuildingUnit(ENUM_UnitType type)
    {
        // 13 <= 特殊建築物類型 <= 14
        return (int)type >= (int)ENUM_UnitType.ENUM_UnitType_Gold && (int)type <= (int)ENUM_UnitType.ENUM_UnitType_SP;
    }

    /// <summary>是否為可輔助市民的特殊建築物單位類型</summary> 
    public static bool IsCanAssignCitizenBuildingUnit(ENUM_UnitType type)
    {
        // Citizen-assignable buildings are the Biz types plus the bunker.
        return IsBizBuildingUnit(type) || type == ENUM_UnitType.ENUM_UnitType_Bunker;
    }

    /// <summary>是否為可UpgradeLv的建築物單位類型</summary> 
    public static bool IsCanUpgradeUnit(ENUM_UnitType type)
    {
        // Every building type counts as upgradable.
        return IsBuildingUnit(type);
    }

    /// <summary>
    /// 取市民位於PKAssign的第幾格之位置，引數 citizenGUID 是市民的GUID
    /// </summary>
    public int GetPosInPKAssign(int citizenGUID)
    {
        // Reads pkDefCitizen from roleSystem's role data, not from this object, and returns the
        // stored defPos of the first entry holding this citizen.
        if (false == Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizenGUID))
            return -1;

        foreach (KeyValuePair<int, S_PKDefCitizen> pair in Project2App.instance.roleSystem.GetRoleData().pkDefCitizen)
        {
            if (pair.Value.citizenGUID == citizenGUID)
                return pair.Value.defPos;
        }

        return -1;
    }

    /// <summary>
    /// 檢查背包是否還有空間可放置道具
    /// </summary>
    /// <param name="itemTmp">道具模板</param>
    /// <param name="count">道具的數量</param>
    /// <returns>是否還有空間可放置</returns>
    public bool CheckItemSpace(S_ItemMall_Tmp itemTmp, int count)
    {
        if (null == itemTmp)
            return false;

        // The requested total is the purchase count times the mall item's bundle Count. A total of
        // 0 or less fails.
        int countTotal = count * itemTmp.Count;
        if (countTotal <= 0)
            return false;

        // The mall template GUID is used as the item's DBFID for the bag lookup.
        S_ItemData pItem = GetItemData_ByItemDBFID(itemTmp.GUID);

        // 沒有這種道具, 要開格子
        if (null == pItem)
        {
            bool isGetFreeSpace = false;

            foreach (KeyValuePair<int, S_ItemData> pair in itemData)
            {
                // A slot with DBFID ulong.MaxValue is empty. A new item fits if such a slot exists
                // or the bag holds fewer than 100 entries.
                if (pair.Value.itemDBFID == ulong.MaxValue)
                {
                    isGetFreeSpace = true;
                    break;
                }
            }

            // 沒有空位能用(超出背包升級的容量), 不能拿
            if (false == isGetFreeSpace && itemData.Count >= 100)
            {
                return false;
            }
        }
        // 已經有了
        else
        {
            // 超出道具最大攜帶數量, 不能拿
            if (countTotal + pItem.count > itemTmp.MaxHeap)
            {
                // An existing stack may not go over the template's MaxHeap after adding: MaxHeap
                // 99 with 95 held rejects 5 more.
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 檢查背包中的道具數量是否足夠
    /// </summary>
    /// <param name="itemDBFID">道具模板的itemMallDBFID</param>
    /// <param name="count">道具的數量</param>
    /// <returns>是否足夠</returns>
    public bool CheckItemEnough(int itemDBFID, int count)
    {
        // Only mall entries of the Item type count. A count of 0 or less, a missing item, or a
        // count above what is held fails.
        S_ItemMall_Tmp pItemMallTmp = GameDataDB.ItemMallDB.GetData(itemDBFID);
        if (null == pItemMallTmp)
            return false;

        if (pItemMallTmp.Type != ENUM_ItemMallType.ENUM_IMType_Item)
            return false;

        if (count <= 0)
            return false;

        S_ItemData pItem = GetItemData_ByItemDBFID(pItemMallTmp.GUID);
        if (null == pItem)
            return false;

        if (pItem.count - count < 0)
            return false;

        return true;
    }


    // ---- Biz calculate ----//

    /// <summary>
    /// 取得目前Role資料所產生能使用的最大資源總量 
    /// </summary>
    public int GetResourceMaxNow(ENUM_ResourceMaxType type)
    {
        // Index 0 selects the template for the current castle or barrack level.
        return GetResourceMaxNow(type, 0);
    }

    /// <summary>
    /// 取得ResourceMax模板
    /// </summary>
    public S_ResourceMax_Tmp GetResourceMaxTmp(ENUM_ResourceMaxType type, int index)
    {
        // 根據類型去取得對應職 (小於等於0代表自動去取得當前角色等級)
        if (index <= 0)
        {
            // An index of 0 or less is replaced by the level of the building that governs the
            // type: the castle for worker, citizen, road and friend caps, and the barrack for
            // barrack size and star level. Other types return null here, so GetResourceMaxNow
            // returns 0 for them.
            switch (type)
            {
                case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
                case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
                case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                case ENUM_ResourceMaxType.ENUM_ResourceMax_Friend:
                    index = GetCastleLv();
                    break;

                case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize:
                case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                    index = GetBarrackLv();
                    break;

                default:
                    return null;
            }
        }

        // 取得該等級的允許的產出和道具的產出
        return GameDataDB.ResourceMaxDB.GetData(index);
    }

    /// <summary>
    /// 取得目前Role資料所產生能使用的最大資源總量 
    /// </summary>
    public int GetResourceMaxNow(ENUM_ResourceMaxType type, int index)
    {
        // 取得該等級的允許的產出和道具的產出
        S_ResourceMax_Tmp pResourceMaxTmp = GetResourceMaxTmp(type, index);
        // Cap = the template value for the type plus the castle's item-bought expansion, clamped
        // per type. For example, a citizen base of 40 with 10 expansion gives 50, and the citizen
        // cap never goes above 100.
        if (null == pResourceMaxTmp)
            return 0;

        S_BuildingData pCastle = GetBuildingData_Castle();
        if (null == pCastle)
            return 0;

        int result = 0;

        // 上限由以下相加:
        //  [城堡模板的最大所承受值] + 
        //  [道具商城道具的額外空間擴展值] (工人/市民/道路/軍營星等)
        switch (type)
        {
            case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
                // The worker cap tops out at 5.
                result = Math.Min(pResourceMaxTmp.Castle[(int)type]
                    + pCastle.castle.spaceExpand_Worker, 
                    5);
                break;
            
            case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
                result = Math.Min(pResourceMaxTmp.Castle[(int)type]
                    + pCastle.castle.spaceExpand_Citizen,
                    100);  // 最多預設就給100人
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                result = Math.Min(pResourceMaxTmp.Castle[(int)type]
                    + pCastle.castle.spaceExpand_Road, 
                    100);     // 最多預設就給100條路
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize:
                // 軍營格數不會有額外加值
                result = Math.Min(pResourceMaxTmp.Castle[(int)type], 
                    16);               
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                result = Math.Min(pResourceMaxTmp.Castle[(int)type]
                    + pCastle.castle.spaceExpand_BarrackStarLv, 
                    150);
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_Friend:
                // 好友數不會有額外加值
                result = Math.Min(pResourceMaxTmp.Castle[(int)type], 100);
                break;

            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// 確認是否符合原上限擴展條件_by上限擴展券數量 (iResK_idx有效範圍:ENUM_ResourceMax_Worker/ENUM_ResourceMax_Citizen/ENUM_ResourceMax_Road/ENUM_ResourceMax_BarrackStarLv 及 iItemCount有效範圍:0~-得更少)
    /// </summary>
    public bool CheckSpaceExpand(ENUM_ResourceMaxType type, int count)
    {
        // 取得該等級的允許的產出和道具的產出
        S_ResourceMax_Tmp pRes = GetResourceMaxTmp(type, 0);
        // Checks whether adding count expansions stays valid. The bought expansion may not exceed
        // the template's ItemMall allowance, and base plus expansion must stay within 0 and the
        // same hard cap GetResourceMaxNow uses. For example, base 40, bought 10, count 5 and
        // allowance 20 give 15 within 20 and 55 within 100, so the check passes. BarrackSize and
        // Friend are rejected because they take no expansion.
        if (null == pRes)
            return false;

        S_BuildingData pCastle = GetBuildingData_Castle();
        if (null == pCastle)
            return false;

        int iUpgrade_Base = 0;
        int iUpgrade_Cur = 0;
        int iUpgrade_MaxItemCount = 0;
        int iUpgrade_Maximum = 0;

        switch (type)
        {
            case ENUM_ResourceMaxType.ENUM_ResourceMax_Worker:
                iUpgrade_Base           = pRes.Castle[(int)type];
                iUpgrade_Cur            = pCastle.castle.spaceExpand_Worker;
                iUpgrade_MaxItemCount   = pRes.ItemMall[(int)type];
                iUpgrade_Maximum        = 5;
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen:
                iUpgrade_Base           = pRes.Castle[(int)type];
                iUpgrade_Cur            = pCastle.castle.spaceExpand_Citizen;
                iUpgrade_MaxItemCount   = pRes.ItemMall[(int)type];
                iUpgrade_Maximum        = 100;
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_Road:
                iUpgrade_Base           = pRes.Castle[(int)type];
                iUpgrade_Cur            = pCastle.castle.spaceExpand_Road;
                iUpgrade_MaxItemCount   = pRes.ItemMall[(int)type];
                iUpgrade_Maximum        = 100;
                break;

            case ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv:
                iUpgrade_Base           = pRes.Castle[(int)type];
                iUpgrade_Cur            = pCastle.castle.spaceExpand_BarrackStarLv;
                iUpgrade_MaxItemCount   = pRes.ItemMall[(int)type];
                iUpgrade_Maximum        = 150;
                break;

            default:
                return false;
        }

        // 道具上限加成
        int UpgradeValue = iUpgrade_Cur + count;
        if (UpgradeValue > iUpgrade_MaxItemCount)
            return false;

        // 最終上限判斷
        int FinalValue = iUpgrade_Base + UpgradeValue;
        if ( FinalValue < 0 || FinalValue > iUpgrade_Maximum)
            return false;

        return true;
    }

    /// <summary>取得戰鬥的初始體力(通常Args.combatCounter會擺這) </summary>
    public int GetCombatInitialEnergy()
    {
        // Base energy is 24 plus the shoe store level. Without a shoe store, or with an unknown
        // template, it stays 24.
        int iResult = 24;

        S_BuildingData pBuilding = GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_ShoeStore);        
        if (null == pBuilding)
            return iResult;

        if (null == GameDataDB.UnitDB.GetData(pBuilding.tmpID))
            return iResult;

        iResult += GetBuildingLv(pBuilding);

        return iResult;
    }

    /// <summary>(PVE)取得難度</summary> 
    public int GetPveHardLv(int tmpID)
    {
        // The hard level is stored per map, and the map index is the ID divided by 10, so 37 reads
        // hardLv[3]. Map indices of 10 or more return 0.
        int iPveTmpID = tmpID / 10;

        if (iPveTmpID >= 10)
            return 0;

        return pveData.hardLv[iPveTmpID];
    }

    /// <summary>(PVE)是否有達到提升至困難模式的條件</summary> 
    public bool CheckCond_PveUpgradeHardLv(int mapIndex)
    {
        // A map qualifies when its first 8 level positions (mapIndex*10 through +7) all have data
        // with a score of at least 1 and the scores total 16 or more.
        int iMapStart = mapIndex * 10;
        int iStarNum = 0;
        S_PveLevelData pPveLevel = null;
        for (int i = 0; i < 8; i++)
        {
            pPveLevel = GetPveLevelData_ByPos(iMapStart + i);
            if (null == pPveLevel)
            {
                return false;
            }

            if (pPveLevel.score < 1)
            {
                return false;
            }

            iStarNum += pPveLevel.score;
        }

        if (iStarNum <= 15)
        {
            return false;
        }

        return true;
    }

    /// <summary>(PVE)取得多次通關所增益後的獎金金幣</summary> 
    public int CalPveLootMax_Gold(S_Pve_Tmp pveTmp, int guid)
    {
        if (null == pveTmp)
            return 0;

        int iHardLv = GetPveHardLv(guid);
        // Each hard level adds 40% of the base bonus, so hard level 2 gives 1.8 times, truncated
        // to int. The other PVE and event loot methods use the same 0.4 step.
        float modRate = 0.4f;
        return (int)(pveTmp.GoldBonus_All * (1.0f + (modRate * iHardLv)));
    }

    /// <summary>(PVE)取得多次通關所增益後的獎金金幣[經營]</summary> 
    public int CalPveLootMax_Gold_Biz(S_Pve_Tmp pveTmp, int guid)
    {
        if (null == pveTmp)
            return 0;

        int iHardLv = GetPveHardLv(guid);
        float modRate = 0.4f;
        return (int)(pveTmp.GoldBonus_Biz * (1.0f + (modRate * iHardLv)));
    }

    /// <summary>(PVE)取得多次通關所增益後的獎金SP</summary> 
    public int CalPveLootMax_SP(S_Pve_Tmp pveTmp, int guid/*PveTmp的TableID, 除以10後會是Event/PVE關卡用*/)
    {
        if (null == pveTmp)
            return 0;

        int iHardLv = GetPveHardLv(guid);
        float modRate = 0.4f;
        return (int)(pveTmp.SPBonus_All * (1.0f + (modRate * iHardLv)));
    }

    /// <summary>(PVE)取得多次通關所增益後的獎金SP[經營]</summary> 
    public int CalPveLootMax_SP_Biz(S_Pve_Tmp pveTmp, int guid/*PveTmp的TableID, 除以10後會是Event/PVE關卡用*/)
    {
        if (null == pveTmp)
            return 0;

        int iHardLv = GetPveHardLv(guid);
        float modRate = 0.4f;
        return (int)(pveTmp.SPBonus_Biz * (1.0f + (modRate * iHardLv)));
    }

    /// <summary>(Event)取得多次通關所增益後的獎金金幣</summary> 
    public int CalEventLootMax_Gold(S_Event_Tmp eventTmp, int progress)
    {
        if (null == eventTmp )
            return 0;

        // Negative progress is treated as 0, so the bonus never drops below the base.
        progress = Math.Max(0, progress);
        float fRateBonus = 0.4f;
        return (int)(eventTmp.GoldBonus_All * (1.0f + (fRateBonus * (float)progress)));
    }

    /// <summary>(Event)取得多次通關所增益後的獎金SP</summary> 
    public int CalEventLootMax_SP(S_Event_Tmp eventTmp, int progress)
    {
        if (null == eventTmp )
            return 0;

        progress = Math.Max(0, progress);
        float fRateBonus = 0.4f;
        return (int)(eventTmp.SPBonus_All * (1.0f + (fRateBonus * (float)progress)));
    }

    /// <summary>刪除超過24小時的戰鬥歷程</summary> 
    public void DelExpireCombatHistory()
    {    
        // 取得當前時間
        DateTime utcTime = DateTime.UtcNow;
        // Entries created a day or more before corrected UTC now are expired.
        utcTime = utcTime.Add(Project2App.instance.CorrectionTime);

        List<int> expireDef = new List<int>();
        expireDef.Clear();

        foreach (KeyValuePair<int, S_CombatHistory> pair in combatHistoryDef)
        {
            if(pair.Value.createTime.AddDays(1) <= utcTime)
            {
                expireDef.Add(pair.Key);
            }
        }

        // Keys are collected first and removed after the scan, because changing the collection
        // inside the foreach would invalidate its enumerator.
        foreach (Int32 arg in expireDef)
        {
            combatHistoryDef.Remove(arg);
        }
    }

    /// <summary>更新Cycle累積時間</summary>
    public void LoginBonusUpdate(int reset)
    {
        // A reset value of 1 starts a new cycle and tells the login reward UI to show its update
        // message. Progress is then incremented in every case, so a fresh cycle starts at 1, and
        // the UI is refreshed.
        if (reset == 1)
        {
            ResetLoginBonusData();
            Singleton<GUILoginReward>.instance.SetShowUpdateMsg();
        }
        loginBonusData.progress += 1;
        Singleton<GUILoginReward>.instance.UpdateUI();
    }

    /// <summary>重置Cycle資料</summary>
    public void ResetLoginBonusData()
    {
        // Init runs first. pvpLv and progress are set afterwards, so the gift box IDs below come
        // from the current PVP level.
        loginBonusData.Init();

        loginBonusData.pvpLv = baseRoleData.pvpLv;
        loginBonusData.progress = 0;

        // 取得禮包開始ID
        int id = GameDefine.TMP_GIFTBOX_LOGINBONUS_STARTID + (loginBonusData.pvpLv - 1) * 100;
        // Gift box IDs run consecutively from TMP_GIFTBOX_LOGINBONUS_STARTID + (pvpLv - 1) * 100.
        // PVP level 3 fills start+200, start+201 and so on, for ROLE_MAX_LOGINBONUS entries.
        for (int i = 0; i < GameDefine.ROLE_MAX_LOGINBONUS; ++i)
            loginBonusData.giftBoxTmpID[i] = id + i;
    }

    /// <summary>取得以GameSys時區為基作為"每日","每週","每月"的時區判斷修正數值</summary>
    public int GetSpecHourByTimeZone()
    {
        // Shifts the configured reset hour by the whole-hour part of the local UTC offset, then
        // wraps the result into 0..23. For example, 4 with offset +8 gives 12, and 4 with offset
        // -10 gives -6 + 24 = 18.
        System.TimeSpan offset = System.TimeZone.CurrentTimeZone.GetUtcOffset(System.DateTime.Now);

        int iSpecHour = Project2App.instance.m_GameSysDailyResetHour;
        iSpecHour += offset.Hours;

        if (iSpecHour < 0)
            iSpecHour += 24;
        else
            iSpecHour %= 24;

        return iSpecHour;
    }

    /// <summary>是否跨越每日時區</summary>
    public static bool IsCrossSpecHour(DateTime time1, DateTime time2, int specHour)
    {
        // 驗證時班
        if (specHour < 0 || specHour > 23)
            return false;

        // 相等
        if (time1 == time2)
            return false;

        // The times are swapped when needed so that time1 is the earlier one. Equal times never
        // count as a crossing.
        DateTime timePre;

        // 一定要確保time1 <= time2
        if (time1 > time2)
        {
            timePre = time1;
            time1   = time2;
            time2   = timePre;
        }

        // The next reset is specHour on time1's day, or on the next day when time1 is already at
        // or past that hour. For example, with specHour 4 and time1 at 10:00 on day D, the reset
        // is D+1 04:00, so time2 at D+1 05:00 crosses and D+1 03:00 does not.
        timePre = time1;
        if (time1.Hour >= specHour)
        {
            timePre = timePre.AddDays(1);
        }

        DateTime timeReset = new DateTime(timePre.Year, timePre.Month, timePre.Day, specHour, 0, 0);

        return (timeReset <= time2);
    }
    
    /// <summary>是否跨越每月時區</summary>
    public static bool IsCrossMonthAndHour(DateTime time1, DateTime time2, int specHour)
    {
        // 只有箝制在1號0~24的判斷
        if (specHour < 0 || specHour > 23)
            return false;

        // 不跨越的狀況
        if (time1 == time2)
            return false;

        if (time1 > time2)
        {
            DateTime timePre = time1;
            time1 = time2;
            time2 = timePre;
        }

        // The next monthly reset is the 1st at specHour: in the same month if time1 is on the 1st
        // before that hour, otherwise on the 1st of the next month. For example, time1 on the 15th
        // with specHour 4 gives a reset on next month's 1st at 04:00.
        DateTime timePre2 = time1;
        if (time1.Day != 1 || time1.Hour >= specHour)
            timePre2 = timePre2.AddMonths(1);

        DateTime timeReset = new DateTime(timePre2.Year, timePre2.Month, 1, specHour, 0, 0);

        return (timeReset <= time2);
    }

    // [userGuideFlag]用來給InGame中的布局引導開啟能力的設定
    /// <summary>取得[UserGuide]標記</summary>
    public bool GetUserGuideFlag(int flagID)
    {
        // IDs 0..31 map to bits of userGuideFlag1 and 32..63 to bits of userGuideFlag2, so ID 40
        // reads bit 8 of the second word. Any other ID reads as false.
        if (flagID >= 0 && flagID <= 31)
        {
            if ((baseRoleData.userGuideFlag1 >> flagID & 1) == 1)
                return true;
        }
        else if (flagID >= 32 && flagID <= 63)
        {
            flagID -= 32;
            if ((baseRoleData.userGuideFlag2 >> flagID & 1) == 1)
                return true;
        }
        return false;
    }
    
    /// <summary>設定[UserGuide]標記</summary>
    public void SetUserGuideFlag(int flagID, bool value)
    {
        // Uses the same bit layout as GetUserGuideFlag to clear or set a bit. Out-of-range IDs
        // leave both words unchanged.
        if (flagID >= 0 && flagID <= 31)
        {
            if (false == value)
                baseRoleData.userGuideFlag1 = baseRoleData.userGuideFlag1 & ~(1 << flagID);
            else
                baseRoleData.userGuideFlag1 = baseRoleData.userGuideFlag1 | (1 << flagID);
        }
        else if (flagID >= 32 && flagID <= 63)
        {
            flagID -= 32;
            if (false == value)
                baseRoleData.userGuideFlag2 = baseRoleData.userGuideFlag2 & ~(1 << flagID);
            else
                baseRoleData.userGuideFlag2 = baseRoleData.userGuideFlag2 | (1 << flagID);
        }
    }

    /// <summary>確認是否可以按下新對手按鈕 (SRC: C_GUIPKAssign.cs)</summary>
    public bool CheckHavePKDefCitizen()
    {
        // True when this object's pkDefCitizen holds at least one entry.
        if (0 >= pkDefCitizen.Count)
        {
            return false;
        }

        return true;
    }

    /// <summary>取得PvP狩獵對手的刷新CD讀秒數量</summary> 
    public int GetPvpRivalListCD_ByCastleLv()
    {
        // Fixed at 21600 seconds (6 hours); the castle level is not consulted.
        return 21600;
    }

    /// <summary>取得該建築物模板的建築物個數</summary> 
    public int GetSpecBuildingCount(S_Unit_Tmp unitTmp)
    {
        if (null == unitTmp)
            return 0;

        // type只能建築物
        if (false == IsBuildingUnit(unitTmp.Type))
            return 0;

        // tmpID/20, 取同一組建築物去Find
        int iType = unitTmp.GUID / 20;
        // Template GUIDs are grouped in blocks of 20, so GUID 45 counts every building with a
        // tmpID of 40..59 as the same kind. Non-building types return 0.
        int iResult = 0;

        foreach (KeyValuePair<int, S_BuildingData> pair in buildingData)
        {
            if ((pair.Value.tmpID / 20) == iType)
                iResult++;
        }

        return iResult;
    }


    /// <summary>取得特定裝飾物Index的個數件數</summary> 
    public int GetDecoCount_ByTmpID(int tmpID)
    {
        // Counts exact tmpID matches, without the block-of-20 grouping that GetSpecBuildingCount
        // uses.
        int iCounter = 0;

        foreach (KeyValuePair<int, S_DecoData> pair in decoData)
        {
            if (pair.Value.tmpID == tmpID)
                iCounter++;
        }

        return iCounter;
    }

    /// <summary>取得特定陷阱Index的個數件數</summary> 
    public int GetTrapCount_ByTmpID(int tmpID)
    {
        int iCounter = 0;

        foreach (KeyValuePair<int, S_TrapData> pair in trapData)
        {
            if (pair.Value.tmpID == tmpID)
                iCounter++;
        }

        return iCounter;
    }

    // 獲取當前event
    public S_Event_Tmp GetEventTmp()
    {
        // The event ID is the number after the first underscore in the account name, divided by
        // 10, so a name ending in _123 gives event 12. With no underscore the whole name is
        // parsed, and a non-numeric remainder makes Convert.ToInt32 throw.
        int eventId = Convert.ToInt32(accountData.accountName.Substring(accountData.accountName.IndexOf("_") + 1)) / 10;
        return GameDataDB.EventDB.GetData(eventId);
    }
}
