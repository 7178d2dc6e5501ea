/*
 * Sends arena defense-deployment and rival-lookup requests to the server and handles their
 * replies. The two static senders check local role and building data first. If a check fails they
 * show a debug message box and return false without sending. If all checks pass they send the
 * request packet, show the wait overlay and return true. The reply arrives later through a
 * listener registered in initServerHandler. That listener closes the overlay and either reports a
 * failure code or refreshes the arena UI, or passes the rival data on to pkManager.
 */
using GameFramework;
using System;
using UnityEngine;
using Robot;

/// <summary>
/// Client-to-server request to place a citizen at a defense position, built and sent by
/// PKDefCitizenDeploy.
/// </summary>
[Serializable]
public class JSONPG_CtoS_PKDefCitizenDeploy
{
	public ENUM_PKDefCitizenDeployType emType;
	public int iPos;
	public int iCitizenGUID;
	/// <summary>
	/// Each packet class starts its PKID field at its own fixed value; a request and its reply use
	/// consecutive values, such as 2600 and 2601 here, or 2602 and 2603 for the rival lookup.
	/// </summary>
	public int PKID = 2600;
}

[Serializable]
public class JSONPG_StoC_PKDefCitizenDeployResult
{
	public ENUM_PKDefCitizenDeployResult emResult;
	public ENUM_PKDefCitizenDeployType emType;
	public int iPos;
	public int iCitizenGUID;
	public int PKID = 2601;
}

[Serializable]
public class JSONPG_CtoS_GetPKRival
{
	public int iLastRoleDBID;
	public int PKID = 2602;
}

[Serializable]
public class JSONPG_StoC_GetPKRivalResult
{
	public ENUM_GetPKRivalResult emResult;
	public int iRoleDBID;
	public string strRoleName;
	public string strGuildName;
	public int iPKScore;
	public int PKID = 2603;
}

public class JsonSlot_PK : BaseHandler
{
	public JsonSlot_PK(GameFramework.NetGameApplication gameApplication) : base(gameApplication)
	{
	}
	
