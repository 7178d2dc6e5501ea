/*
 * Claims a login bonus for one progress slot and applies the server's answer. GetLoginBonus
 * accepts progress 1 to 6, and only when the role's loginBonusData.state entry at progress - 1 is
 * 0. The result listener closes the waiting overlay and shows an error text on failure. On success
 * it sets that state entry to 1 and marks the reward got in GUILoginReward with iCount.
 */
using UnityEngine;
using GameFramework;

public class JSONPG_CtoS_GetLoginBonus {
	public int PKID = 600;
	/// <summary>
	/// A 1-based slot number, from 1 to 6.
	/// </summary>
	public int iProgress;
}

public class JSONPG_StoC_GetLoginBonusResult {
	public int PKID = 601;
	public ENUM_GetLoginBonusResult emResult;
	public int iProgress;
	public int iCount;
}


public class JsonSlot_LoginBonus : BaseHandler
{
	public JsonSlot_LoginBonus(NetGameApplication gameApplication) : base(gameApplication){}

	protected override void initServerHandler()
	{
		registerServerListener(PacketID.ENUM_JSONPG_StoC_GetLoginBonusResult, typeof(JSONPG_StoC_GetLoginBonusResult), _JSONPG_StoC_GetLoginBonusResult);
	}

	private void _JSONPG_StoC_GetLoginBonusResult(object data)
	{
		JSONPG_StoC_GetLoginBonusResult jSONPG_StoC_GetLoginBonusResult = data as JSONPG_StoC_GetLoginBonusResult;
		Singleton<GUIWaitServerResponse>.instance.CloseEX();
		if (jSONPG_StoC_GetLoginBonusResult.emResult != ENUM_GetLoginBonusResult.ENUM_GetLoginBonusRs_Success)
		{
			string info = "";
			switch(jSONPG_StoC_GetLoginBonusResult.emResult)
			{
				// ProgressError shows the text without the numeric code. Every other failure
				// appends the code.
				case ENUM_GetLoginBonusResult.ENUM_GetLoginBonusRs_ProgressError:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7179);
					break;
				default:
					info = GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7179) + 
							string.Format(GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7106), (int)jSONPG_StoC_GetLoginBonusResult.emResult);
					break;
			}
				
			Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID((int)ENUM_Language_Text.TEXTID_7101), ENUM_MessageBoxType.OK);
			return;
		}

        //收到progress
        Project2App.instance.roleSystem.UpdateRoleLoginBonusData_state(jSONPG_StoC_GetLoginBonusResult.iProgress - 1, 1);
		// The state update above uses iProgress - 1 because state is 0-based and progress is
		// 1-based. For example, progress 3 writes state[2]. GUILoginReward receives the raw
		// 1-based value.
		Singleton<GUILoginReward>.instance.SetRewardItemGot(jSONPG_StoC_GetLoginBonusResult.iProgress, jSONPG_StoC_GetLoginBonusResult.iCount);


	}

	static public bool GetLoginBonus(int progress)
	{	
		// Returns false with a debug message for progress outside 1 to 6, or when the slot's state
		// is not 0. Otherwise it sends the claim without showing the waiting overlay.
		if (progress < 1 || progress > 6)
		{
			Singleton<GUIMessageBox>.instance.DebugShow("進度不正確", "JSONPG_CtoS_GetLoginBonus Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

        //if state != 0 return error
        if (Project2App.instance.roleSystem.GetRoleData().loginBonusData.state[progress-1] != 0) 
        {
			Singleton<GUIMessageBox>.instance.DebugShow("狀態不正確", "JSONPG_CtoS_GetLoginBonus Failed!", ENUM_MessageBoxType.OK);
			return false;
		}

		JSONPG_CtoS_GetLoginBonus Packet = new JSONPG_CtoS_GetLoginBonus();
		Packet.iProgress = progress;
		SwdServerService.send(Packet);

		return true;

	}
}
