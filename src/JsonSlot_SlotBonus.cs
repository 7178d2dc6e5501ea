/*
 * Handles the slot bonus exchange with the server. Static senders post claim or refresh requests,
 * and the registered listener handles the claim result. The result handler first closes the wait
 * dialog. It then either shows an error box or marks the reward at iIndex as taken, both in the
 * role data and in the reward window.
 */
using System;
using GameFramework;

using UnityEngine;

/// <summary>
/// Slot的補充獎勵
/// </summary>
public class JsonSlot_SlotBonus : BaseHandler
{
		public JsonSlot_SlotBonus(NetGameApplication gameApplication) : base(gameApplication)
		{
		
		}

		protected override void initServerHandler()
		{
				registerServerListener(PacketID.ENUM_JSONPG_StoC_GetSlotBonusResult, typeof(JSONPG_StoC_GetSlotBonusResult), this._JSONPG_StoC_GetSlotBonusResult);
		}

     
     
    private void _JSONPG_StoC_GetSlotBonusResult(object data)
    {
        JSONPG_StoC_GetSlotBonusResult stocData = data as JSONPG_StoC_GetSlotBonusResult;

                      
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
                             
        // ProgressError shows string 7202 alone; any other failure appends the numeric result code
        // through format string 7106.
        if (stocData.emResult != ENUM_GetSlotBonusResult.ENUM_GetSlotBonusRs_Success)
        {
            //検察錯誤
            String strErrorMsg = "";
            switch (stocData.emResult)
            {                
                case ENUM_GetSlotBonusResult.ENUM_GetSlotBonusRs_ProgressError:
                    strErrorMsg = GameDataDB.StrID(7202);
                    break;
                default:  //未知錯誤                  
                    strErrorMsg = GameDataDB.StrID(7202) + string.Format(GameDataDB.StrID(7106), (int)stocData.emResult);
                    break;
            }

            Singleton<GUIMessageBox>.instance.Show(strErrorMsg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        Project2App.instance.roleSystem.SetRoleSlotBonusData_state(stocData.iIndex);

        Singleton<GUISlotReward>.instance.SetRewardItemGot(stocData.iIndex);
    }

    /// <summary>
    /// Always returns true; the outcome arrives later through the result handler.
    /// </summary>
    public static bool GetSlotBonus()
    {        
        SwdServerService.send(new JSONPG_CtoS_GetSlotBonus());
        return true;
    }

    public static bool RefreshSlotBonus()
    {
        SwdServerService.send(new JSONPG_CtoS_RefreshSlotBonus());
        return true;
    }
}