	protected override void initServerHandler()
	{
		// Each registration links a packet ID to the type the payload is turned into and to the
		// handler that receives that object.
		registerServerListener(PacketID.ENUM_JSONPG_StoC_PKDefCitizenDeployResult, typeof(JSONPG_StoC_PKDefCitizenDeployResult), _JSONPG_StoC_PKDefCitizenDeployResult);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetPKRivalResult, typeof(JSONPG_StoC_GetPKRivalResult), _JSONPG_StoC_GetPKRivalResult);
	}
	
	private void _JSONPG_StoC_PKDefCitizenDeployResult(System.Object data)
	{
		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		JSONPG_StoC_PKDefCitizenDeployResult PKTemp = (data as JSONPG_StoC_PKDefCitizenDeployResult);

		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		// On any non-success code the message combines a general failure text with the numeric
		// code formatted through StrID(7106), and the method returns before touching the bunker or
		// citizen list.
		if (PKTemp.emResult != ENUM_PKDefCitizenDeployResult.ENUM_PKDefCitizenDeployRs_Success)
		{
			string strMsg = GameDataDB.StrID(7135) + string.Format(GameDataDB.StrID(7106), (int)PKTemp.emResult);
			Singleton<GUIMessageBox>.instance.Show(strMsg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
			return;
		}

		if (Singleton<GUIPKBunker>.instance.transform.gameObject.activeInHierarchy)
		{
			// Positions are grouped in tens, so dividing by 10 gives the row to reopen; for
			// example iPos 23 gives row 2. Closing and reopening the bunker at that row redraws it
			// with the new deployment.
			int row = PKTemp.iPos / 10;

			Singleton<GUIPKBunker>.instance.Close();
			Singleton<GUIPKBunker>.instance.Open(0, row);
		}

		// When the mini citizen list is visible, its selection is moved to the citizen the server
		// just deployed.
		if (Singleton<GUICitizenListNew_Mini>.instance.gameObject.activeInHierarchy)
		{
			Singleton<GUICitizenListNew_Mini>.instance.m_CitizenListDynamicListController.SetSelectSlotIDByGUID(PKTemp.iCitizenGUID);
		}
	}

	private void _JSONPG_StoC_GetPKRivalResult(System.Object data)
	{
		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		JSONPG_StoC_GetPKRivalResult PKTemp = (data as JSONPG_StoC_GetPKRivalResult);

		if (PKTemp.emResult != ENUM_GetPKRivalResult.ENUM_GetPKRivalRs_Success)
		{
			string strMsg = "";
			// A system shutdown gets its own message; every other failure shows the general text
			// plus the numeric result code.
			switch (PKTemp.emResult)
			{
                case ENUM_GetPKRivalResult.ENUM_GetPKRivalRs_SysShutdown:
                    strMsg = GameDataDB.StrID(7137);
                    break;
                default:
                    strMsg = GameDataDB.StrID(7136) + string.Format(GameDataDB.StrID(7106), (int)PKTemp.emResult);
                    break;
			}
			
			Singleton<GUIMessageBox>.instance.Show(strMsg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
			return;
		}

		// Only a successful reply reaches pkManager; failures return above after showing the
		// message box.
		Project2App.instance.pkManager.OnGetPKRivalDone(PKTemp);
	}

	/// <summary>
	/// The checks run in order: the arena building exists, its unit template exists, it is not
	/// under construction, the citizen record and its template exist, and the citizen type is not
	/// STUFF. The first check that fails stops the method.
	/// </summary>
	public static bool PKDefCitizenDeploy(ENUM_PKDefCitizenDeployType type, int pos, int citizenGUID)
	{
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Colosseum);

		if (buildingData == null)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		if (GameDataDB.UnitDB.GetData(buildingData.tmpID) == null)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_CONSTRUCT)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("建築物狀態不正確", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		S_CitizenData citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[citizenGUID];
		if (citizenData == null)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民資料", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		S_Citizen_Tmp citizenTmpData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
		if (citizenTmpData == null)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得居民樣版", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		if (citizenTmpData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("居民類型錯誤", "JSONPG_CtoS_BarrackDeploy Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		JSONPG_CtoS_PKDefCitizenDeploy PKTemp = new JSONPG_CtoS_PKDefCitizenDeploy();
		PKTemp.emType = type;
		PKTemp.iPos = pos;
		PKTemp.iCitizenGUID = citizenGUID;
		// Sending comes before showing the wait overlay, which the reply handler later closes with
		// CloseEX.
		SwdServerService.send(PKTemp);

		Singleton<GUIWaitServerResponse>.instance.Show();
		return true;
	}

	public static bool GetPKRival(int lastRoleDBID)
	{
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Colosseum);

		if (buildingData == null)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得建築物資料", "JSONPG_CtoS_GetPKRival Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		if (GameDataDB.UnitDB.GetData(buildingData.tmpID) == null)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得場景單位樣版", "JSONPG_CtoS_GetPKRival Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		if (buildingData.state == ENUM_BuildingState.ENUM_BuildingState_CONSTRUCT)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("建築物狀態不正確", "JSONPG_CtoS_GetPKRival Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		// Unlike the deploy request, asking for a rival also needs at least one defense citizen
		// already placed.
		if (!Project2App.instance.roleSystem.GetRoleData().CheckHavePKDefCitizen())
		{
			Singleton<GUIMessageBox>.instance.DebugShow("尚未佈署防守居民", "JSONPG_CtoS_GetPKRival Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		JSONPG_CtoS_GetPKRival PKTemp = new JSONPG_CtoS_GetPKRival();
		PKTemp.iLastRoleDBID = lastRoleDBID;
		SwdServerService.send(PKTemp);

		Singleton<GUIWaitServerResponse>.instance.Show();
		return true;
	}
}
