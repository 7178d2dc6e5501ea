/*
 * Connects the farm-side gameplay requests to the game server's replies. Static methods check a
 * request against the role data in Project2App.instance.roleSystem and the GameDataDB templates.
 * When a check fails they report it with GUIMessageBox.DebugShow and return false; otherwise they
 * build a JSONPG_CtoS packet and hand it to SwdServerService.send, and several of them change
 * local gold, SP, building or god power data before sending. Replies arrive through the listeners
 * registered in initServerHandler, which cast the payload, show a message box for a failed result
 * code and refresh the open GUI singletons on success. Requests that call
 * GUIWaitServerResponse.Show or SetItemMallPointTransfer are matched in their reply handlers by
 * CloseEX, or by LogItemMallPointTransfer on the success path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using UnityEngine;
using Object = System.Object;
using Robot;

/// <summary>
/// Holds no fields. The instance side only receives packets and the static side only sends them,
/// and the two meet through Project2App.instance, the role data and the GUI singletons. The
/// constructor only hands the application to BaseHandler.
/// </summary>
public class JsonSlot_Farm : BaseHandler
{
    //*** Server Service Handle ***//
    public JsonSlot_Farm(NetGameApplication gameApplication)
        : base(gameApplication)
    {
    }

	/// <summary>
	/// Binds each server-to-client packet ID to a payload Type and a handler. Every handler that
	/// reads its payload first casts the Object argument to the Type given here, so the Type column
	/// and the handler's cast must change together; a mismatch makes the cast throw
	/// InvalidCastException when the packet arrives.
	/// </summary>
	protected override void initServerHandler()
	{
        registerServerListener(PacketID.ENUM_JSONPG_StoC_MultiEditResult          , typeof(JSONPG_StoC_MultiEditResult                  ), _JSONPG_StoC_MultiEditResult          );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_UnitCreateResult         , typeof(JSONPG_StoC_UnitCreateResult                 ), _JSONPG_StoC_UnitCreateResult         );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_UnitCreateCancelResult   , typeof(JSONPG_StoC_UnitCreateCancelResult           ), _JSONPG_StoC_UnitCreateCancelResult   );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BuildingUpgradeResult    , typeof(JSONPG_StoC_BuildingUpgradeResult            ), _JSONPG_StoC_BuildingUpgradeResult    );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BuildingUpgradeCancelRs  , typeof(JSONPG_StoC_BuildingUpgradeCancelRs          ), _JSONPG_StoC_BuildingUpgradeCancelRs  );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerCreateResult     , typeof(JSONPG_StoC_GodPowerCreateResult             ), _JSONPG_StoC_GodPowerCreateResult     );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerCreateCancelResult, typeof(JSONPG_StoC_GodPowerCreateCancelResult        ), _JSONPG_StoC_GodPowerCreateCancelResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerUpgradeResult    , typeof(JSONPG_StoC_GodPowerUpgradeResult            ), _JSONPG_StoC_GodPowerUpgradeResult    );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerUpgradeCancelRs  , typeof(JSONPG_StoC_GodPowerUpgradeCancelRs          ), _JSONPG_StoC_GodPowerUpgradeCancelRs  );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetVisitorGiftResult     , typeof(JSONPG_StoC_GetVisitorGiftResult             ), _JSONPG_StoC_GetVisitorGiftResult     );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_TrapCreateResult         , typeof(JSONPG_StoC_TrapCreateResult                 ), _JSONPG_StoC_TrapCreateResult         );
        // TrapSetup replies are registered, but _JSONPG_StoC_TrapSetupResult has an empty body, so
        // a reply to TrapSetup has no effect on the client whether it succeeded or not.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_TrapSetupResult          , typeof(JSONPG_StoC_TrapSetupResult                  ), _JSONPG_StoC_TrapSetupResult          );
        // BuildingCompleted and GodPowerCompleted answer no request sent from this class; neither
        // handler reads a result code, and both act as notices that update the map or the temple
        // view.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BuildingCompleted        , typeof(JSONPG_StoC_BuildingCompleted                ), _JSONPG_StoC_BuildingCompleted        );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GodPowerCompleted        , typeof(JSONPG_StoC_GodPowerCompleted                ), _JSONPG_StoC_GodPowerCompleted        );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BuildingAssignResult     , typeof(JSONPG_StoC_BuildingAssignResult             ), _JSONPG_StoC_BuildingAssignResult     );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetBunkerDefPosResult    , typeof(JSONPG_StoC_SetBunkerDefPosResult            ), _JSONPG_StoC_SetBunkerDefPosResult    );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CitizenIntensifyResult   , typeof(JSONPG_StoC_CitizenIntensifyResult           ), _JSONPG_StoC_CitizenIntensifyResult   );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CitizenEvolutionResult   , typeof(JSONPG_StoC_CitizenEvolutionResult           ), _JSONPG_StoC_CitizenEvolutionResult   );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetCitizenStaffLockResult, typeof(JSONPG_StoC_SetCitizenStaffLockResult      ), _JSONPG_StoC_SetCitizenStaffLockResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_BarrackDeployResult      , typeof(JSONPG_StoC_BarrackDeployResult               ), _JSONPG_StoC_BarrackDeployResult      );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_VisitorEmployResult      , typeof(JSONPG_StoC_VisitorEmployResult               ), _JSONPG_StoC_VisitorEmployResult      );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_VisitSomeoneResult       , typeof(JSONPG_StoC_VisitSomeoneResult                ), _JSONPG_StoC_VisitSomeoneResult       );
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SendZoneMsgResult        , typeof(JSONPG_StoC_SendZoneMsgResult                 ), _JSONPG_StoC_SendZoneMsgResult        );
	}
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_MultiEditResult(Object data)
    {
        // Failure pattern shared by most result handlers. The operation's own string from
        // GameDataDB.StrID is joined to StrID(7106), which is used as a format string for the
        // numeric result code; a result whose enum value is 4 fills the placeholder with 4. A
        // successful multi-edit needs nothing further here.
        JSONPG_StoC_MultiEditResult _Data = (JSONPG_StoC_MultiEditResult)data;

        if (_Data.emResult != ENUM_MultiEditResult.ENUM_MultiEditRs_Success)
        {
            string txt = GameDataDB.StrID(7138) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            // A failed edit ends the session: the box is shown, then DisconnectGameServer runs.
            // The assign, bunker, citizen, barrack, visitor, visit and zone-message handlers
            // further down report failure without disconnecting.
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_UnitCreateResult(Object data)
    {
        JSONPG_StoC_UnitCreateResult _Data = (JSONPG_StoC_UnitCreateResult)data;

        if (_Data.emResult != ENUM_UnitCreateResult.ENUM_UnitCreateRs_Success)
        {
            string txt = GameDataDB.StrID(7139) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
        
        // Pairs with the SetItemMallPointTransfer call that UnitCreate makes right after sending.
        // Only the success path reaches this log, tagged ItemMallPointTransfer_BuildingCreate.
        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)ItemMallLog.ItemMallPointTransfer_BuildingCreate);
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_UnitCreateCancelResult(Object data)
    {
        JSONPG_StoC_UnitCreateCancelResult _Data = (JSONPG_StoC_UnitCreateCancelResult)data;

        if (_Data.emResult != ENUM_UnitCreateCancelResult.ENUM_UnitCreateCancelRs_Success)
        {
            string txt = GameDataDB.StrID(7140) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_BuildingUpgradeResult(Object data)
    {
        JSONPG_StoC_BuildingUpgradeResult _Data = (JSONPG_StoC_BuildingUpgradeResult)data;

        if (_Data.emResult != ENUM_BuildingUpgradeResult.ENUM_BuildingUpgradeRs_Success)
        {
            string txt = GameDataDB.StrID(7141) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }

        // BuildingUpgrade has already applied DataUpdateForUpgrade to the local building before
        // sending. On success, the transfer it marked as pending is logged under the same
        // BuildingCreate tag that unit creation uses.
        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)ItemMallLog.ItemMallPointTransfer_BuildingCreate);
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_BuildingUpgradeCancelRs(Object data)
    {
        JSONPG_StoC_BuildingUpgradeCancelRs _Data = (JSONPG_StoC_BuildingUpgradeCancelRs)data;

        if (_Data.emResult != ENUM_BuildingUpgradeCancelRs.ENUM_BuildingUpgradeCancelRs_Success)
        {
            // BuildingUpgradeCancel has already refunded gold and rolled the building record back
            // locally before this reply arrives. On failure this handler restores nothing, shows
            // the box and disconnects.
            string txt = GameDataDB.StrID(7142) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_GodPowerCreateResult(Object data)
    {
        JSONPG_StoC_GodPowerCreateResult _Data = (JSONPG_StoC_GodPowerCreateResult)data;

        if (_Data.emResult != ENUM_GodPowerCreateResult.ENUM_GodPowerCreateRs_Success)
        {
            string txt = GameDataDB.StrID(7143) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }

        // God power creation and god power upgrade both log under
        // ItemMallPointTransfer_PraymentCreate. This matches the SetItemMallPointTransfer calls
        // made by GodPowerCreate and GodPowerUpgrade.
        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)ItemMallLog.ItemMallPointTransfer_PraymentCreate);
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_GodPowerCreateCancelResult(Object data)
    {
        JSONPG_StoC_GodPowerCreateCancelResult _Data = (JSONPG_StoC_GodPowerCreateCancelResult)data;

        if (_Data.emResult != ENUM_GodPowerCreateCancelResult.ENUM_GodPowerCreateCancelRs_Success)
        {
            // GodPowerCreateCancel has already returned SP and lowered wait counts locally. A
            // failure reply shows the box and disconnects, with no local undo in this handler.
            string txt = GameDataDB.StrID(7144) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }

    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_GodPowerUpgradeResult(Object data)
    {
        JSONPG_StoC_GodPowerUpgradeResult _Data = (JSONPG_StoC_GodPowerUpgradeResult)data;

        if (_Data.emResult != ENUM_GodPowerUpgradeResult.ENUM_GodPowerUpgradeRs_Success)
        {
            string txt = GameDataDB.StrID(7145) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }

        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)ItemMallLog.ItemMallPointTransfer_PraymentCreate);
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_GodPowerUpgradeCancelRs(Object data)
    {
        JSONPG_StoC_GodPowerUpgradeCancelRs _Data = (JSONPG_StoC_GodPowerUpgradeCancelRs)data;

        if (_Data.emResult != ENUM_GodPowerUpgradeCancelResult.ENUM_GodPowerUpgradeCancelRs_Success)
        {
            // GodPowerUpgradeCancel has already reset upgradeTime and refunded half the upgrade
            // cost before sending. Failure here only shows the box and disconnects.
            string txt = GameDataDB.StrID(7146) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_GetVisitorGiftResult(Object data)
    {
        JSONPG_StoC_GetVisitorGiftResult _Data = (JSONPG_StoC_GetVisitorGiftResult)data;

        if (_Data.emResult != ENUM_GetVisitorGiftResult.ENUM_GetVisitorGiftRs_Success)
        {
            // GetVisitorGift changes no local data before sending, so success needs no action
            // here; only failure is reported, followed by a disconnect.
            string txt = GameDataDB.StrID(7147) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_TrapCreateResult(Object data)
    {
        // Trap creation follows the same shape. TrapCreate changes nothing locally, so success has
        // no effect in this handler.
        JSONPG_StoC_TrapCreateResult _Data = (JSONPG_StoC_TrapCreateResult)data;

        if (_Data.emResult != ENUM_TrapCreateResult.ENUM_TrapCreateRs_Success)
        {
            string txt = GameDataDB.StrID(7147) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            Project2App.instance.serverSevice.DisconnectGameServer();
            return;
        }
    }

    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_TrapSetupResult(Object data)
    {
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_BuildingCompleted(Object data)
    {
        // iGUID names the completed building. The handler either completes that building on the
        // live map at once or appends the GUID to BuildingCompleteDuringCombat to be handled
        // later.
        JSONPG_StoC_BuildingCompleted _Data = (JSONPG_StoC_BuildingCompleted)data;
        int _iBuildingGUID = _Data.iGUID;

        // Completions of type FlashDOne, Offline or OfflineRival are dropped outright: nothing is
        // completed on the map and nothing is queued.
        if (_Data.emType == ENUM_BuildingCompletedType.ENUM_BuildingCompletedType_FlashDOne
            || _Data.emType == ENUM_BuildingCompletedType.ENUM_BuildingCompletedType_Offline
            || _Data.emType == ENUM_BuildingCompletedType.ENUM_BuildingCompletedType_OfflineRival)
            return;

        // Live map objects are touched only when the main game mode is active and the map has
        // finished initialising. In any other mode the GUID goes to the queue in the outer else
        // branch.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.Mode_Main && Project2App.instance.mapManager.IsMapInitialed == true)
        {
            //建造中的建築是從施工地產生的
            Building targetBuilding = Project2App.instance.mapManager.FindBuilding(_iBuildingGUID);

            // If the map lookup finds nothing and the GUID equals MovingBuildingGUID, the Building
            // component is taken from m_MovingBuilding. A building that is being moved therefore
            // still completes.
            if (targetBuilding == null && Project2App.instance.mapManager.MovingBuildingGUID == _iBuildingGUID)
            {
                targetBuilding = Project2App.instance.mapManager.m_MovingBuilding.GetComponent<Building>();
            }
            

            if (targetBuilding != null)
            {
                // The building's own state picks the completion call: Build runs BuildingComplete
                // and Upgrade runs UpgradeComplete. A found building in any other state is left as
                // it is and is not queued.
                if (targetBuilding.State == ENUM_BuildingState.ENUM_BuildingState_Build)
                    targetBuilding.BuildingComplete();
                else if (targetBuilding.State == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
                    targetBuilding.UpgradeComplete();
            }
            else
            {
                //建築物的狀態改變在戰鬥場景期間, 先將戰鬥場景結束時需要通知的完成訊息記錄起來, 等戰鬥結束返回主場景時再通知
                Project2App.instance.BuildingCompleteDuringCombat.Add(_iBuildingGUID);
            }

            //特殊處理:同步通知GUIBuilding裡的儲藏庫中的物件
            if(Project2App.instance.mapManager.RoadEditMode == true && Singleton<GUIBuildingStorage>.instance.CheckHaveBuildingDataByGUID(_iBuildingGUID) == true)
            {
                // In road-edit mode, a building held in the storage menu is handled through a data
                // copy read after the map completion above. If the copy's state is Upgrade, the
                // storage record is upgraded and every slot is redrawn.
                // UnitInStorageMenuUpgradeComplete is called for a stored building whatever its
                // state.
                S_BuildingData _BuildingDataCopyTemp = Project2App.instance.mapManager.GetBuildingDataCopy(_iBuildingGUID);
                if(_BuildingDataCopyTemp.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
                {
                    Singleton<GUIBuildingStorage>.instance.UpgradeBuildingData(_iBuildingGUID);
                    Singleton<GUIBuildingStorage>.instance.RefreshSlotAll();
                }
                Project2App.instance.mapManager.UnitInStorageMenuUpgradeComplete(_iBuildingGUID);
            }
        }
        else
        {
            //建築物的狀態改變在戰鬥場景期間, 先將戰鬥場景結束時需要通知的完成訊息記錄起來, 等戰鬥結束返回主場景時再通知
            Project2App.instance.BuildingCompleteDuringCombat.Add(_iBuildingGUID);
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_GodPowerCompleted(Object data)
    {
        // The payload is neither cast nor read; all handling is left to
        // GUITemple.GodPowerCompleteByServerNote.
        Singleton<GUITemple>.instance.GodPowerCompleteByServerNote();
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_BuildingAssignResult(Object data)
    {
        // Closes the wait overlay that BuildingAssign opened with Show. It runs before any result
        // check, so the overlay closes on failure as well as on success.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        JSONPG_StoC_BuildingAssignResult _Data = (JSONPG_StoC_BuildingAssignResult)data;

        // A failed assignment only shows the box. The session stays connected, and no map or GUI
        // state below is changed.
        if (_Data.emResult != ENUM_BuildingAssignResult.ENUM_BuildingAssignRs_Success)
        {
            string txt = GameDataDB.StrID(7148) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        // Pairs with the Before logs in BuildingAssign, printing the building's state and business
        // start time once the server has replied.
        Debug.Log("After emState:" + Project2App.instance.roleSystem.GetRoleData().buildingData[_Data.iBuildingGUID].state);
        Debug.Log("After tStartTime:" + Project2App.instance.roleSystem.GetRoleData().buildingData[_Data.iBuildingGUID].business.startTime);

        //實際進駐後刷新建築物選單
        if (GUIHUD.instance.IsBuildingMenuOpen() == true)
        {
            // An open building menu is closed and then reopened for the assigned building, which
            // rebuilds it from the current data.
            GUIHUD.instance.CloseBuildingMenu();
            GUIHUD.instance.OpenBuildingMenu(_Data.iBuildingGUID);
        }

        // The later steps need the building's template type, so a missing building record or
        // template ends the handler with an error log. The menu refresh above has already run by
        // then.
        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[_Data.iBuildingGUID];
        if (_BuildingData == null)
        {
            Debug.LogError("buildingData is null!");
            return;
        }
        S_Unit_Tmp _BuildingTemplete = GameDataDB.UnitDB.GetData(_BuildingData.tmpID);
        if (_BuildingTemplete == null)
        {
            Debug.LogError("buildingTemplete is null!");
            return;
        }
        //地圖上的建築物實際進駐
        Building _Building = Project2App.instance.mapManager.FindBuilding(_Data.iBuildingGUID);
        // Bunkers and other buildings take different follow-ups: a bunker asks the server for a
        // defence position, while any other building moves citizen agents on the map.
        if (_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            // A citizen GUID of -1 skips the defence-position request. Otherwise the first empty
            // deploy point found on the map is sent through SetBunkerDefPos, and its reply arrives
            // in _JSONPG_StoC_SetBunkerDefPosResult.
            if (_Data.iCitizenGUID != -1)
            {
                int deployPoint = Project2App.instance.mapManager.FindEmptyDeployPoint(_Data.iBuildingGUID);
                //送伺服器,決定堡壘居民防守位置(語意是居民所指派的建築埠位置)
                SetBunkerDefPos(_Data.iBuildingGUID, _Data.iPos, deployPoint);  //已加入送伺服器取得,之後才實際增添
            }

            // 顯示堡壘的佈署點
            if ( Project2App.instance.mapManager.IsDeployMode() == true )
                Project2App.instance.mapManager.ShowDeployPoint();
        }
        else
        {
            //agent的回家行為改變
            if (Project2App.instance.mapManager.AgentManager != null)
            {
                // When an AgentManager exists, the new citizen's agent is sent to work at the
                // building and iOrgCitizenGUID, the citizen previously in that position, is
                // dismissed. Without an AgentManager no agent changes happen.
                Project2App.instance.mapManager.AgentManager.SendCitizenToWorking(_Data.iCitizenGUID,
                    Project2App.instance.mapManager.FindBuilding(_Data.iBuildingGUID));
                //Replace assign desk, related原本進駐工作的居民要離去
                Project2App.instance.mapManager.AgentManager.DismissCitizen(_Data.iOrgCitizenGUID);
            }
        }

        // When the mini citizen list is visible, its selection moves to the newly assigned
        // citizen.
        if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(_Data.iCitizenGUID);
        }

        if (Singleton<GUIBuilding>.instance.gameObject.activeInHierarchy == true)
        {           
            // When GUIBuilding is visible, it marks the assigned citizen on its job or guard
            // button and resets its selection content before the guide check below.
            Singleton<GUIBuilding>.instance.SetSelectFrameOnAssignJobOrGuardButton(_Data.iCitizenGUID);
            Singleton<GUIBuilding>.instance.resetSelectContent();

            //等待國王接見堡壘完成->彈出下一筆引導
            if (_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                // This guide step runs only after Guide16_Bunker_1 has played and while
                // Guide31_Bunker_8_1 has not. A bunker outside the Disable state shows user guide
                // 525. A disabled bunker instead marks Guide31_Bunker_8_1 as played, and that
                // makes this condition false on later replies.
                if (Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)UserGuide.Guide16_Bunker_1) == true
                    && Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID((int)UserGuide.Guide31_Bunker_8_1) == false)
                {
                    if (_BuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
                    {
                        Singleton<GUIUserGuide>.instance.ShowUserGuide(525);
                    }
                    else
                    {
                        Singleton<GUIUserGuide>.instance.SetUserGuidePlayed((int)UserGuide.Guide31_Bunker_8_1);
                    }
                }
            }
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_SetBunkerDefPosResult(Object data)
    {
        // SetBunkerDefPos changes no local data, so a successful reply needs nothing here. A
        // failure shows the box without disconnecting.
        JSONPG_StoC_SetBunkerDefPosResult _Data = (JSONPG_StoC_SetBunkerDefPosResult)data;

        if (_Data.emResult != ENUM_SetBunkerDefPosResult.ENUM_SetBunkerDefPosRs_Success)
        {
            string txt = GameDataDB.StrID(7149) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_CitizenIntensifyResult(Object data)
    {
        JSONPG_StoC_CitizenIntensifyResult _Data = (JSONPG_StoC_CitizenIntensifyResult)data;

        // CloseEX runs before the switch, so the wait state ends for every result code.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        switch(_Data.emResult)
        {
            case ENUM_CitizenIntensifyResult.ENUM_CitizenIntensifyRs_Success:
                {
                    // Only the Success case updates the intensify screen and logs the transfer
                    // that CitizenIntensify marked as pending. Every other code falls to default
                    // and is shown with its number, and the session stays connected.
                    Singleton<GUICitizenIntensify>.instance.IntensifySuccssProcess();

                    Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)ItemMallLog.ItemMallPointTransfer_CitizenIntensify);
                }
                break;
            default:
                {
                    string txt = GameDataDB.StrID(7150) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
                    Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
                }
                break;
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_CitizenEvolutionResult(Object data)
    {
        JSONPG_StoC_CitizenEvolutionResult _Data = (JSONPG_StoC_CitizenEvolutionResult)data;

        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        // On failure the code is shown and the session is kept. On success GUICitizenEvolution is
        // notified and the pending transfer from CitizenEvolution is logged.
        if (_Data.emResult != ENUM_CitizenEvolutionResult.ENUM_CitizenEvolutionRs_Success)
        {
            string txt = GameDataDB.StrID(7151) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        Singleton<GUICitizenEvolution>.instance.EvolutionSuccess();

        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)ItemMallLog.ItemMallPointTransfer_CitizenEvolution);
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_SetCitizenStaffLockResult(Object data)
    {
        JSONPG_StoC_SetCitizenStaffLockResult _Data = (JSONPG_StoC_SetCitizenStaffLockResult)data;

        // The staff lock is written to local data only here, after the server accepts it;
        // SetCitizenStaffLock itself changes nothing locally.
        if (_Data.emResult != ENUM_SetCitizenStaffLockResult.ENUM_SetCitizenStaffLockRs_Success)
        {
            string txt = GameDataDB.StrID(7152) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        int _iGUID = _Data.iGUID;
        S_CitizenData _CitizenData = null;
        // TryGetValue leaves _CitizenData null when the GUID is unknown. The handler then returns
        // quietly without refreshing any list.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(_iGUID, out _CitizenData);

        if (_CitizenData == null)
            return;

        // Convert.ToBoolean maps the integer lock flag: 0 gives false and any other value, such as
        // 1 or 2, gives true.
        _CitizenData.optionFlag.StuffLock = Convert.ToBoolean(_Data.iLock);
    

        // Each of the five citizen-related panels is refreshed only when its singleton reports
        // m_IsAwake and its GameObject is active in the hierarchy; hidden panels are skipped.
        if (Singleton<GUICitizenList_Min>.m_IsAwake == true && Singleton<GUICitizenList_Min>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenList_Min>.instance.UpdateRoleCitizenData(Project2App.instance.roleSystem.GetRoleData().roleDBID, _CitizenData);
        }

        if (Singleton<GUICitizenListNew_Mini>.m_IsAwake == true && Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenListNew_Mini>.instance.UpdateRoleCitizenData(Project2App.instance.roleSystem.GetRoleData().roleDBID, _CitizenData);
            Singleton<GUICitizenListNew_Mini>.instance.RefreshCitizenListAll();
        }

        if (Singleton<GUICitizenListNew_Full>.m_IsAwake == true && Singleton<GUICitizenListNew_Full>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenListNew_Full>.instance.UpdateRoleCitizenData(Project2App.instance.roleSystem.GetRoleData().roleDBID, _CitizenData);
            Singleton<GUICitizenListNew_Full>.instance.m_CitizenListDynamicListController.RefreshAllListObject();
            Singleton<GUICitizenListNew_Full>.instance.RefreshButton();
        }

        if (Singleton<GUISummonResult>.m_IsAwake == true && Singleton<GUISummonResult>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUISummonResult>.instance.RefreshSlotAll();
        }
        
        if (Singleton<GUICitizenchipSummon>.m_IsAwake == true && Singleton<GUICitizenchipSummon>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenchipSummon>.instance.RefreshLockStatus();
        }
    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_BarrackDeployResult(Object data)
    {
        JSONPG_StoC_BarrackDeployResult _Data = (JSONPG_StoC_BarrackDeployResult)data;

        // CloseEX runs before the result check, so the wait state ends even on failure.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (_Data.emResult != ENUM_BarrackDeployResult.ENUM_BarrackDeployRs_Success)
        {
            string txt = GameDataDB.StrID(7153) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        // Add and Switch both write iCitizenGUID into barrack position iPos, and Del writes -1 to
        // clear that position. Any other deploy type changes no barrack data, but the GUI below is
        // still refreshed.
        if(_Data.emType == ENUM_BarrackDeployType.ENUM_BarrackDeployType_Add)
        {
            Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos( Project2App.instance.roleSystem.GetRoleData().roleDBID,
                                                                        _Data.iPos,
                                                                        _Data.iCitizenGUID);
        }
        else if (_Data.emType == ENUM_BarrackDeployType.ENUM_BarrackDeployType_Switch)
        {
            Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID,
                                                                        _Data.iPos,
                                                                        _Data.iCitizenGUID);
        }
        else if (_Data.emType == ENUM_BarrackDeployType.ENUM_BarrackDeployType_Del)
        {
            Project2App.instance.roleSystem.UpdateRoleBarrackDataByPos(Project2App.instance.roleSystem.GetRoleData().roleDBID,
                                                                        _Data.iPos,
                                                                        -1);
        }


        // The GUIBarrack slots are redrawn unconditionally. The mini citizen list is refreshed,
        // and its remove button updated, only while it is active.
        Singleton<GUIBarrack>.instance.RefreshSlot();

        if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUICitizenListNew_Mini>.instance.RefreshCitizenListAll();
            Singleton<GUICitizenListNew_Mini>.instance.ScalemRemoveButton();
        }

    }
    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_VisitorEmployResult(Object data)
    {
        JSONPG_StoC_VisitorEmployResult _Data = (JSONPG_StoC_VisitorEmployResult)data;

        // The wait overlay and the purchase confirmation window are both closed before the result
        // is read, so both close on failure too.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        //關閉購買確認視窗
        Singleton<GUIGuestMercenary>.instance.CloseEX();

        if (_Data.emResult != ENUM_VisitorEmployResult.ENUM_VisitorEmployRs_Success)
        {
            string txt = "";
            switch(_Data.emResult)
            {
                // The two point-related failures share StrID(7155) with no result code appended.
                // Every other failure gets StrID(7154) plus the formatted code.
                case ENUM_VisitorEmployResult.ENUM_VisitorEmployRs_ItemMallPointFail:
                case ENUM_VisitorEmployResult.ENUM_VisitorEmployRs_VisiotrEmployLogFail:
                    txt = GameDataDB.StrID(7155);
                    break;

                default:
                    txt = GameDataDB.StrID(7154) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
                    break;
            }
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //透過agentmanager使discharge中的visitor消逝
        if (_Data.iTmpID == -1)
        {
            // An iTmpID of -1 is the give-up case, which VisitorEmploy sends when called with
            // tmpID -1. In that case m_Ronin is set to give up and no point transfer is logged.
            // Any other template ID hires it and logs the pending transfer.
            Project2App.instance.mapManager.AgentManager.m_Ronin.SetGiveUp();
            return;
        }

        Project2App.instance.mapManager.AgentManager.m_Ronin.SetHire();

        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)ItemMallLog.ItemMallPointTransfer_VisitorEmploy);
    }

    private void _JSONPG_StoC_VisitSomeoneResult(System.Object data)
    {
        JSONPG_StoC_VisitSomeoneResult _Data = (JSONPG_StoC_VisitSomeoneResult)data;

        // Closes the overlay that VisitSomeone opened with Show.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        // Success starts the visit on m_VisitSystem; each failure code selects one of the fixed
        // texts below.
        if (_Data.emResult == ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_Success)
        {
            //通知 VisitSystem 開始拜訪
            Project2App.instance.m_VisitSystem.StartVisit();
        }
        else
        {
            // These texts have no language table id, so they are shown as written.
            string txt = "";
            switch (_Data.emResult)
            {
                case ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_GetRoleFail:
                    //禁止訪問
                    txt = "工會 拜訪他人失敗_1";
                    break;
                case ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_OpenIDNotExit:
                    //openID is not exit
                    txt = "工會 拜訪他人失敗_2";
                    break;
                case ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_QueryFail:
                    txt = "工會 拜訪他人失敗_3";
                    break;
                default:
                    //未知情形
                    txt = "工會 拜訪他人失敗_4";
                    break;
            }
            Singleton<GUIMessageBox>.instance.Show(txt, "工會 拜訪他人", ENUM_MessageBoxType.OK);
        }

        // EndReciveData runs on both branches and is given the success flag. It closes the receive
        // window that VisitSomeone opened with StartReciveData.
        Project2App.instance.m_VisitSystem.EndReciveData(_Data.emResult == ENUM_VisitSomeoneResult.ENUM_VisitSomeoneRs_Success);
    }

    //--------------------------------------------------------------------------------------//
    private void _JSONPG_StoC_SendZoneMsgResult(Object data)
    {
        JSONPG_StoC_SendZoneMsgResult _Data = (JSONPG_StoC_SendZoneMsgResult)data;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        // On success GUIGuildChannel is told that the zone message went out. A failure shows
        // StrID(7169) with the code and leaves the channel untouched.
        if (_Data.emResult != ENUM_SendZoneMsgResult.ENUM_SendZoneMsgRs_Success)
        {
            var txt = GameDataDB.StrID(7169) + string.Format(GameDataDB.StrID(7106), (int)_Data.emResult);
            Singleton<GUIMessageBox>.instance.Show(txt, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);

            return;
        }
        Singleton<GUIGuildChannel>.instance.SendZoneMessageSucceed();
    }
    //*** Server Service Function ***//
    public static void MultiEdit(int[] GUIDs_R,
                                int[] TmpIDs_R,
                                int[] Xs_R,
                                int[] Ys_R,
                                int[] GUIDs_B,
                                int[] Xs_B,
                                int[] Ys_B,
                                int[] GUIDs_D,
                                int[] Xs_D,
                                int[] Ys_D)
    {
        // Sends three groups of parallel arrays unchanged. The _R group also carries template IDs,
        // while the _B and _D groups carry GUIDs with X and Y. No template or local data is
        // checked, and a failed reply disconnects in _JSONPG_StoC_MultiEditResult.
        JSONPG_CtoS_MultiEdit _Data = new JSONPG_CtoS_MultiEdit();
        _Data.GUIDs_R = GUIDs_R;
        _Data.TmpIDs_R = TmpIDs_R;
        _Data.Xs_R = Xs_R;
        _Data.Ys_R = Ys_R;

        _Data.GUIDs_B = GUIDs_B;
        _Data.Xs_B = Xs_B;
        _Data.Ys_B = Ys_B;

        _Data.GUIDs_D = GUIDs_D;
        _Data.Xs_D = Xs_D;
        _Data.Ys_D = Ys_D;

        SwdServerService.send(_Data);

        //--------------------------------------------------------------------------//
    }
    //--------------------------------------------------------------------------------------//
    public static bool UnitCreate(ENUM_UnitType type, int guid, int tmpID, int x, int y)
    {
        // The client-side checks come first, and each one reports through DebugShow and returns
        // false before anything is sent. The template must exist, must not be marked CantEdit, and
        // its EnableLv must not exceed the castle level.
        S_Unit_Tmp _UnitTemplate = GameDataDB.UnitDB.GetData(tmpID);
        if(_UnitTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_UnitCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_UnitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            // Decoration GUIDs are sent reduced by 1000, so a guid of 1005 goes out as 5. Only the
            // local parameter changes, so the caller's value is unaffected even if a later check
            // returns false.
            guid -= 1000;
        }

        if (_UnitTemplate.CantEdit == 1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("此場景單位不可編輯", "JSONPG_CtoS_UnitCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int _nCastleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        // A template with EnableLv 6 is rejected at castle level 5, while equal levels pass.
        if(_UnitTemplate.EnableLv > _nCastleLv)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("主堡等級不足", "JSONPG_CtoS_UnitCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_UnitCreate _Data = new JSONPG_CtoS_UnitCreate();
        // PKID is set explicitly from PacketID here, as in UnitCreateCancel, UnitDestroy and
        // UnitMove.
        _Data.PKID = (int)PacketID.ENUM_JSONPG_CtoS_UnitCreate;
        _Data.emType = type;
        _Data.iGUID = guid;
        _Data.iTmpID = tmpID;
        _Data.x = x;
        _Data.y = y;
        SwdServerService.send(_Data);

        // Marks a point transfer as pending after the send; _JSONPG_StoC_UnitCreateResult logs it
        // on success.
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool UnitCreateCancel(ENUM_UnitType type, int guid)
    {
        // Only building unit types have their record looked up. That record must exist and still
        // be in the Build state, and its tmpID replaces the starting value of -1. For any other
        // type, the template lookup below uses -1 and passes only if UnitDB returns a template for
        // that ID.
        int _nTmpID = -1;
        if (C_RoleDataEx.IsBuildingUnit(type) == true)
        {
            S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
            if(_BuildingData == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位資料", "JSONPG_CtoS_UnitCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            if (_BuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Build)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "JSONPG_CtoS_UnitCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            _nTmpID = _BuildingData.tmpID;
        }

        S_Unit_Tmp _UnitTemplate = GameDataDB.UnitDB.GetData(_nTmpID);
        if (_UnitTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_UnitCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_UnitTemplate.CantEdit == 1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("此場景單位不可編輯", "JSONPG_CtoS_UnitCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // No local data changes before sending, and the reply handler disconnects on failure.
        JSONPG_CtoS_UnitCreateCancel _Data = new JSONPG_CtoS_UnitCreateCancel();
        _Data.PKID = (int)PacketID.ENUM_JSONPG_CtoS_UnitCreateCancel;
        _Data.emType = type;
        _Data.iGUID = guid;
        SwdServerService.send(_Data);

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool UnitDestroy(ENUM_UnitType type, int guid)
    {
        // The template ID comes from the road record for roads, and from the building record for
        // buildings and decorations. Any other type keeps 0 and depends on UnitDB's entry for that
        // ID.
        int _nTmpID = 0;//Template ID
        if (type == ENUM_UnitType.ENUM_UnitType_Road)
        {
            S_RoadData _RoadData = Project2App.instance.roleSystem.GetRoleData().roadData[guid];
            if (_RoadData == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位資料", "JSONPG_CtoS_UnitDestroy Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
            _nTmpID = _RoadData.tmpID;
        }
        else if (C_RoleDataEx.IsBuildingUnit(type) == true || type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
            if (_BuildingData == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位資料", "JSONPG_CtoS_UnitDestroy Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
            _nTmpID = _BuildingData.tmpID;
        }

        S_Unit_Tmp _UnitTemplate = GameDataDB.UnitDB.GetData(_nTmpID);

        if (_UnitTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_UnitDestroy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_UnitTemplate.CantEdit == 1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("此場景單位不可編輯", "JSONPG_CtoS_UnitCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int _nGUID = guid;
        // Here the type argument decides the 1000 offset, whereas UnitMove decides it by the
        // template's Type. A decoration with guid 1012 is sent as 12.
        if(type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            _nGUID -= 1000;
        }

        JSONPG_CtoS_UnitDestroy _Data = new JSONPG_CtoS_UnitDestroy();
        _Data.PKID = (int)PacketID.ENUM_JSONPG_CtoS_UnitDestroy;
        _Data.emType = type;
        _Data.iGUID = _nGUID;
        SwdServerService.send(_Data);

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool UnitMove(ENUM_UnitType type, int guid, int newX, int newY)
    {
        int _nTmpID = 0;//Template ID
        // Only buildings and decorations look up a record; any other type checks the template for
        // ID 0.
        if (C_RoleDataEx.IsBuildingUnit(type) == true || type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
            if (_BuildingData == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位資料", "JSONPG_CtoS_UnitMove Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
            _nTmpID = _BuildingData.tmpID;
        }

        S_Unit_Tmp _UnitTemplate = GameDataDB.UnitDB.GetData(_nTmpID);

        if (_UnitTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_UnitMove Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_UnitTemplate.CantEdit == 1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("此場景單位不可編輯", "JSONPG_CtoS_UnitMove Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int _nGUID = guid;
        // The offset decision reads the template's Type, so a record whose template is a
        // decoration has 1000 subtracted whatever type argument was passed.
        if (_UnitTemplate.Type == ENUM_UnitType.ENUM_UnitType_Deco)
        {
            _nGUID -= 1000;
        }

        JSONPG_CtoS_UnitMove _Data = new JSONPG_CtoS_UnitMove();
        _Data.PKID = (int)PacketID.ENUM_JSONPG_CtoS_UnitMove;
        _Data.emType = type;
        _Data.iGUID = _nGUID;
        _Data.iNewX = newX;
        _Data.iNewY = newY;
        SwdServerService.send(_Data);

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool BuildingUpgrade(int guid)
    {
        // The map Building drives the two capability checks, both called with true, which run
        // before any data lookup. Either one returning false ends the request without a DebugShow
        // in this method.
        Building _Building = Project2App.instance.mapManager.FindBuilding(guid);
        
        //是否可以升級
        if (_Building.CanUpgradeNotCheckResources(true) == false)
        {
            return false;
        }

        //建築物升級狀態下是否可以使用
        if (_Building.CanFunctionBuildingUpgrade(true) == false)
        {
            return false;
        }

        //Template Related
        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
        if(_BuildingData == null)
        {
            Debug.LogWarning("buildingData == null");
            return false;
        }

        // The upgraded template is read at the next template ID, so tmpID 305 upgrades to 306; if
        // 306 is missing, a warning is logged and the upgrade stops.
        S_Unit_Tmp _UnitTemplate_New = GameDataDB.UnitDB.GetData(_BuildingData.tmpID + 1);
        if(_UnitTemplate_New == null)
        {
            Debug.LogWarning("unitTmp_New == null");
            return false;
        }

        if (_UnitTemplate_New.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
        {
            Singleton<GUIMessageBox>.instance.DebugShow("主堡等級不足", "DataUpdateForUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // A Castle upgrade has a second gate: the role's gameLv must reach the new template's
        // BuildLimit. For example, gameLv 9 against BuildLimit 10 is refused.
        if(_UnitTemplate_New.Type == ENUM_UnitType.ENUM_UnitType_Castle)
        {
            if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv < _UnitTemplate_New.BuildLimit)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("建設等級不足", "DataUpdateForUpgrade Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }

        //暫時更新建築物資訊
        _Building.DataUpdateForUpgrade();


        // By this point DataUpdateForUpgrade has already updated the local building. The reply
        // handler logs the pending transfer on success and disconnects on failure.
        JSONPG_CtoS_BuildingUpgrade _Data = new JSONPG_CtoS_BuildingUpgrade();
        _Data.iGUID = guid;
        SwdServerService.send(_Data);

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool BuildingUpgradeCancel(int guid)
    {
        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[guid];
        if(_BuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The current template and the one before it (tmpID - 1) must both exist; the earlier one
        // supplies the values the record rolls back to.
        S_Unit_Tmp _BuildingTemplate = GameDataDB.UnitDB.GetData(_BuildingData.tmpID);
        if(_BuildingTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp _BuildingTemplate_Org = GameDataDB.UnitDB.GetData(_BuildingData.tmpID - 1);
        if (_BuildingTemplate_Org == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Cancelling is allowed only while the record is in the Upgrade state.
        if(_BuildingData.state != ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        //暫時給予返還的金幣
        int _nReturnGold = _BuildingTemplate.Cost / 2;
        // The refund is half the current template's Cost using integer division, so a Cost of 1001
        // returns 500 gold. AddGold runs before the rollback, and if it fails the record is left
        // unchanged and nothing is sent.
        if(Project2App.instance.roleSystem.AddGold(_nReturnGold, false) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("給予金幣失敗", "BuildingUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }



        //暫時把建築物資訊改成升級前狀態
        _BuildingData.tmpID = _BuildingTemplate_Org.GUID;
        // The record goes back to the previous template with that template's Attr.MaxHP as full
        // HP. createTime becomes the server-corrected current time, UtcNow plus CorrectionTime.
        _BuildingData.hp = _BuildingTemplate_Org.Attr.MaxHP;
        _BuildingData.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;


        JSONPG_CtoS_BuildingUpgradeCancel _Data = new JSONPG_CtoS_BuildingUpgradeCancel();
        _Data.iGUID = guid;
        SwdServerService.send(_Data);

        return true;
    }
    /// <summary>
    /// Sends an empty repair packet with no checks and no local change, and returns true.
    /// </summary>
    public static bool BuildingRepair() 
    {
        JSONPG_CtoS_BuildingRepair _Data = new JSONPG_CtoS_BuildingRepair();
        SwdServerService.send(_Data);

        return true;
    }

    /// <summary>
    /// Passes the building GUID and count through without checks and returns true.
    /// </summary>
    public static bool BusinessHarvest(int buildingGUID, int count)
    {
        JSONPG_CtoS_BusinessHarvest _Data = new JSONPG_CtoS_BusinessHarvest();
        _Data.iBuildingGUID = buildingGUID;
        _Data.iCount = count;
        SwdServerService.send(_Data);

        return true;
    }
    
    //--------------------------------------------------------------------------------------//
    public static bool GodPowerCreate(int pos, int count)
    {
        // pos must be -1 to 4 and count 1 to 20. A pos of -1 fills every owned god power: count is
        // then only range-checked and sent, while the local amounts are worked out per power
        // below.
        if (pos < -1 || pos >= 5 || count <= 0 || count > 20)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The temple is located through GetFunctionBuildingData by unit type rather than by a
        // GUID.
        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if(_BuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp _UnitTemplate = GameDataDB.UnitDB.GetData(_BuildingData.tmpID);
        if(_UnitTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿場景單位樣版", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The temple must not be under construction or upgrade, and no god power may be upgrading,
        // before any local count changes.
        if(_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build ||
            _BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿狀態不正確", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if(Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() == true)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力升級時不可生產神力", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        // A single position goes through GodPowerCreateForClient with the requested count; a false
        // result stops the request before anything is sent.
        if(pos > -1)
        {
            if(GodPowerCreateForClient(pos, count, false) == false)
            {
                return false;
            }
        }
        else if(pos == -1)
        {
            // Fill-all walks the role's godPower dictionary and uses each key as a position. Each
            // owned power with a template is topped up to MaxHeap: with MaxHeap 10, nowCount 3 and
            // waitCount 2 it queues 5 more. Powers already at or above MaxHeap are skipped.
            foreach (KeyValuePair<int, S_GodPower> kvp in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                if(GUITemple.GetIsOwnGodPower(kvp.Key) == true)
                {
                    S_GodPower_Tmp _GodPowerTemplateTemp = GUITemple.GetGodPowerTemplate(kvp.Key);
                    if(_GodPowerTemplateTemp != null)
                    {
                        int _nGodPowerCnt = kvp.Value.nowCount + kvp.Value.waitCount;
                        if(_nGodPowerCnt < _GodPowerTemplateTemp.MaxHeap)
                        {
                            int _nGiveCount = _GodPowerTemplateTemp.MaxHeap - _nGodPowerCnt;
                            if (GodPowerCreateForClient(kvp.Key, _nGiveCount, true) == false)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
        }


        //刷新Temple生產時間
        Singleton<GUITemple>.instance.GodPowerCreateProcessInvoke();
        // After the local counts change, GUITemple recalculates production, redraws if it is awake
        // and active, and refreshes its building time. The pray-all buttons on the HUD, PVE and
        // PVP screens are then updated before the request is sent.
        if (Singleton<GUITemple>.m_IsAwake == true && Singleton<GUITemple>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUITemple>.instance.RefreshDataAll();
        }
        Singleton<GUITemple>.instance.RefreshBuildingTime();

        if (GUIHUD.instance != null)
        {
            GUIHUD.instance.UpdatePrayAllButton();
        }
        if (Singleton<GUIPVE>.m_IsAwake == true && Singleton<GUIPVE>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUIPVE>.instance.UpdatePrayAllButton();
        }
        if (Singleton<GUIPVP>.m_IsAwake == true && Singleton<GUIPVP>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUIPVP>.instance.UpdatePrayAllButton();
        }


        //請求生產
        JSONPG_CtoS_GodPowerCreate _Data = new JSONPG_CtoS_GodPowerCreate();
        _Data.iPos = pos;
        _Data.iCount = count;
        // The packet carries the original pos and count, so for fill-all the server receives -1
        // and the caller's count.
        SwdServerService.send(_Data);

        // The pending transfer is logged by _JSONPG_StoC_GodPowerCreateResult on success.
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        return true;
    }
    //--------------------------------------------------------------------------------------//
    private static bool GodPowerCreateForClient(int pos, int count, bool bCreateAll)
    {
        // Applies one position's creation to local data. The god power template ID is (pos + 1) *
        // 10 + lv, so position 2 at level 3 reads template 33.
        S_GodPower _GodPowerTemp = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
        if(_GodPowerTemp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int _nGodPowerTmpID = ((pos + 1) * 10) + _GodPowerTemp.lv;
        S_GodPower_Tmp _GodPowerTemplateTemp = GameDataDB.GodPowerDB.GetData(_nGodPowerTmpID);

        if(_GodPowerTemplateTemp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Templates whose CreateTime or UpgradeTime exceeds 1728000 are rejected before anything
        // changes.
        if(_GodPowerTemplateTemp.CreateTime > 1728000 || _GodPowerTemplateTemp.UpgradeTime > 1728000)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力樣版資料錯誤", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (_BuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The template's EnableLv is compared with the temple's current building level from
        // GetBuildingLv.
        if(_GodPowerTemplateTemp.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(_BuildingData))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿等級不足", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The stack limit is MaxHeap capped at 20. With MaxHeap 25 the limit is 20; then with
        // nowCount 12 and waitCount 5, a count of 4 makes 21 and is refused, while 3 is accepted.
        int _nGodPowerMaxCount = Math.Min(_GodPowerTemplateTemp.MaxHeap, 20);

        if(_GodPowerTemp.nowCount + _GodPowerTemp.waitCount + count > _nGodPowerMaxCount)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力空間已滿", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        //增加等待量, 若已在生產, 增加會自動處理於刷新
        _GodPowerTemp.waitCount += count;
        // A createOrder of 0 means the power is not in the production order, so it takes the next
        // free order from GetGPFreeCreateOrder. A power that already has an order keeps it.
        if (_GodPowerTemp.createOrder == 0)
        {
            _GodPowerTemp.createOrder = Project2App.instance.roleSystem.GetRoleData().GetGPFreeCreateOrder();
        }

        //若沒有正在生產的神力, 則把剛新增的神力順位設為最高[2014/05/07: 修改為沒有正在生產神力時再把createTime設為今天]
        if(_GodPowerTemp.createOrder == 1 && _GodPowerTemp.createTime <= new DateTime(1970, 1, 1))
        {
            // A createTime at or before the fixed marker the code compares against means the power
            // is not producing. Only the power at order 1 with that marker gets a start time, the
            // corrected current time, so a power already producing keeps its original start.
            _GodPowerTemp.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
        }

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool GodPowerCreateCancel(int pos, int count)
    {

        // A pos of -1 cancels all queued creation; otherwise pos is 0 to 4, and count must be 1 to
        // 20 in both cases. Cancelling also requires at least one power to be creating.
        if (pos < -1 || pos >= 5 || count <= 0 || count > 20)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (_BuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating() == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("沒有可取消的神力", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        //暫時把生產的神力退還資源
        int _nReturnTotalSp = 0;
        // Cancel-all refunds CreateCost times waitCount (capped at 20) for every power that has a
        // template and a positive waitCount. CreateCost 50 with waitCount 3 returns 150 SP. The SP
        // is added once as a total, then CancelAllGPCreating clears the creation state.
        if(pos == -1)//若是退還所有神力
        {
            foreach (KeyValuePair<int, S_GodPower> kvp in Project2App.instance.roleSystem.GetRoleData().godPower)
            {
                int _nGodPowerTmpID = ((kvp.Key + 1) * 10) + kvp.Value.lv;
                S_GodPower_Tmp _GodPowerTemplateTemp = GameDataDB.GodPowerDB.GetData(_nGodPowerTmpID);

                if (_GodPowerTemplateTemp != null)
                {
                    if(kvp.Value.waitCount > 0)
                    {
                        int _nTempCount = Math.Min(kvp.Value.waitCount, 20);
                        _nReturnTotalSp += (_GodPowerTemplateTemp.CreateCost * _nTempCount);
                    }
                }
            }
            //給予SP
            if (_nReturnTotalSp > 0)
                Project2App.instance.roleSystem.AddSP(_nReturnTotalSp, false);

            
            Project2App.instance.roleSystem.GetRoleData().CancelAllGPCreating();
            
        }
        else
        {
            S_GodPower _GodPowerTemp = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
            if (_GodPowerTemp == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            int _nGodPowerTmpID = ((pos + 1) * 10) + _GodPowerTemp.lv;
            S_GodPower_Tmp _GodPowerTemplateTemp = GameDataDB.GodPowerDB.GetData(_nGodPowerTmpID);

            if (_GodPowerTemplateTemp == null)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            // A single cancel needs waitCount above zero and count no greater than it, so with
            // waitCount 3 a count of 4 is refused.
            if(_GodPowerTemp.waitCount <= 0)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("神力資料不正確", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }

            if(count > _GodPowerTemp.waitCount)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
            
            // count is capped at 20 once more before the refund of CreateCost times count. That
            // same count is subtracted from waitCount and sent in the packet.
            count = Math.Min(count, 20);
            

            _nReturnTotalSp = _GodPowerTemplateTemp.CreateCost * count;

            //給予SP
            if (_nReturnTotalSp > 0)
                Project2App.instance.roleSystem.AddSP(_nReturnTotalSp, false);



            // When waitCount falls to zero, the power gives up its order through
            // UpdateGPCreateOrder_CreateCancel. If its createTime is past the marker, it was the
            // one producing, and production passes on.
            _GodPowerTemp.waitCount -= count;
            
            
            if (_GodPowerTemp.waitCount <= 0)
            {
                //要取消的神力已無等待量, 把生產順位重置為沒有
                Project2App.instance.roleSystem.GetRoleData().UpdateGPCreateOrder_CreateCancel(_GodPowerTemp.createOrder);


                //若是要取消的神力剛剛好是生產最高順位者
                if (_GodPowerTemp.createTime > new DateTime(1970, 1, 1))
                {
                    // The cancelled power's createTime returns to the marker. The power at the
                    // highest remaining order, if a position is returned, starts producing at the
                    // corrected current time once its template is confirmed.
                    _GodPowerTemp.createTime = new DateTime(1970, 1, 1);

                    int _nHighestCreateOrderPos = Project2App.instance.roleSystem.GetRoleData().GetGPHighestCreateOrderPos();
                    if (_nHighestCreateOrderPos >= 0)
                    {
                        S_GodPower _GodPowerTemp2 = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(_nHighestCreateOrderPos);
                        if (_GodPowerTemp2 == null)
                        {
                            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                            return false;
                        }

                        _nGodPowerTmpID = ((_nHighestCreateOrderPos + 1) * 10) + _GodPowerTemp2.lv;
                        _GodPowerTemplateTemp = GameDataDB.GodPowerDB.GetData(_nGodPowerTmpID);

                        if (_GodPowerTemplateTemp == null)
                        {
                            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerCreateCancel Failed!", ENUM_MessageBoxType.OK);
                            return false;
                        }

                        _GodPowerTemp2.createTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                    }
                }
            }
        }


        //刷新Temple生產時間
        Singleton<GUITemple>.instance.GodPowerCreateProcessInvoke();
        // Temple production and display are refreshed after the local changes and before the
        // cancel packet is sent.
        if (Singleton<GUITemple>.m_IsAwake == true && Singleton<GUITemple>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUITemple>.instance.RefreshDataAll();
        }
        Singleton<GUITemple>.instance.RefreshBuildingTime();

        //請求取消
        JSONPG_CtoS_GodPowerCreateCancel _Data = new JSONPG_CtoS_GodPowerCreateCancel();
        _Data.iPos = pos;
        _Data.iCount = count;
        SwdServerService.send(_Data);

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool GodPowerUpgrade(int pos)
    {
        // An upgrade takes a single position from 0 to 4, and -1 is not accepted. The temple must
        // be idle, and no god power may be upgrading or creating.
        if (pos < 0 || pos >= 5)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (_BuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp _UnitTemplate = GameDataDB.UnitDB.GetData(_BuildingData.tmpID);
        if (_UnitTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿場景單位樣版", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build ||
            _BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿狀態不正確", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerUpgrading() == true)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已有正在升級中的神力", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().IsAnyGodPowerCreating() == true)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力生產時不可升級神力", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        
        //檢查神力資料及神力樣版
        S_GodPower _GodPowerTemp = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
        if (_GodPowerTemp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Levels up to 10 continue. The current template is (pos + 1) * 10 + lv and the upgraded
        // one is that ID plus 1, so position 1 at level 3 reads templates 23 and 24.
        if(_GodPowerTemp.lv > 10)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力等級已達上限", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int _nGodPowerTmpID = ((pos + 1) * 10) + _GodPowerTemp.lv;
        S_GodPower_Tmp _GodPowerTemplateTemp = GameDataDB.GodPowerDB.GetData(_nGodPowerTmpID);
        if (_GodPowerTemplateTemp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_GodPower_Tmp _GodPowerTemplateTemp_Upgrade = GameDataDB.GodPowerDB.GetData(_nGodPowerTmpID + 1);
        if (_GodPowerTemplateTemp_Upgrade == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_GodPowerTemplateTemp.CreateTime > 1728000 || _GodPowerTemplateTemp.UpgradeTime > 1728000)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神力樣版資料錯誤", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The upgraded template's EnableLv, not the current one's, is compared with the temple
        // level.
        if (_GodPowerTemplateTemp_Upgrade.EnableLv > Project2App.instance.roleSystem.GetRoleData().GetBuildingLv(_BuildingData))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿等級不足", "JSONPG_CtoS_GodPowerUpgrade Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        //給予神力升級時間
        _GodPowerTemp.upgradeTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        // Setting upgradeTime to the corrected current time marks this power as upgrading.
        // GUITemple then recalculates and redraws before the request is sent and a point transfer
        // is marked pending.
        Singleton<GUITemple>.instance.GodPowerUpgradeProcessInvoke();
        if (Singleton<GUITemple>.m_IsAwake == true && Singleton<GUITemple>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUITemple>.instance.RefreshDataAll();
        }
        Singleton<GUITemple>.instance.RefreshBuildingTime();

        
        JSONPG_CtoS_GodPowerUpgrade _Data = new JSONPG_CtoS_GodPowerUpgrade();
        _Data.iPos = pos;
        SwdServerService.send(_Data);

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool GodPowerUpgradeCancel(int pos)
    {
        if(pos < 0 || pos >= 5)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數不正確", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
        if (_BuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp _UnitTemplate = GameDataDB.UnitDB.GetData(_BuildingData.tmpID);
        if (_UnitTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿場景單位樣版", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_GodPower _GodPowerTemp = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
        if (_GodPowerTemp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int _nGodPowerTmpID = ((pos + 1) * 10) + _GodPowerTemp.lv;
        S_GodPower_Tmp _GodPowerTemplateTemp = GameDataDB.GodPowerDB.GetData(_nGodPowerTmpID);
        if (_GodPowerTemplateTemp == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力樣版", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // A power counts as upgrading only while upgradeTime is after the marker; at or before it
        // there is nothing to cancel.
        if (_GodPowerTemp.upgradeTime <= new DateTime(1970, 1, 1))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("神殿狀態不正確", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        //暫時給測試用SP
        int _nReturnSp = _GodPowerTemplateTemp.UpgradeCost / 2;
        // Half of the current template's UpgradeCost is refunded using integer division, so 75
        // gives 37 SP. If AddSP fails, upgradeTime stays set and nothing is sent; otherwise
        // upgradeTime goes back to the marker.
        if (Project2App.instance.roleSystem.AddSP(_nReturnSp, false) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("給予SP失敗", "JSONPG_CtoS_GodPowerUpgradeCancel Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        //重置神力資料的升級時間
        _GodPowerTemp.upgradeTime = new DateTime(1970, 1, 1);

        Singleton<GUITemple>.instance.GodPowerUpgradeProcessInvoke();
        if (Singleton<GUITemple>.m_IsAwake == true && Singleton<GUITemple>.instance.gameObject.activeInHierarchy == true)
        {
            Singleton<GUITemple>.instance.RefreshDataAll();
        }
        Singleton<GUITemple>.instance.RefreshBuildingTime();

        JSONPG_CtoS_GodPowerUpgradeCancel _Data = new JSONPG_CtoS_GodPowerUpgradeCancel();
        _Data.iPos = pos;
        SwdServerService.send(_Data);

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool GetVisitorGift(int castleLv_C, int giftPos)
    {
        // giftPos must be 0 to 10 and indexes the template's Gifts. The template is keyed by the
        // castle level that the caller passes.
        if(giftPos < 0 || giftPos >= 11)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("獎勵位置不正確", "JSONPG_CtoS_GetVisitorGift Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        S_VisitorGift_Tmp _VisitorGiftTemplate = GameDataDB.VisitorGiftDB.GetData(castleLv_C);
        if(_VisitorGiftTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得樣版", "JSONPG_CtoS_GetVisitorGift Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        
        // The total claim count must be below MaxCount_Total. A gift of type ItemmallPoint must
        // also keep visitorGift_IM below MaxCount_IM.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_Total >= _VisitorGiftTemplate.MaxCount_Total)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法領取", "JSONPG_CtoS_GetVisitorGift Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        //若該獎勵是鑽石, 則特別判斷每天次數(Enum_VisitorGiftType_Type MIN~SP均不需要判斷, 因為MaxCount_Total不會設成高於MaxCount_每日)
        if(_VisitorGiftTemplate.Gifts[giftPos].Type == ENUM_VisitorGiftType.ENUM_VisitorGiftType_ItemmallPoint)
        {
            if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorGift_IM >= _VisitorGiftTemplate.MaxCount_IM)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("無法領取", "JSONPG_CtoS_GetVisitorGift Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }
        
        

        JSONPG_CtoS_GetVisitorGift _Data = new JSONPG_CtoS_GetVisitorGift();
        _Data.iCastleLv_C = castleLv_C;
        _Data.iGiftPos = giftPos;
        SwdServerService.send(_Data);

        return true;
    }
    public static bool TrapCreate(int iGUID, int iTmpID)
    {
        S_Trap_Tmp _TrapTemplate = GameDataDB.TrapDB.GetData(iTmpID);
        if(_TrapTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得樣版", "JSONPG_CtoS_TrapCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The owned count is clamped to 0..30 and used as the index into EnableLv, so each
        // purchase can have its own castle level requirement; owning 4 reads EnableLv[4]. A count
        // of 30 means the stack is full, so the index reaches at most 29.
        int _iCount = Project2App.instance.roleSystem.GetRoleData().GetTrapCount_ByTmpID(iTmpID);
        _iCount = Math.Min(_iCount, 30);
        _iCount = Math.Max(0, _iCount);

        if(_iCount == 30)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已達堆疊上限", "JSONPG_CtoS_TrapCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // An EnableLv entry of -1 closes purchase at that stack size; otherwise the castle level
        // must reach that entry.
        if(_TrapTemplate.EnableLv[_iCount] == -1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("未開放購買", "JSONPG_CtoS_TrapCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if(Project2App.instance.roleSystem.GetRoleData().GetCastleLv() < _TrapTemplate.EnableLv[_iCount])
        {
            Singleton<GUIMessageBox>.instance.DebugShow("主堡等級不足", "JSONPG_CtoS_TrapCreate Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        

        JSONPG_CtoS_TrapCreate _Data = new JSONPG_CtoS_TrapCreate();
        _Data.iGUID = iGUID;
        _Data.iTmpID = iTmpID;

        SwdServerService.send(_Data);

        return true;
    }

    /// <summary>
    /// Sends the trap and road GUID arrays without checks, and the registered reply handler does
    /// nothing.
    /// </summary>
    public static bool TrapSetup(int[] TrapGUIDs, int[] RoadGUIDs)
    {
        JSONPG_CtoS_TrapSetup _Data = new JSONPG_CtoS_TrapSetup();
        _Data.TrapGUIDs = TrapGUIDs;
        _Data.RoadGUIDs = RoadGUIDs;

        SwdServerService.send(_Data);

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool BuildingAssign(int buildingGUID, int pos, int citizenGUID)
    {
        // These Before logs pair with the After logs in _JSONPG_StoC_BuildingAssignResult.
        Debug.Log("Before emState:" + Project2App.instance.roleSystem.GetRoleData().buildingData[buildingGUID].state);
        Debug.Log("Before tStartTime:" + Project2App.instance.roleSystem.GetRoleData().buildingData[buildingGUID].business.startTime);

        //檢查建築物狀態
        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[buildingGUID];
        if(_BuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp _BuildingTemplate = GameDataDB.UnitDB.GetData(_BuildingData.tmpID);
        if(_BuildingTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Only the Build state blocks assignment, so an upgrading building can still take
        // citizens.
        if (_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build )
        {
            Singleton<GUIMessageBox>.instance.DebugShow("建造中不可指派", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Valid positions run from 0 to MaxCitizen - 1, with MaxCitizen capped at 3. MaxCitizen 5
        // allows 0, 1 and 2, and MaxCitizen 0 allows none.
        int _nMaxCitizen = Math.Min(_BuildingTemplate.MaxCitizen, 3);

        if (pos >= _nMaxCitizen || pos < 0)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("進駐位置錯誤", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if(C_RoleDataEx.IsCanAssignCitizenBuildingUnit(_BuildingTemplate.Type) == false)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("單位類型錯誤", "JSONPG_CtoS_BuildingAssign Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_BuildingAssign _Data = new JSONPG_CtoS_BuildingAssign();
        _Data.iBuildingGUID = buildingGUID;
        _Data.iPos = pos;
        _Data.iCitizenGUID = citizenGUID;
        SwdServerService.send(_Data);

        // The wait overlay is shown only after the send and is closed by CloseEX at the start of
        // the reply handler.
        Singleton<GUIWaitServerResponse>.instance.Show();

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool SetBunkerDefPos(int buildingGUID, int pos, int defPosIndex)
    {
        //檢查建築物狀態
        S_BuildingData _BuildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[buildingGUID];
        if (_BuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Unit_Tmp _BuildingTemplate = GameDataDB.UnitDB.GetData(_BuildingData.tmpID);
        if (_BuildingTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_BuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("建造中不可設定堡壘居民防守位置", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Uses the same position range as BuildingAssign. The building must also be a bunker, and
        // the slot's citizenGUID must not be -1, so a defence position can be set only for an
        // occupied slot.
        int _nMaxCitizen = Math.Min(_BuildingTemplate.MaxCitizen, 3);

        if (pos >= _nMaxCitizen || pos < 0)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民位置錯誤", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_BuildingTemplate.Type != ENUM_UnitType.ENUM_UnitType_Bunker)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("單位類型錯誤", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if(_BuildingData.bunker.citizenGUID[pos] == -1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民位置錯誤", "JSONPG_CtoS_SetBunkerDefPos Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_SetBunkerDefPos _Data = new JSONPG_CtoS_SetBunkerDefPos();
        _Data.iBuildingGUID = buildingGUID;
        _Data.iPos = pos;
        _Data.iDefPosIndex = defPosIndex;
        SwdServerService.send(_Data);

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool CitizenIntensify(int guid, int[] sourceGUIDList)
    {
        S_CitizenData _CitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[guid];
        if(_CitizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "JSONPG_CtoS_CitizenIntensify Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Citizen_Tmp _CitizenTemplate = GameDataDB.CitizenDB.GetData(_CitizenData.tmpID);
        if(_CitizenTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_CitizenIntensify Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Citizens of type STUFF cannot be the target. The target is also refused at or above its
        // maximum normal level, or once exp reaches GameDefine.ROLE_MAX_CITIZEN_EXP.
        if(_CitizenTemplate.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("目標居民類型不正確", "JSONPG_CtoS_CitizenIntensify Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if(_CitizenData.normalLV >= Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(_CitizenData.tmpID) ||
            _CitizenData.exp >= GameDefine.ROLE_MAX_CITIZEN_EXP)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已到最高等級,或經驗值已達上限", "JSONPG_CtoS_CitizenIntensify Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        


        JSONPG_CtoS_CitizenIntensify _Data = new JSONPG_CtoS_CitizenIntensify();
        _Data.iGUID = guid;
        _Data.SourceGUIDList = sourceGUIDList;
        // After sending, the source citizens are handed to AgentManager.SetWillDeleteCitizenList
        // when an AgentManager exists. sourceGUIDList is not checked against the role data here.
        SwdServerService.send(_Data);

        //吞噬列表中的居民(**此過程請勿丟出訊息視窗**)
        if (Project2App.instance.mapManager.AgentManager != null)
            Project2App.instance.mapManager.AgentManager.SetWillDeleteCitizenList(sourceGUIDList);


        // The pending transfer is logged by _JSONPG_StoC_CitizenIntensifyResult, only on Success.
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool CitizenEvolution(int type, int guid)
    {
        S_CitizenData _CitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[guid];
        if (_CitizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_Citizen_Tmp _C_Templaye = GameDataDB.CitizenDB.GetData(_CitizenData.tmpID);
        if (_C_Templaye == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (_C_Templaye.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民類型不正確", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // The evolved template is at tmpID + 1. The evolution costs come from the CitizenEvolution
        // template keyed by the current StarLV.
        S_Citizen_Tmp _C_NextTemplaye = GameDataDB.CitizenDB.GetData(_CitizenData.tmpID + 1);
        if (_C_NextTemplaye == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        S_CitizenEvolution_Tmp _CE_Templaye = GameDataDB.CitizenEvolutionDB.GetData(_C_Templaye.StarLV);
        if (_CE_Templaye == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民升星樣版", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Evolution needs the citizen at its maximum normal level; any lower level is refused.
        if (_CitizenData.normalLV < Project2App.instance.roleSystem.GetRoleData().GetCitizenMaxNormalLV(_CitizenData.tmpID))
        {
            Singleton<GUIMessageBox>.instance.DebugShow("等級不正確", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // An intensify template must exist at (next StarLV * 100) + (normalLV - 1), so next star 4
        // at normal level 30 reads 429.
        int _CI_TmpID = (_C_NextTemplaye.StarLV * 100) + (_CitizenData.normalLV - 1);
        S_Intensify_Tmp _CI_Templaye = GameDataDB.IntensifyDB.GetData(_CI_TmpID);
        if (_CI_Templaye == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民升級強化樣版", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        int _iCitizenType = (int)_C_Templaye.Type;
        // evolutionPoint is indexed by the citizen type's integer value and must cover
        // ResourceCost.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.evolutionPoint[_iCitizenType] < _CE_Templaye.ResourceCost)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("進化資源不足", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        // Type 0 pays in gold and type 1 in item mall points, each checked against the evolution
        // template's cost; any other type is refused.
        if (type == 0)
        {
            if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.gold < _CE_Templaye.GoldCost)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("金幣不足", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }
        else if (type == 1)
        {
            if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() < _CE_Templaye.ItemmallPointCost)
            {
                Singleton<GUIMessageBox>.instance.DebugShow("鑽石不足", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
                return false;
            }
        }
        else
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數錯誤", "JSONPG_CtoS_CitizenEvolution Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        JSONPG_CtoS_CitizenEvolution _Data = new JSONPG_CtoS_CitizenEvolution();
        _Data.iType = type;
        _Data.iGUID = guid;
        SwdServerService.send(_Data);

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();


        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool SetCitizenStaffLock(int guid, int setLock)
    {
        // Only the citizen's existence is checked. The lock flag changes locally in
        // _JSONPG_StoC_SetCitizenStaffLockResult once the server accepts.
        S_CitizenData _CitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[guid];
        if (_CitizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "SetCitizenStaffLock Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        
        JSONPG_CtoS_SetCitizenStaffLock _Data = new JSONPG_CtoS_SetCitizenStaffLock();
        _Data.iGUID = guid;
        _Data.iLock = setLock;
        SwdServerService.send(_Data);

        return true;
    }
    //--------------------------------------------------------------------------------------//
    public static bool BarrackDeploy(ENUM_BarrackDeployType type, int pos, int citizenGUID)
    {
        // The barrack must exist, have a template and not be under construction.
        S_BuildingData _BarrackBuildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Barrack);
        if(_BarrackBuildingData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        S_Unit_Tmp _BarrackBuildingTemplate = GameDataDB.UnitDB.GetData(_BarrackBuildingData.tmpID);
        if (_BarrackBuildingTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        if (_BarrackBuildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("建築物狀態不正確", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        int _nCitizenBarrackSize = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackSize);
        // pos must be below the current BarrackSize resource maximum, so a size of 6 allows
        // positions 0 to 5.
        if(pos >= _nCitizenBarrackSize || pos < 0)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("配置位置不正確", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        // The citizen is checked for every deploy type, Del included, so callers must pass an
        // existing, non-STUFF citizen GUID even when removing. Barrack data changes only in the
        // reply handler.
        S_CitizenData _CitizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
        if (_CitizenData == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        S_Citizen_Tmp _CitizenTemplate = GameDataDB.CitizenDB.GetData(_CitizenData.tmpID);
        if (_CitizenTemplate == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        if (_CitizenTemplate.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("居民類型錯誤", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }


        JSONPG_CtoS_BarrackDeploy _Data = new JSONPG_CtoS_BarrackDeploy();
        _Data.emType = type;
        _Data.iPos = pos;
        _Data.iCitizenGUID = citizenGUID;
        SwdServerService.send(_Data);
        
        return true;
    }

    public static bool VisitorEmploy(int tmpID, int price)
    {
        // The request is refused only when the role has no employable visitor and tmpID is also
        // -1. A tmpID of -1 while a visitor is present is sent as a give-up, and the reply then
        // calls SetGiveUp. price is sent unchecked.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID == -1 && tmpID == -1)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已無可雇用遊客", "JSONPG_CtoS_VisitorEmploy Failed!", ENUM_MessageBoxType.OK);
            return false;
        }
        
        JSONPG_CtoS_VisitorEmploy _Data = new JSONPG_CtoS_VisitorEmploy();
        _Data.iTmpID = tmpID;
        _Data.iPrice = price;
        SwdServerService.send(_Data);

        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        return true;
    }


    public static bool VisitSomeone(int roleDBID, string openID)
    {
        JSONPG_CtoS_VisitSomeone _Data = new JSONPG_CtoS_VisitSomeone();
        _Data.iRoleDBID = roleDBID;
        _Data.strOpenID = openID;
        SwdServerService.send(_Data);

        // Shows the wait overlay, then opens m_VisitSystem's receive window. The reply closes the
        // overlay with CloseEX and the window with EndReciveData.
        Singleton<GUIWaitServerResponse>.instance.Show();

        //開始接收大於1個訊息
        Project2App.instance.m_VisitSystem.StartReciveData();

        return true;
    }

    //--------------------------------------------------------------------------------------//
    public static bool SendZoneMsg(string content)
    {
        //請求發送工會訊息
        JSONPG_CtoS_SendZoneMsg _Data = new JSONPG_CtoS_SendZoneMsg();
        // content is sent as given. The reply closes the wait overlay and notifies GUIGuildChannel
        // on success.
        _Data.strContent = content;
        SwdServerService.send(_Data);
        return true;
    }
    //--------------------------------------------------------------------------------------//
}
