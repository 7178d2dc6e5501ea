/*
 * Client side of the combat network protocol: the handler registers one callback per
 * server-to-client combat packet, and static helpers build and send the client-to-server requests.
 * Several requests open the wait-for-server overlay, and the matching callback closes it, then
 * either shows a message box made of string-table text plus the numeric result code, or updates
 * the combat manager, combat history and UI. Replays arrive as a sequence of packets. The
 * get-replay result sets the replay flag, the replay header creates ReplayData, and key-data
 * chunks are reassembled into its key list. Building data is routed into ReplayData while the flag
 * is 1, and the done packet clears the flag and starts playback. Replay key data travels as JSON
 * text cut into fixed-size chunks, and keyDataToJSON and JSONToKeyData convert between the wire
 * records and ReplayKeyData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Net.Sockets;
using MsgPack.Serialization;
using GameFramework;
using Robot;

/// <summary>
/// An instance holds the buffer for incoming replay key chunks. Every request to the server goes
/// through a static method, so senders need no handler instance.
/// </summary>
public class JsonSlot_Combat : BaseHandler
{
	/// <summary>
	/// Earliest UTC time at which GetReplay may send again. It is static, so the cooldown is shared
	/// by every instance, and its default DateTime.MinValue lets the first request through.
	/// </summary>
	static private DateTime m_ReplayCDTime;

	//重播資料Temp
	private Dictionary<int, string> replayKeyDataTemp = new Dictionary<int, string>();

	public JsonSlot_Combat(NetGameApplication gameApplication) : base(gameApplication) { }

	/// <summary>
	/// Binds each server packet id to the payload type it carries and to the callback below, which
	/// receives the payload as an object. A packet id not listed here is not handled by this class.
	/// </summary>
	protected override void initServerHandler()
	{
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_QuitCombatResult,
			typeof(JSONPG_StoC_QuitCombatResult),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_QuitCombatResult)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_RequestVerifyCombatData,
			typeof(JSONPG_StoC_RequestVerifyCombatData),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RequestVerifyCombatData)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_GetReplayResult,
			typeof(JSONPG_StoC_GetReplayResult),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_GetReplayResult)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_ReplayData,
			typeof(JSONPG_StoC_ReplayData),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_ReplayData)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_ReplayKeyData,
			typeof(JSONPG_StoC_ReplayKeyData),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_ReplayKeyData)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_SendReplayDataDone,
			typeof(JSONPG_StoC_SendReplayDataDone),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_SendReplayDataDone)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_DefBuildingCombatData,
			typeof(JSONPG_StoC_DefBuildingCombatData),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_DefBuildingCombatData)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_SendCombatDataDone,
			typeof(JSONPG_StoC_SendCombatDataDone),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_SendCombatDataDone)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_RefreshPvpRivalListResult,
			typeof(JSONPG_StoC_RefreshPvpRivalListResult),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_RefreshPvpRivalListResult)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_GetCombatDefBonusResult,
			typeof(JSONPG_StoC_GetCombatDefBonusResult),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_GetCombatDefBonusResult)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_PrepareCombatResult,
			typeof(JSONPG_StoC_PrepareCombatResult),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_PrepareCombatResult)
			);
		registerServerListener(
			PacketID.ENUM_JSONPG_StoC_FinishCombatResult,
			typeof(JSONPG_StoC_FinishCombatResult),
			new SwdServerService.ReceivedDataDelegate(_JSONPG_StoC_FinishCombatResult)
			);
	}

	void _JSONPG_StoC_QuitCombatResult(object data)
	{
		JSONPG_StoC_QuitCombatResult source = (data as JSONPG_StoC_QuitCombatResult);
		// Only a failure produces output; a successful quit needs no action here.
		if(source.emResult != ENUM_QuitCombatResult.ENUM_QuitCombatRs_Success)
		{
			string strTitle = GameDataDB.StrID(7112) + string.Format(GameDataDB.StrID(7106), (int)source.emResult); //"離開戰鬥失敗(2271)", "原因=({0})(101)"
			Singleton<GUIMessageBox>.instance.Show(strTitle, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
			return;
		}
	}

	/// <summary>
	/// Server spot-check of one combat unit. The client echoes the attribute table it holds for
	/// iGUID, together with the server's iRndCheckID, so the server can compare them. The type
	/// argument to SendVerify_Citizen is 0 for attacking citizens and 1 for defending ones.
	/// </summary>
	void _JSONPG_StoC_RequestVerifyCombatData(object data)
	{
		JSONPG_StoC_RequestVerifyCombatData source = (data as JSONPG_StoC_RequestVerifyCombatData);
		switch (source.emType)
		{
			case ENUM_CombatVerifyType.ENUM_CVType_AtkCitizen:
			{
				// A default-constructed table is sent when the GUID is not found, so a reply still
				// goes out for an unknown unit.
				S_CharAttr_Table attr = new S_CharAttr_Table();
				S_TempCitizenData tmpCitizenData = null;
				// Attacking citizens are looked up in the player's own role data; the defending
				// branches use the combat manager's defense-side role data instead.
				Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(source.iGUID, out tmpCitizenData);
				if(tmpCitizenData != null)
				{
					attr = tmpCitizenData.citizenAttr.table;
				}

				SendVerify_Citizen(Project2App.instance.combatManager.GetCombatData().combatMode, 0, source.iGUID, source.iRndCheckID, attr);
			}
			break;
			case ENUM_CombatVerifyType.ENUM_CVType_DefCitizen:
			{
				S_CharAttr_Table attr = new S_CharAttr_Table();
				S_TempCitizenData tmpCitizenData = null;
				Project2App.instance.combatManager.DefenseSideRoleData.tempCitizenData.TryGetValue(source.iGUID, out tmpCitizenData);
				if(tmpCitizenData != null)
				{
					attr = tmpCitizenData.citizenAttr.table;
				}

				SendVerify_Citizen(Project2App.instance.combatManager.GetCombatData().combatMode, 1, source.iGUID, source.iRndCheckID, attr);
			}
			break;
			case ENUM_CombatVerifyType.ENUM_CVType_DefBuilding:
			{
				// Buildings exist only on the defending side, so there is no attacker building
				// case and no side argument.
				S_BuildAttr_Table attr = new S_BuildAttr_Table();
				S_TempBuildingData tmpData = null;
				Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData.TryGetValue(source.iGUID, out tmpData);
				if(tmpData != null)
				{
					attr = tmpData.buildAttr.table;
				}

				SendVerify_Building(Project2App.instance.combatManager.GetCombatData().combatMode, source.iGUID, source.iRndCheckID, attr);
			}
			break;
		}
	}

	/// <summary>
	/// Answer to GetReplay. On failure it explains the error and, for missing data, disables the
	/// replay button on the matching history entry. On success it primes the combat manager with
	/// practice flag, rival mood and replay flag before the replay packets arrive, and it starts
	/// the request cooldown.
	/// </summary>
	void _JSONPG_StoC_GetReplayResult(object data)
	{
		JSONPG_StoC_GetReplayResult source = (data as JSONPG_StoC_GetReplayResult);

		S_CombatHistory combatHistory  = null;

		// Closed before branching, so the overlay is dismissed on success and failure alike.
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		if(source.emResult != ENUM_GetReplayResult.ENUM_GetReplayRs_Success)
		{
			string strTitle = "";
			// Only the missing-data failure touches history. The attack entry is searched first
			// and the defense entry second; clearing Replay stops that list item from offering a
			// replay, then that list is redrawn and history saved.
			if(source.emResult == ENUM_GetReplayResult.ENUM_GetReplayRs_GetDataFail)
			{
				strTitle = GameDataDB.StrID(7114); //"重播資料已被刪除(2270)"
				//修正為重播失敗按鈕
				combatHistory = Project2App.instance.m_CombatHistoryManager.GetAtkHistoryByDBID(ulong.Parse(source.uiCombatDBID));
				if(combatHistory != null)
				{
					combatHistory.flag.Replay = false;
					Singleton<GUIMessage>.instance.m_AttackDynamicListController.RefreshAllListObject();
					Project2App.instance.m_CombatHistoryManager.SaveDataToGameData();
				}
				else
				{
					combatHistory = Project2App.instance.m_CombatHistoryManager.GetDefHistoryByDBID(ulong.Parse(source.uiCombatDBID));
					if(combatHistory != null)
					{
						combatHistory.flag.Replay = false;
						Singleton<GUIMessage>.instance.m_DefenseDynamicListController.RefreshAllListObject();
						Project2App.instance.m_CombatHistoryManager.SaveDataToGameData();
					}
				}
			}
			else
			{
				strTitle = GameDataDB.StrID(7113) + string.Format(GameDataDB.StrID(7106), (int)source.emResult); //"取得重播資料失敗(2269)", "原因=({0})(101)"
			}
			Singleton<GUIMessageBox>.instance.Show(strTitle, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
			return;
		}


		
		// Reset first so a practice flag from an earlier replay does not carry over when no
		// practice history entry matches.
		Project2App.instance.combatManager.m_ReplayPracticeFlag = false;
		combatHistory = Project2App.instance.m_CombatHistoryManager.GetAtkHistoryByDBID(ulong.Parse(source.uiCombatDBID));
		if(combatHistory == null)
		{
			combatHistory = Project2App.instance.m_CombatHistoryManager.GetDefHistoryByDBID(ulong.Parse(source.uiCombatDBID));
		}
		// An id found in neither history list leaves the practice flag false and the previous
		// replay mood unchanged.
		if(combatHistory != null && combatHistory.flag.Practice)
		{
			Project2App.instance.combatManager.m_ReplayPracticeFlag = true;
		}
		if(combatHistory != null)
		{
			Project2App.instance.combatManager.m_ReplayMood = combatHistory.RivalMood;
			ZalleNo.Log(MsgLv.ENUM_Combat, "取得重播資料設定重播表情  = {0}", combatHistory.RivalMood);
		}
		// Value 1 marks that replay packets are incoming. _JSONPG_StoC_DefBuildingCombatData reads
		// it to route building data into ReplayData, and _JSONPG_StoC_SendReplayDataDone sets it
		// back to 0.
		Project2App.instance.combatManager.m_ReplayFlag = 1;

		// The cooldown starts only after a successful result, so a failed request can be retried
		// at once.
		SetReplayCDTime();
	}

	/// <summary>
	/// Sets the cooldown end to now plus 10000 ms. A success at 12:00:00.000 UTC blocks GetReplay
	/// until 12:00:10.000 UTC.
	/// </summary>
	void SetReplayCDTime()
	{
		m_ReplayCDTime = System.DateTime.UtcNow;
		m_ReplayCDTime = m_ReplayCDTime.AddMilliseconds(10000);
	}

	/// <summary>
	/// Replay header. It records the combat and role ids, asks the combat manager for fresh
	/// ReplayData, and fills in resources, results and both sides' role info. It must be handled
	/// before key data is assembled, because that step appends to the key list created at the end
	/// of this method.
	/// </summary>
	void _JSONPG_StoC_ReplayData(object data)
	{

		JSONPG_StoC_ReplayData source = (data as JSONPG_StoC_ReplayData);

		//創建新的重播資料
		//外顯時間
		//角色名
		//等級資訊
		//初始神力
		//結算報表
		//指令清單
		if(source.CreateTime.Length == 0)
		{
			// An empty creation time is replaced with a fixed placeholder so the field is never
			// empty.
			source.CreateTime = "1900/01/01";
		}

		Project2App.instance.combatManager.m_ReplayCombatDBID = ulong.Parse(source.uiCombatDBID);
		Project2App.instance.combatManager.m_ReplayRoleDBID_Atk = source.iRoleDBID_Atk;
		Project2App.instance.combatManager.m_ReplayRoleDBID_Def = source.iRoleDBID_Def;
		Project2App.instance.combatManager.CreateReplayData();
		// Only the resource fields of this prepare-combat result are filled; the rest keep their
		// defaults.
		Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult = new JSONPG_StoC_PrepareCombatResult();
		Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult.iResGold = source.iResGold;
		Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult.iResSP = source.iResSP;

		Project2App.instance.combatManager.ReplayData.completeGold = source.iGotGold;
		Project2App.instance.combatManager.ReplayData.completeSP = source.iGotSP;
		Project2App.instance.combatManager.ReplayData.completeStar = source.iScore;
		Project2App.instance.combatManager.ReplayData.completePercentage = source.iDamagePercent;

		Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData = new S_BaseRoleData();
		Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.roleName = source.strRoleName_Atk;
		Project2App.instance.combatManager.ReplayData.offenseSideDefaultEnergyPoint = source.iInitEnergy_Atk;
		Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.gameLv = source.iGameLv_Atk;
		Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.gameExp = source.iGameExp_Atk;
		Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.pvpLv = source.iPvpLv_Atk;
		Project2App.instance.combatManager.ReplayData.offenseSideBaseRoleData.pvpExp = source.iPvpExp_Atk;

		Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData = new S_BaseRoleData();
		Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.roleName = source.strRoleName_Def;
		Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.mapExpandLv = source.iMapExpandLv_Def;
		Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.gameLv = source.iGameLv_Def;
		Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.gameExp = source.iGameExp_Def;
		Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.pvpLv = source.iPvpLv_Def;
		Project2App.instance.combatManager.ReplayData.defenseSideBaseRoleData.pvpExp = source.iPvpExp_Def;

		// Starts the empty key list that _JSONPG_StoC_ReplayKeyData appends to.
		Project2App.instance.combatManager.ReplayData.replayKeyData = new List<ReplayKeyData>();
	}

	/// <summary>
	/// Collects one chunk of replay key JSON. Once the whole text is present it deserializes the
	/// text, converts it and appends the keys to ReplayData.
	/// </summary>
	void _JSONPG_StoC_ReplayKeyData(object data)
	{

		JSONPG_StoC_ReplayKeyData source = (data as JSONPG_StoC_ReplayKeyData);
		// Dictionary.Add throws if the same iPos arrives twice before the buffer is cleared.
		replayKeyDataTemp.Add(source.iPos, source.dataStr);
		// ReplayKeyData sends the highest position first and position 0 last, so the arrival of
		// piece 0 is taken as the signal to assemble.
		if(replayKeyDataTemp.ContainsKey(0))
		{
			//開始兜文字
			string combinedStr = "";

			// Walks positions 0 to Count-1 in order. With pieces 2, 1 and 0 of 6400, 21800 and
			// 21800 characters, the text is rebuilt as piece 0 + piece 1 + piece 2, 50000
			// characters. A gap in the positions drops the whole buffer.
			for(int i=0; i<replayKeyDataTemp.Count; i++)
			{
				if(!replayKeyDataTemp.ContainsKey(i))
				{
					Debug.LogError("replayKeyData do not has index " + i);
					replayKeyDataTemp.Clear();
					return;
				}
				combinedStr += replayKeyDataTemp[i];
			}

			SwdJsonCovertor jsonCovertor = new SwdJsonCovertor();
			List<JSON_ReplayKeyData> jRKDs = jsonCovertor.deserializeObject<List<JSON_ReplayKeyData>>(combinedStr);

			List<ReplayKeyData> rkds = JSONToKeyData(jRKDs);

			// A null result logs an error and discards the buffer without touching ReplayData.
			if(rkds == null)
			{
				Debug.LogError("replay key data list is null");
				replayKeyDataTemp.Clear();
				return;
			}

			for(int i = 0; i < rkds.Count; ++i)
			{
				// Appends rather than replaces, so keys accumulate in the list created by the
				// replay header.
				Project2App.instance.combatManager.ReplayData.replayKeyData.Add(rkds[i]);
			}

			// Emptied so the next replay starts its positions again from nothing.
			replayKeyDataTemp.Clear();
		}

	}

	/// <summary>
	/// Converts wire records to ReplayKeyData in list order. strTargetID holds comma-separated
	/// integer ids: "3,17,42" becomes targets [3, 17, 42], "5" becomes [5], and an empty string
	/// leaves targets null. Parsing consumes item.strTargetID, so each input record keeps only its
	/// last id in that field afterwards.
	/// </summary>
	public static List<ReplayKeyData> JSONToKeyData(List<JSON_ReplayKeyData> jRKDs)
	{
		List<ReplayKeyData> rkds = new List<ReplayKeyData>();

		foreach (JSON_ReplayKeyData item in jRKDs)
		{
			ReplayKeyData rkd = new ReplayKeyData();

			rkd.time = item.fTime;
			// The integer is cast straight to the enum; C# accepts values outside its defined
			// members without error.
			rkd.type = (ENUM_ReplayKeyType)item.iType;
			rkd.guid = item.iSourceID;
			rkd.spot = new Vector2(item.fSpot_X, item.fSpot_Y);
			rkd.direction = new Vector2(item.fDir_X, item.fDir_Y);
			// Each pass takes the text before the first comma and keeps the rest. When no comma
			// remains, the last id is added if any text is left, and the loop ends.
			while(true)
			{
				int index = item.strTargetID.IndexOf(",");
				if(index == -1)
				{
					if(item.strTargetID.Length > 0)
					{
						if(rkd.targets == null)
						{
							rkd.targets = new List<int>();
						}
						// Convert.ToInt32 throws FormatException on text that is not an integer,
						// such as the empty piece between two adjacent commas in "3,,4".
						rkd.targets.Add(System.Convert.ToInt32(item.strTargetID));
					}
					break;
				}
				if(rkd.targets == null)
				{
					rkd.targets = new List<int>();
				}
				rkd.targets.Add(System.Convert.ToInt32(item.strTargetID.Substring(0, index)));
				item.strTargetID = item.strTargetID.Substring(index + 1);
			}
			rkds.Add(rkd);

		}

		return rkds;
	}

	/// <summary>
	/// End of the replay stream. The flag goes back to 0 first, so later building data goes to live
	/// combat, and then playback starts. iIsEventChallenge 1 selects event-challenge playback.
	/// </summary>
	void _JSONPG_StoC_SendReplayDataDone(object data)
	{
		JSONPG_StoC_SendReplayDataDone source = (data as JSONPG_StoC_SendReplayDataDone);

		Project2App.instance.combatManager.m_ReplayFlag = 0;
		bool isEventChallenge = source.iIsEventChallenge == 1;
		Project2App.instance.combatManager.Replay(false, isEventChallenge);
	}

	//伺服器回應建築物戰鬥資料
	void _JSONPG_StoC_DefBuildingCombatData(object data)
	{
		JSONPG_StoC_DefBuildingCombatData source = (data as JSONPG_StoC_DefBuildingCombatData);

		// While a replay is being received, building data belongs to ReplayData; otherwise it
		// feeds the live combat through the combat manager.
		if(Project2App.instance.combatManager.m_ReplayFlag == 1)
		{
			S_BuildingCombatData tmpData = new S_BuildingCombatData();
			tmpData.guid = source.iBuildingGUID;
			tmpData.resGold = source.iResGold;
			tmpData.resSP = source.iResSP;
			tmpData.atkBonus = source.iAtkBonus;

			// The building list is created on first use, because the replay header does not create
			// it.
			if(Project2App.instance.combatManager.ReplayData.defenseSideBuildingCombatData == null)
			{
				Project2App.instance.combatManager.ReplayData.defenseSideBuildingCombatData = new List<S_BuildingCombatData>();
			}
			Project2App.instance.combatManager.ReplayData.defenseSideBuildingCombatData.Add(tmpData);
		}
		else
		{
			Project2App.instance.combatManager.AddBuildingCombatData_StoC(source.iBuildingGUID, source.iResGold, source.iResSP, source.iAtkBonus);
		}
	}

	//伺服器回應戰鬥資料已送到完成
	void _JSONPG_StoC_SendCombatDataDone(object data)
	{
		// Closes the overlay opened by PrepareCombat; the success path of
		// _JSONPG_StoC_PrepareCombatResult leaves it open until this packet arrives.
		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		JSONPG_StoC_SendCombatDataDone source = (data as JSONPG_StoC_SendCombatDataDone);

		// Ignored unless the defender matches the combat set up by the last prepare result, so a
		// done packet for another rival does nothing.
		if(source.iDefRoleDBID == Project2App.instance.combatManager.GetCombatData().defRoleDBID)
		{
			if(Project2App.instance.combatManager.GetCombatData().combatMode == ENUM_CombatSysType.ENUM_CombatSys_Event)
			{
				// Event-mode defenders are rescaled by hard level before their attributes are
				// applied.
				Project2App.instance.combatManager.DefenseSideRoleData.AdjustAllCitizenData_RefByHardLv(ENUM_AccountType.ENUM_AccountType_PVE);
			}

			Project2App.instance.combatManager.DefenseSideRoleData.SetAllCitizenAttr(true);

			// A real fight whose preview data was reused (isPreview false, NeedReload false) goes
			// straight to preparation. A preview, or a real fight whose data was rebuilt, builds
			// the combat scene first.
			if(Project2App.instance.combatManager.GetCombatData().isPreview != true && Project2App.instance.combatManager.NeedReload != true)
			{
				Project2App.instance.combatManager.SwitchToPrepare();
			}
			else
			{
				Project2App.instance.combatManager.PrepareCombatScene();
			}
		}
	}


	//伺服器回應刷新對手列表結果
	void _JSONPG_StoC_RefreshPvpRivalListResult(object data)
	{
		JSONPG_StoC_RefreshPvpRivalListResult source = (data as JSONPG_StoC_RefreshPvpRivalListResult);

		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		// The shutdown and reset results get their own text; every other failure gets the generic
		// text with the numeric code appended.
		if(source.emResult != ENUM_RefreshPvpRivalListResult.ENUM_RefreshPvpRivalListRs_Success)
		{
			string strTitle = "";
			switch(source.emResult)
			{
				case ENUM_RefreshPvpRivalListResult.ENUM_RefreshPvpRivalListRs_SysShutdown:
				strTitle = GameDataDB.StrID(7116); //"PVP系統目前暫時無法使用(2272)"
				break;
				case ENUM_RefreshPvpRivalListResult.ENUM_RefreshPvpRivalListRs_SysReset:
				strTitle = GameDataDB.StrID(7117); //"PVP系統正在維護中(2273)"
				break;
				default:
				strTitle = GameDataDB.StrID(7115) + string.Format(GameDataDB.StrID(7106), (int)source.emResult); //"刷新PVP對手列表失敗(2267)", "原因=({0})(101)"
				break;
			}
			Singleton<GUIMessageBox>.instance.Show(strTitle, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
			return;
		}


		//刷新POP UI畫面
		Singleton<GUIPVP>.instance.ResetRefreshingFlag();
		// The rival slots are rebuilt only on success; a failure returns before the PVP window
		// changes.
		Singleton<GUIPVP>.instance.CreateAllSlot(false);
		Singleton<GUIPVP>.instance.UpdateRefreshButton();

		// Reports the refresh to analytics with the player's game level as a string.
		Dictionary<string,object> dictionary = new Dictionary<string, object>();
        dictionary.Add("Level",Project2App.instance.roleSystem.GetRoleData().baseRoleData.gameLv.ToString());
		Project2App.instance.m_TalkingDataManager.OnEvent("RefreshPvP", dictionary);
	}

	//伺服器回應取得戰鬥防守獎勵結果
	void _JSONPG_StoC_GetCombatDefBonusResult(object data)
	{
		JSONPG_StoC_GetCombatDefBonusResult source = (data as JSONPG_StoC_GetCombatDefBonusResult);

		Singleton<GUIWaitServerResponse>.instance.CloseEX();

		if(source.emResult != ENUM_GetCombatDefBonusResult.ENUM_GetCombatDefBonusRs_Success)
		{
			string strTitle = GameDataDB.StrID(7118) + string.Format(GameDataDB.StrID(7106), (int)source.emResult); //"領取戰鬥慰勞獎勵獎勵失敗(2266)", "原因=({0})(101)"
			Singleton<GUIMessageBox>.instance.Show(strTitle, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
			return;
		}



		// The UI success step runs before the history lookup, so it happens even when the history
		// entry cannot be found.
		Singleton<GUIMessage>.instance.GetDefBonusSuccess();

		S_CombatHistory combatHist = Project2App.instance.roleSystem.GetRoleData().GetCombatHistoryDef_ByCombatDBID(ulong.Parse(source.uiCombatDBID));
		if(combatHist == null) return;
		// -1 marks the bonus as claimed; GetCombatDefBonus refuses any negative id.
		combatHist.bonusTmpID = -1;
		Project2App.instance.m_GameDataManager.SaveData();
	}

	//伺服器回應正式進入戰鬥結果
	void _JSONPG_StoC_PrepareCombatResult(object data)
	{
		// Answer to PrepareCombat. A success either sets up a preview (iType 0) or turns the
		// previewed combat into a real one (iType 1). A failure restores the fight button and
		// shows a message, asks whether to preview, or only logs, depending on the code.
		JSONPG_StoC_PrepareCombatResult source = (data as JSONPG_StoC_PrepareCombatResult);
		if(source.CreateTime.Length == 0)
		{
			source.CreateTime = "1900/01/01";
		}
		// An empty id becomes "0" so ulong.Parse below does not throw.
		if(source.uiCombatDBID.Length == 0)
		{
			source.uiCombatDBID = "0";
		}
		
		if(source.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Success)
		{
			//成功開始
			S_CombatData combatData = new S_CombatData();
			combatData.combatDBID = ulong.Parse(source.uiCombatDBID);

			combatData.mode = source.emMode;
			combatData.rivalPos = source.iRivalPos;

			//Atk Side
			combatData.atkRoleDBID = source.iAtkRoleDBID;
			
			//Def Side
			combatData.resGold = source.iResGold;
			combatData.resSP = source.iResSP;
			// DateTime.Parse accepts the placeholder set above, but throws on text it cannot read
			// as a date.
			combatData.createTime = DateTime.Parse(source.CreateTime);
			combatData.totalBuildingHP = source.iTotalBuildingHP;
			combatData.checkLV = source.iCheckLV;
			combatData.defRoleDBID = source.iDefRoleDBID;
			combatData.defGName = source.strDefGName;
			combatData.defGIcon1 = source.iDefGIcon1;
			combatData.defGIcon2 = source.iDefGIcon2;
			combatData.defGIcon3 = source.iDefGIcon3;

			// Every combat set up by this packet is PvP; event combat is not created here.
			combatData.combatMode = ENUM_CombatSysType.ENUM_CombatSys_Pvp;
			// iType 0 is a preview and 1 a real fight; any other value leaves the combat state
			// untouched.
			if(source.iType == 0)
			{
				combatData.isPreview = true;
				// The previous combat is torn down before the new data is installed, and the full
				// result is kept for later use.
				Project2App.instance.combatManager.ExitCombat();
				Project2App.instance.combatManager.InitCombatData(combatData, false);
				
				Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult = source;

				// Kept so the real-fight answer can tell whether the rival logged in or out since
				// the preview.
				Project2App.instance.combatManager.RivalLastLogoutTime = source.uiLastLogoutTime;
			}
			else if(source.iType == 1)
			{
				Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer(2403); //"進入戰鬥指向(2403)"
				combatData.isPreview = false;
				// With a preview at logout time 100 and a real answer also at 100, the previewed
				// data is reused and NeedReload is false. An answer at 120 rebuilds the combat and
				// sets NeedReload, which makes _JSONPG_StoC_SendCombatDataDone rebuild the scene.
				if(Project2App.instance.combatManager.RivalLastLogoutTime != source.uiLastLogoutTime)
				{
					Project2App.instance.combatManager.ExitCombat();
					Project2App.instance.combatManager.InitCombatData(combatData, false);

					Project2App.instance.combatManager.ReplayData.pvpPrepareCombatResult = source;

					Project2App.instance.combatManager.NeedReload = true;
				}
				else
				{
					Project2App.instance.combatManager.NeedReload = false;
					Project2App.instance.combatManager.GetCombatData().isPreview = false;
				}
			}
		}
		else
		{
			//發生錯誤
			Singleton<GUIWaitServerResponse>.instance.CloseEX();

			Debug.LogWarning(source.emResult);
			if(GUIHUDFight.instance != null)
			{
				// The fight button is re-enabled so the player can try again.
				GUIHUDFight.instance.m_FightButton.enabled = true;
			}
			string strTitle = "";
			switch(source.emResult)
			{
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_SysShutdown:
				strTitle = GameDataDB.StrID(7125); //"PVP系統目前暫時無法使用(2272)"
				break;
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_SysReset:
				strTitle = GameDataDB.StrID(7126); //"PVP系統正在維護中(2273)"
				break;
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_InvalidRival_Online:
				strTitle = GameDataDB.StrID(161); //166->161_台版備戰進入連線事件，沒有重新整理列表檢查(1367)
				break;
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_InvalidRival_BeAttack:
				strTitle = GameDataDB.StrID(162); //167->162_台版備戰進入連線事件，沒有重新整理列表檢查(1368)
				break;
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_InvalidRival_Protect:
				strTitle = GameDataDB.StrID(163); //168->163_台版備戰進入連線事件，沒有重新整理列表檢查(1369)
				break;
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Sec_RivalMiss_Normal:
				strTitle = GameDataDB.StrID(7120); //"對方已離線,發動閃電戰失敗(2268)"
				break;
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_RevengeFail:
				strTitle = GameDataDB.StrID(1712); //"閃電戰已失敗,不能重複發動(1712)"
				break;
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Sec_RivalMiss_Revenge:
				strTitle = GameDataDB.StrID(7121); //"對方已離線,給予復仇機會(2269)"
				break;
			case ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Sec_LoadRivalRoleError:
				strTitle = GameDataDB.StrID(7122); //"讀取敵方遊戲資料錯誤,請稍候再嘗試(2270)"
				break;
			default:
					strTitle = GameDataDB.StrID(7119); //"開始戰鬥時發生錯誤(2265)"
					break;
			}

			// Relies on the enum's numeric order: every code from DuplicatePvp to
			// KC_Atk_Out_Of_Time inclusive gets its number appended to the text chosen above.
			if(source.emResult >= ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_DuplicatePvp && source.emResult <= ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_KC_Atk_Out_Of_Time)
			{
				strTitle += string.Format(GameDataDB.StrID(7106), (int)source.emResult); //101
			}


			// Both revenge failures mark the defense history entry as revenged and save it, so the
			// revenge option is not offered again.
			if(source.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_RevengeFail || source.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Sec_RivalMiss_Revenge)
			{
				Project2App.instance.m_CombatHistoryManager.SetDefHistoryRevenged(ulong.Parse(source.uiCombatDBID)); //設為已復仇
				Project2App.instance.m_CombatHistoryManager.SaveDataToGameData();
				Project2App.instance.m_GameDataManager.SaveData();
				
				// The defense list is redrawn only if the message window exists and is active.
				if(Singleton<GUIMessage>.m_IsAwake && Singleton<GUIMessage>.instance.gameObject.activeInHierarchy)
				{
					Singleton<GUIMessage>.instance.m_DefenseDynamicListController.RefreshAllListObject();
				}
			}

			//檢查備戰進入防守狀態，戰鬥資料對不上
			if(source.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Rival_Online_ASK_Preview || source.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Rival_Protect_ASK_Preview)
			{
				// Confirming re-sends the request as a forced preview (type 0, last logout time 0)
				// with the same mode, position, rival and combat id. PrepareCombat runs its local
				// checks again before sending.
				Action<tk2dUIItem> OkAction = delegate(tk2dUIItem uiItem)
				{
					ZalleNo.Log(MsgLv.ENUM_Combat, "強制預覽!");
					PrepareCombat(0, source.emMode, source.iRivalPos, source.iDefRoleDBID, ulong.Parse(source.uiCombatDBID), 0, true);
				};
				string msg = "";
				if(source.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_Rival_Online_ASK_Preview)
				{
					msg = GameDataDB.StrID(2016);
				}
				else
				{
					msg = GameDataDB.StrID(2017);
				}
				Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7101));
				Singleton<GUIOKCancelBox>.instance.SetMessage(msg);
				Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OkAction);
				// Cancelling only closes the box; no request is sent.
				Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(OnCancelPreviewClick);
				Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(2009)); //"預覽(2009)"
				Singleton<GUIOKCancelBox>.instance.SetOKButtonIcon("Icon_Info_new");
				Singleton<GUIOKCancelBox>.instance.OpenEX();
			}
			else if(source.emResult == ENUM_PrepareCombatResult.ENUM_PrepareCombatRs_KC_Def_WaitCombat)
			{
				// This result shows no message; the player waits for the combat to start on its
				// own.
				ZalleNo.Log(MsgLv.ENUM_EvilSys, "等待剔除對方，自動開始戰鬥");
			}
			else
			{
				// Any other failure shows the message, and the PVP slots are rebuilt if that
				// window is open.
				Singleton<GUIMessageBox>.instance.Show(strTitle, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);

				if(Singleton<GUIPVP>.m_IsAwake && Singleton<GUIPVP>.instance.gameObject.activeInHierarchy)
				{
					Singleton<GUIPVP>.instance.CreateAllSlot(false);
				}
			}

		}
	}

	/// <summary>
	/// Cancel callback for the preview prompt; it does nothing.
	/// </summary>
	protected void OnCancelPreviewClick(tk2dUIItem uiItem)
	{
		return;
	}

	//伺服器回應結束戰鬥及結算結果
	void _JSONPG_StoC_FinishCombatResult(object data)
	{
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		JSONPG_StoC_FinishCombatResult source = (data as JSONPG_StoC_FinishCombatResult);

		// Ignored unless the map is still in combat mode.
		if(Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
		{
			if(source.emResult != ENUM_FinishCombatResult.ENUM_FinishCombatRs_Success)
			{
				string strTitle = GameDataDB.StrID(7123) + string.Format(GameDataDB.StrID(7106), (int)source.emResult); //"結束戰鬥時發生錯誤(2271)", "原因=({0})(101)"
				Singleton<GUIMessageBox>.instance.Show(strTitle, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
			}
			if(source.emResult == ENUM_FinishCombatResult.ENUM_FinishCombatRs_Success)
			{
				// Replay key data is uploaded only after a successful finish, under the id from
				// this answer.
				Project2App.instance.combatManager.SendReplayKeyData(source.uiCombatDBID);
			}

			// The id is stored whatever the result, and the HUD ends the combat either way.
			Project2App.instance.combatManager.GetCombatData().combatDBID = ulong.Parse(source.uiCombatDBID);
			GUIHUDFight.instance.EndCombat();
		}
	}

	//--------------------------------------------
	
	public static bool StartCombat(ENUM_CombatSysType combatSysType)
	{
		// Like most senders here, it refuses and shows a debug box when the role is not in attack
		// state, returning false without sending.
		if(!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
		{
			Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "JSONPG_CtoS_StartCombat Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		SwdServerService.send
		(
			new JSONPG_CtoS_StartCombat()
			{
				emCombatSysType = combatSysType
			}
		);
		return true;
	}
	
	/// <summary>
	/// iEventTmpID defaults to -1, the same value UseGodPower sends when no event is given.
	/// </summary>
	public static bool DispatchArmy(ENUM_CombatSysType combatSysType, int[] citizenGUIDs, int iEventTmpID = -1)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
		{
			Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "JSONPG_CtoS_DispatchArmy Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		SwdServerService.send
		(
			new JSONPG_CtoS_DispatchArmy()
			{
				emCombatSysType = combatSysType,
				CitizenGUIDs = citizenGUIDs,
				iEventTmpID = iEventTmpID
			}
		);
		return true;
	}
	
	public static bool CastSkill(ENUM_CombatSysType combatSysType, int skillTmpID, int casterGUID, int[] targetGUIDs)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
		{
			Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "JSONPG_CtoS_CastSkill Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		SwdServerService.send
		(
			new JSONPG_CtoS_CastSkill()
			{
				emCombatSysType = combatSysType,
				iSkillTmpID = skillTmpID,
				iCasterGUID = casterGUID,
				TargetGUIDs = targetGUIDs
			}
		);
		return true;
	}

	/// <summary>
	/// Spends one use of the god power at pos, unless the event is a challenge or the mode is
	/// practice, and then notifies the server. A challenge event skips the temple and power checks
	/// as well. Practice still needs both to exist but does not decrement the count.
	/// </summary>
	public static bool UseGodPower(ENUM_CombatSysType combatSysType, int pos, ENUM_PrepareCombatMode mode, S_Event_Tmp eventTmp = null)
	{
		//數量-1
		bool costPower = true;
		if(eventTmp != null && eventTmp.IsChallenge == 1)
		{
			costPower = false;
		}
		S_BuildingData buildingData = Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Temple);
		// The non-short-circuit & evaluates both sides; on bools its result matches &&.
		if(buildingData == null & costPower)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得神殿建築物資料", "JSONPG_CtoS_UseGodPower Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		S_GodPower godPower = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(pos);
		if(godPower == null & costPower)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得神力資料", "JSONPG_CtoS_UseGodPower Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		//演練模式神力不扣次
		if(mode == ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice)
		{
			costPower = false;
		}

		if(costPower)
		{
			// A count of 0 or less rejects the request without sending.
			if(godPower.nowCount <= 0)
			{
				Singleton<GUIMessageBox>.instance.DebugShow("數量不足", "JSONPG_CtoS_UseGodPower Failed!", ENUM_MessageBoxType.OK);
				return false;
			}

			// The count is reduced locally before the server answers, and the temple window is
			// refreshed if it is open.
			godPower.nowCount--;
			if(Singleton<GUITemple>.m_IsAwake && Singleton<GUITemple>.instance.gameObject.activeInHierarchy)
			{
				Singleton<GUITemple>.instance.RefreshDataAll();
			}
		}


		JSONPG_CtoS_UseGodPower cmd = new JSONPG_CtoS_UseGodPower();
		cmd.emCombatSysType = combatSysType;
		cmd.iPos = pos;
		// -1 is sent when no event is given; otherwise the event's GUID is sent.
		cmd.iEventTmpID = -1;
		if(eventTmp != null)
		{
			cmd.iEventTmpID = eventTmp.GUID;
		}
		SwdServerService.send(cmd);
		return true;
	}

	/// <summary>
	/// No state check is made, and it always returns true.
	/// </summary>
	public static bool UseGuildMercenary(ENUM_CombatSysType combatSysType, int pos)
	{
		SwdServerService.send
		(
			new JSONPG_CtoS_UseGuildMercenary()
			{
				emCombatSysType = combatSysType,
				iPos = pos
			}
		);
		return true;
	}

	public static bool DestroyUnit(ENUM_CombatSysType combatSysType, ENUM_CombatDestroyUnitType type, int guid, ENUM_AttackerType[] attackTypes, int[] guids, int[] totalDmgs, int iEventTmpID = -1)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
		{
			Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "JSONPG_CtoS_DestroyUnit Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		SwdServerService.send
		(
			new JSONPG_CtoS_DestroyUnit()
			{
				iEventTmpID = iEventTmpID,
				emCombatSysType = combatSysType,
				emType = type,
				iGUID = guid,
				AttackTypes = attackTypes,
				GUIDs = guids,
				TotalDmgs = totalDmgs
			}
		);
		return true;
	}

	
	/// <summary>
	/// Checks attack state and that combat data exists before sending.
	/// </summary>
	public static bool QuitCombat(ENUM_CombatSysType combatSysType)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
		{
			Singleton<GUIMessageBox>.instance.DebugShow("非戰鬥狀態", "JSONPG_CtoS_QuitCombat Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		
		if(Project2App.instance.combatManager.GetCombatData() == null)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無法取得戰鬥資料", "JSONPG_CtoS_QuitCombat Failed!", ENUM_MessageBoxType.OK);
			return false;
		}


		SwdServerService.send
		(
			new JSONPG_CtoS_QuitCombat()
			{
				emCombatSysType = combatSysType
			}
		);
		return true;
	}

	/// <summary>
	/// Sends the citizen attribute table in answer to a server verify request. attr is read field
	/// by field, so it must not be null. The citizen message carries AttackRange plus Gold and SP.
	/// </summary>
	public static bool SendVerify_Citizen(ENUM_CombatSysType combatSysType, int type, int guid, int rndCheckID, S_CharAttr_Table attr)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
		{
			Singleton<GUIMessageBox>.instance.DebugShow("非戰鬥狀態", "JSONPG_CtoS_VerifyData_DefTroop Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		SwdServerService.send
		(
			new JSONPG_CtoS_VerifyData_Citizen()
			{
				emCombatSysType = combatSysType,
				iType = type,
				iGUID = guid,
				iRndCheckID = rndCheckID,
				
				MaxHP = attr.MaxHP,
				Attack = attr.Attack,
				Defense = attr.Defense,
				PhysicalAtk_Per = attr.PhysicalAtk_Per,
				MagicAtk_Per = attr.MagicAtk_Per,
				GroundAtk_Per = attr.GroundAtk_Per,
				AirAtk_Per = attr.AirAtk_Per,
				PhysicalDef_Per = attr.PhysicalDef_Per,
				MagicDef_Per = attr.MagicDef_Per,
				GroundDef_Per = attr.GroundDef_Per,
				AirDef_Per = attr.AirDef_Per,
				AttackSpeed = attr.AttackSpeed,
				MoveSpeed = attr.MoveSpeed,
				SightRange = attr.SightRange,
				AttackRange = attr.AttackRange,
				Gold = attr.Gold,
				SP = attr.SP
			}
		);
		return true;
	}

	/// <summary>
	/// Sends the building attribute table. Unlike the citizen version, it sends a minimum and
	/// maximum attack range and no Gold or SP.
	/// </summary>
	public static bool SendVerify_Building(ENUM_CombatSysType combatSysType, int guid, int rndCheckID, S_BuildAttr_Table attr)
	{
		if(!Project2App.instance.roleSystem.GetRoleData().IsAttackState())
		{
			Singleton<GUIMessageBox>.instance.DebugShow("非戰鬥狀態", "JSONPG_CtoS_VerifyData_Building Failed!", ENUM_MessageBoxType.OK);
			return false;
		}
		SwdServerService.send
		(
			new JSONPG_CtoS_VerifyData_Building()
			{
				emCombatSysType = combatSysType,
				iGUID = guid,
				iRndCheckID = rndCheckID,
				
				MaxHP = attr.MaxHP,
				Attack = attr.Attack,
				Defense = attr.Defense,
				PhysicalAtk_Per = attr.PhysicalAtk_Per,
				MagicAtk_Per = attr.MagicAtk_Per,
				GroundAtk_Per = attr.GroundAtk_Per,
				AirAtk_Per = attr.AirAtk_Per,
				PhysicalDef_Per = attr.PhysicalDef_Per,
				MagicDef_Per = attr.MagicDef_Per,
				GroundDef_Per = attr.GroundDef_Per,
				AirDef_Per = attr.AirDef_Per,
				AttackSpeed = attr.AttackSpeed,
				MoveSpeed = attr.MoveSpeed,
				SightRange = attr.SightRange,
				AttackRangeMax = attr.AttackRangeMax,
				AttackRangeMin = attr.AttackRangeMin
			}
		);
		return true;
	}

	/// <summary>
	/// Uploads replay keys as JSON text split into pieces of at most 21800 characters, sent from
	/// the highest position down to 0. For 50000 characters it sends position 2 with the last 6400,
	/// then position 1 and position 0 with 21800 each. The receiver treats position 0 as the last
	/// piece.
	/// </summary>
	public static void ReplayKeyData(string combatDBID, List<ReplayKeyData> keyData, int iIsChallenge = 0, int iEventTmpGUID = -1)
	{
		SwdJsonCovertor jsonCovertor = new SwdJsonCovertor();
		JSONPG_CtoS_ReplayKeyData cmd = new JSONPG_CtoS_ReplayKeyData();
		
		cmd.uiCombatDBID = combatDBID;
		cmd.iIsChallenge = iIsChallenge;
		cmd.iEventTmpGUID = iEventTmpGUID;

		bool isFirst = true;
		int cutNumber = 21800;
		List<JSON_ReplayKeyData> rKDs = keyDataToJSON(keyData);
		string keyDataStr = jsonCovertor.serializeObject<List<JSON_ReplayKeyData>>(rKDs);

		// Runs Length / cutNumber + 1 times. For 43600 characters that is three sends, and the
		// first one sent (position 2) carries an empty string.
		for(int j = keyDataStr.Length/cutNumber; j >= 0; j--)
		{
			if(isFirst)
			{
				// The first piece sent is the tail, whose length is the remainder Length %
				// cutNumber.
				cmd.dataStr = keyDataStr.Substring(j * cutNumber, keyDataStr.Length % cutNumber);
				isFirst = false;
			}
			else
			{
				cmd.dataStr = keyDataStr.Substring(j * cutNumber, cutNumber);
			}
			// The same command object is reused; only dataStr and iPos change between sends.
			cmd.iPos = j;
			SwdServerService.send(cmd);
		}

	}

	/// <summary>
	/// Converts ReplayKeyData to wire records. Targets are joined with commas, so [3, 17, 42]
	/// becomes "3,17,42", and null or empty targets become "". JSONToKeyData reverses this.
	/// </summary>
	public static List<JSON_ReplayKeyData> keyDataToJSON(List<ReplayKeyData> rkds)
	{
		List<JSON_ReplayKeyData> jRKDs = new List<JSON_ReplayKeyData>();

		foreach (ReplayKeyData rkd in rkds)
		{
			JSON_ReplayKeyData jrk = new JSON_ReplayKeyData();
			jrk.fTime = rkd.time;
			jrk.iType = (int)rkd.type;
			jrk.iSourceID = rkd.guid;
			jrk.fSpot_X = rkd.spot.x;
			jrk.fSpot_Y = rkd.spot.y;
			jrk.fDir_X = rkd.direction.x;
			jrk.fDir_Y = rkd.direction.y;

			string tarIDs = "";
			if(rkd.targets != null)
			{
				for(int i = 0; i < rkd.targets.Count; ++i)
				{
					tarIDs += rkd.targets[i].ToString();
					if(i < rkd.targets.Count -1)
					{
						tarIDs += ",";
					}
				}
			}
			jrk.strTargetID = tarIDs;
			jRKDs.Add(jrk);
		}
		return jRKDs;
	}

	public static bool GetReplay(ulong combatDBID, int iIsChallenge = 0, int challengeGUID = -1)
	{
		// Rebuild checks run before the cooldown test, even when the request is then refused.
		if(Project2App.instance.mapManager != null)
		{
			Project2App.instance.mapManager.CheckRebuilding();
		}

		// Refused while the cooldown set by SetReplayCDTime is still running.
		if(m_ReplayCDTime > System.DateTime.UtcNow)
		{
			Singleton<GUIMessageBox>.instance.DebugShow(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
			return false;
		}

		SwdServerService.send
		(
			new JSONPG_CtoS_GetReplay()
			{
				uiCombatDBID = combatDBID.ToString(),
				iIsChallenge = iIsChallenge,
				iChallengeGUID = challengeGUID
			}
		);
		return true;
	}

	/// <summary>
	/// Copies one combat history entry into a share request and shows the overlay before sending.
	/// atkTroopTmpID must have at least ten entries, or indexing throws. The time is written in
	/// 24-hour form with an unpadded hour.
	/// </summary>
	public static void ShareReplay(S_CombatHistory combatHistory, int iType)
	{
		JSONPG_CtoS_ShareReplay source = new JSONPG_CtoS_ShareReplay();
		source.iType = iType;
		source.uiCombatDBID = combatHistory.combatDBID.ToString();
		source.CreateTime = combatHistory.createTime.ToString("yyyy-MM-dd H:mm:ss");
		source.iScore = combatHistory.score;
		source.iDamagePercent = combatHistory.damagePercent;
		source.iGotGold = combatHistory.gotGold;
		source.iGotSP = combatHistory.gotSP;
		source.iGotPvpExp = combatHistory.gotPvpExp;
		source.iBonusTmpID = combatHistory.bonusTmpID;
		source.iGameLv = combatHistory.iGameLv;
		source.iPvpExp = combatHistory.iPvpExp;
		source.strCountry = combatHistory.country;
		source.iAtkTroopTmpID0 = combatHistory.atkTroopTmpID[0];
		source.iAtkTroopTmpID1 = combatHistory.atkTroopTmpID[1];
		source.iAtkTroopTmpID2 = combatHistory.atkTroopTmpID[2];
		source.iAtkTroopTmpID3 = combatHistory.atkTroopTmpID[3];
		source.iAtkTroopTmpID4 = combatHistory.atkTroopTmpID[4];
		source.iAtkTroopTmpID5 = combatHistory.atkTroopTmpID[5];
		source.iAtkTroopTmpID6 = combatHistory.atkTroopTmpID[6];
		source.iAtkTroopTmpID7 = combatHistory.atkTroopTmpID[7];
		source.iAtkTroopTmpID8 = combatHistory.atkTroopTmpID[8];
		source.iAtkTroopTmpID9 = combatHistory.atkTroopTmpID[9];
		// The history flag structure is packed into one integer by FlagConvertor.BitToInt.
		source.iValue = FlagConvertor.BitToInt<S_CombatHistoryFlag>(combatHistory.flag);
		source.iRivalRoleDBID = combatHistory.rivalRoleDBID;
		source.strRivalRoleName = combatHistory.rivalRoleName;
		source.strRivalOpenID = combatHistory.rivalOpenID;
		source.strRivalGuildName = combatHistory.rivalGuildName;
		source.iRivalGuildIcon1 = combatHistory.rivalGuildIcon1;
		source.iRivalGuildIcon2 = combatHistory.rivalGuildIcon2;
		source.iRivalGuildIcon3 = combatHistory.rivalGuildIcon3;
		source.iRivalGameLv = combatHistory.rivalGameLv;
		source.iRivalPvpExp = combatHistory.rivalPvpExp;
		source.strRivalCountry = combatHistory.RivalCountry;
		source.iRivalMood = combatHistory.RivalMood;

		Singleton<GUIWaitServerResponse>.instance.Show();

		SwdServerService.send(source);
	}

	public static bool RefreshPvpRivalList()
	{
		// Refused locally when no refreshes remain; the count itself is not changed here.
		if(Project2App.instance.roleSystem.GetRoleData().baseRoleData.refreshRivalListCount <= 0)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("刷新次數不足", "JSONPG_CtoS_RefreshPvpRivalList Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		SwdServerService.send
		(
			new JSONPG_CtoS_RefreshPvpRivalList()
		);

		Singleton<GUIWaitServerResponse>.instance.Show();
		return true;
	}

	/// <summary>
	/// Requests the defense bonus for one history entry. It is refused when the entry is missing or
	/// its bonusTmpID is negative, which is the value _JSONPG_StoC_GetCombatDefBonusResult writes
	/// after a claim.
	/// </summary>
	public static bool GetCombatDefBonus(ulong combatDBID)
	{		
		S_CombatHistory combHist = Project2App.instance.roleSystem.GetRoleData().GetCombatHistoryDef_ByCombatDBID(combatDBID);
		if(combHist == null)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("不正確的防守歷程編號", "JSONPG_CtoS_GetCombatDefBonus Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		if(combHist.bonusTmpID < 0)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("無可領取的獎勵(或已領取)", "JSONPG_CtoS_GetCombatDefBonus Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		SwdServerService.send
		(
			new JSONPG_CtoS_GetCombatDefBonus()
			{
				uiCombatDBID = combatDBID.ToString()
			}
		);
		return true;
	}

	/// <summary>
	/// Checks the request locally by mode before sending: a normal fight needs a rival at pos,
	/// practice needs one practice item, and revenge needs a matching, unrevenged defense history
	/// entry. Any other mode is rejected. type 0 asks for a preview and 1 for the real fight, as
	/// _JSONPG_StoC_PrepareCombatResult reads it back.
	/// </summary>
	public static bool PrepareCombat(int type, ENUM_PrepareCombatMode mode, int pos, int rivalRoleDBID, ulong combatDBID, uint lastLogoutTime, bool bIsCoercivePreview = false)
	{
		switch(mode)
		{
			case ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Normal:
			{
				S_PvpRivalData pvpData = Project2App.instance.roleSystem.GetRoleData().GetPvpRivalData_ByPos(pos);
				if(pvpData == null)
				{
					Singleton<GUIMessageBox>.instance.DebugShow("無法取得PVP對手資料", "JSONPG_CtoS_PrepareCombat Failed!", ENUM_MessageBoxType.OK);
					return false;
				}
				// An attackTimes value of -1 blocks the request.
				if(pvpData.attackTimes == -1)
				{
					Singleton<GUIMessageBox>.instance.DebugShow("無法與此對手再戰", "JSONPG_CtoS_PrepareCombat Failed!", ENUM_MessageBoxType.OK);
					return false;
				}
			}
			break;
			case ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Practice:
			{
				// Only checks that one practice item is held; nothing is consumed here.
				if(!Project2App.instance.roleSystem.GetRoleData().CheckItemEnough(GameDefine.TMP_IM_PVPPRACTICE_ID, 1))
				{
					Singleton<GUIMessageBox>.instance.DebugShow("道具不足", "JSONPG_CtoS_PrepareCombat Failed!", ENUM_MessageBoxType.OK);
					return false;
				}
			}
			break;
			case ENUM_PrepareCombatMode.ENUM_PrepareCombatMode_Revenge:
			{
					S_CombatHistory combatHistory = Project2App.instance.roleSystem.GetRoleData().GetCombatHistoryDef_ByCombatDBID(combatDBID);
					if(combatHistory == null)
					{
						Singleton<GUIMessageBox>.instance.Show("Incorrect combat history ID:" + combatDBID.ToString(), "JSONPG_CtoS_PrepareCombat Failed!", ENUM_MessageBoxType.OK);
						return false;
					}
					// The rival id must match the one recorded in the history entry, so a revenge
					// cannot be aimed at someone else.
					if(combatHistory.rivalRoleDBID != rivalRoleDBID)
					{
						Singleton<GUIMessageBox>.instance.Show("Incorrect rival ID:" + rivalRoleDBID.ToString(), "JSONPG_CtoS_PrepareCombat Failed!", ENUM_MessageBoxType.OK);
						return false;
					}
					if(combatHistory.flag.Revenge == true)
					{
						Singleton<GUIMessageBox>.instance.Show("Can't attack this rival", "JSONPG_CtoS_PrepareCombat Failed!", ENUM_MessageBoxType.OK);
						return false;
					}
			}
			break;
			default:
			Singleton<GUIMessageBox>.instance.DebugShow("不正確的模式", "JSONPG_CtoS_PrepareCombat Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		SwdServerService.send
		(
			new JSONPG_CtoS_PrepareCombat()
			{
				iType = type,
				emMode = mode,
				iPos = pos,
				iRivalRoleDBID = rivalRoleDBID,
				uiCombatDBID = combatDBID.ToString(),
				uiLastLogoutTime = lastLogoutTime,
				iIsCoercivePreview = (bIsCoercivePreview == true) ? 1 : 0
			}
		);
		// This overlay is closed by _JSONPG_StoC_PrepareCombatResult on failure, or by
		// _JSONPG_StoC_SendCombatDataDone after success.
		Singleton<GUIWaitServerResponse>.instance.Show();
		Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();
		return true;
	}

	/// <summary>
	/// Sends the final combat tallies as given, without a state check, and shows the overlay that
	/// _JSONPG_StoC_FinishCombatResult closes.
	/// </summary>
	public static bool FinishCombat(S_FinishCombatData finishCombatData)
	{
		SwdServerService.send
		(
			new JSONPG_CtoS_FinishCombat()
			{
				iGotGold = finishCombatData.gotGold,
				iGotSP = finishCombatData.gotSP,
				iScore = finishCombatData.score,
				iDamagePercent = finishCombatData.damagePercent,
				iBCountCan_All = finishCombatData.bCountCan_All,
				iBCountCan_Biz = finishCombatData.bCountCan_Biz,
				iBCountCan_Def = finishCombatData.bCountCan_Def,
				iBCountGot_All = finishCombatData.bCountGot_All,
				iBCountGot_Biz = finishCombatData.bCountGot_Biz,
				iBCountGot_Def = finishCombatData.bCountGot_Def,
				iTroopCost = finishCombatData.troopCost,
				iGMCost = finishCombatData.gmCost,
				iGPCost = finishCombatData.gpCost,
				iIMCost = finishCombatData.imCost,
				iTacticalCostA = finishCombatData.tacticalCostA,
				iTacticalCostB = finishCombatData.tacticalCostB
			}
		);

		Singleton<GUIWaitServerResponse>.instance.Show();
		return true;
	}

	/// <summary>
	/// Sends the chosen mood for a combat without a state check or overlay, and always returns
	/// true.
	/// </summary>
	public static bool SendMood(ulong combatDBID, int defRoleDBID, int moodID)
	{
		SwdServerService.send
		(
			new JSONPG_CtoS_SendMood()
			{
				uiCombatDBID = combatDBID.ToString(),
				idefRoleDBID = defRoleDBID,
				iMoodID = moodID
			}
		);
		return true;
	}
}
