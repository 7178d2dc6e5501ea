/*
 * Handles system packets from the server: time sync, free-text and template announcements, and
 * zone messages from lords. It also provides static senders for GM commands and time requests. The
 * time handler relies on GetServerNowTime having stamped RequestNowTime, and it resends the
 * request when the reply took too long. Template announcements fill localized strings from
 * GameDataDB with the packet's strings and numbers, while some types only set flags on
 * Project2App. Zone messages are always stored in the channel system and are also pushed to the
 * guild channel window when that window is awake.
 */
using System;
using GameFramework;

using UnityEngine;
using Robot;

public class JsonSlot_SystemCmd : BaseHandler
{
		public JsonSlot_SystemCmd(NetGameApplication gameApplication) : base(gameApplication)
		{
		
		}
		protected override void initServerHandler()
		{

        //時間
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ServerNowTime, typeof(JSONPG_StoC_ServerNowTime), this._JSONPG_StoC_ServerNowTime);
                
        //系統公告
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SystemMsg, typeof(JSONPG_StoC_SystemMsg), this._JSONPG_StoC_SystemMsg);

        //固定格式系統公告
        registerServerListener(PacketID.ENUM_JSONPG_StoC_FixSystemMsg, typeof(JSONPG_StoC_FixSystemMsg), this._JSONPG_StoC_FixSystemMsg);
		
		//領主散播訊息
		registerServerListener(PacketID.ENUM_JSONPG_StoC_ZoneMsg, typeof(JSONPG_StoC_ZoneMsg), this._JSONPG_StoC_ZoneMsg);        
	}
        
    private void _JSONPG_StoC_ServerNowTime(object data)
    {
        JSONPG_StoC_ServerNowTime stocData = data as JSONPG_StoC_ServerNowTime;
        // iNowTime is seconds since 1970-01-01, e.g. 86400 gives 1970-01-02.
        DateTime ServerTime = new DateTime(1970, 1, 1) + new TimeSpan(0, 0, stocData.iNowTime);
        // Round trip time, measured from the stamp GetServerNowTime set when it sent the request.
        TimeSpan RequestCost = DateTime.UtcNow - Project2App.instance.RequestNowTime;
        // A request sent at 10:00:00 and answered at 10:00:02 with 10:00:31 gives a cost of 2 s
        // and a correction of 31 - 2 = 29 s.
        TimeSpan serverLocalTimeSpan = ServerTime - Project2App.instance.RequestNowTime - RequestCost;          
        Project2App.instance.CorrectionTime = serverLocalTimeSpan;

        // A slow reply gives an unreliable offset, so another request is sent; the offset just
        // computed stays in use meanwhile.
        if (RequestCost.TotalSeconds > 5.0)
            GetServerNowTime();
    }


    private void _JSONPG_StoC_SystemMsg(object data)
    {
        JSONPG_StoC_SystemMsg stocData = data as JSONPG_StoC_SystemMsg;

        // Only bulletins are handled; other message types are ignored.
        switch (stocData.emType)
        {
            case ENUM_SystemMsgType.ENUM_SystemMsg_Bulletin:
                string strTextSC = stocData.SystemMsg;
                // Players using simplified Chinese get the text converted from traditional
                // characters first.
                if( Project2App.instance.roleSystem.GetRoleData().baseRoleData.languageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
                       strTextSC = ChineseConvertor.TCtoSC(strTextSC);

                Project2App.instance.m_BroadcastMessage.AddMessage(strTextSC, ENUM_FixSystemMsgType.ENUM_FixSysMsg_ServerShutdown);
                break;
        }

        

    }

    private void _JSONPG_StoC_FixSystemMsg(object data)
    {
        JSONPG_StoC_FixSystemMsg stocData = data as JSONPG_StoC_FixSystemMsg;
        // Types without a case here are ignored.
        switch (stocData.emType)
        {

            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_ServerShutdown:
                {
                    // iArgu1 fills the placeholder of string 182; the two other shutdown notices
                    // use fixed strings.
                    String strText = String.Format(GameDataDB.StrID(182), stocData.iArgu1);                    
                    Project2App.instance.m_BroadcastMessage.AddMessage(strText, stocData.emType);
                }
                break;

            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_ServerShutdown1:
                Project2App.instance.m_BroadcastMessage.AddMessage(GameDataDB.StrID(179), stocData.emType);                               
                break;

            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_ServerShutdown10:               
                Project2App.instance.m_BroadcastMessage.AddMessage(GameDataDB.StrID(180), stocData.emType);
                break;

            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_DisconnectBySelf:
                // Only raises the duplicate-login flag; nothing is broadcast.
                Project2App.instance.DuplicateLoginFlag = true;
                break;
            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_Gacha:
            {
                S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(stocData.iArgu1);
                String strText;
                // Templates at StarLV 6 or more use string 8105 and show one star less, e.g.
                // StarLV 7 is shown as 6; lower ones show StarLV through string 8101.
                if (tmp.StarLV >= 6)
                    strText = String.Format(GameDataDB.StrID(8105), stocData.str1, tmp.StarLV - 1, stocData.str2, tmp.VocName_CH);
                else
                    strText = String.Format(GameDataDB.StrID(8101), stocData.str1, tmp.StarLV, stocData.str2, tmp.VocName_CH);                
                Project2App.instance.m_BroadcastMessage.AddMessage(strText, stocData.emType);
            }
            break;
            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_Gacha_CitizenChip:
            {
                S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(stocData.iArgu1);
                String strText = String.Format(GameDataDB.StrID(8106), stocData.str1, stocData.str2, tmp.VocName_CH);
                Project2App.instance.m_BroadcastMessage.AddMessage(strText, stocData.emType);
            }
            break;
            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_CitizenEvolution:
                {
                    S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(stocData.iArgu1);
                    String strText = String.Format(GameDataDB.StrID(8102), stocData.str1, stocData.str2, tmp.VocName_CH, tmp.StarLV);
                    Project2App.instance.m_BroadcastMessage.AddMessage(strText, stocData.emType);
                }
                break;
            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_VisitorEmploy:
                {
                    S_Citizen_Tmp tmp = GameDataDB.CitizenDB.GetData(stocData.iArgu1);
                    String strText = String.Format(GameDataDB.StrID(8107), stocData.str1, stocData.str2, tmp.VocName_CH, tmp.StarLV);
                    Project2App.instance.m_BroadcastMessage.AddMessage(strText, stocData.emType);
                }
                break;

            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_PVEPass:
                {
                    // Stage templates are keyed by ten times the sent number, e.g. 12 looks up
                    // 120.
                    int iPveGUID = stocData.iArgu1 * 10;
                    S_Pve_Tmp tmp = GameDataDB.PveDB.GetData(iPveGUID);

                    // The displayed name is the text after the first dot, e.g. "3.Forest" gives
                    // "Forest"; with no dot it stays empty.
                    int iCharIndex = tmp.Name_CH.IndexOf(".");
                    String strPVEName = "";
                    if (iCharIndex >= 0)
                    {
                        strPVEName = tmp.Name_CH.Substring(iCharIndex + 1);
                    }                   

                    String strText = String.Format(GameDataDB.StrID(8103), stocData.str1, strPVEName);
                    Project2App.instance.m_BroadcastMessage.AddMessage(strText, stocData.emType);
                }
                break;
            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_EventPass:
                {
                    int iEventGUID = stocData.iArgu1;
                    S_Event_Tmp tmp = GameDataDB.EventDB.GetData(iEventGUID);
                    
                    // The last digit of the event GUID picks the rank text, e.g. 4512 gives rank 2
                    // and string 3907.
                    int iRank = tmp.GetGUID() % 10;
                    String strText = String.Format(GameDataDB.StrID(8104), stocData.str1, GameDataDB.StrID(3905 + iRank), tmp.Name_CH);

                    Project2App.instance.m_BroadcastMessage.AddMessage(strText, stocData.emType);
                }
                break;
            case ENUM_FixSystemMsgType.ENUM_FixSysMsg_EvilKC:
                // Only sets the flag; nothing is broadcast.
                Project2App.instance.m_IsEvilKC = true;                
                break;
        }
    }

	
	private void _JSONPG_StoC_ZoneMsg(object data)
	{
		JSONPG_StoC_ZoneMsg stocData = data as JSONPG_StoC_ZoneMsg;
		// An empty time is replaced so DateTime.Parse gets a date it can read; parsing follows the
		// current culture.
		if(stocData.SendTime.Length == 0)
			stocData.SendTime = "1900/01/01";		
		
		
		S_ZoneMessageData ZoneObj = new S_ZoneMessageData();
		ZoneObj.roleDBID = stocData.iRoleDBID;
		ZoneObj.roleName = stocData.strRoleName;
		ZoneObj.CreateTime = System.DateTime.Parse(stocData.SendTime);
		ZoneObj.content = stocData.strContent;
		//資料放進ChannelSys
		Project2App.instance.m_ChannelSystem.AddZoneMessage(ZoneObj);
		
		//訊息放進領主訊息
		if(Singleton<GUIGuildChannel>.m_IsAwake)
		{		
			// The message is added to the window's list only once the window's first slot has been
			// created.
			if (Singleton<GUIGuildChannel>.instance.m_CreatedSlot[0])
			{
				Singleton<GUIGuildChannel>.instance.AddZoneMessage(ZoneObj);
			}
			
			
			// When the zone channel is hidden, the message is marked as new and the tab icon is
			// refreshed so the player can see it is waiting.
			if(!Singleton<GUIGuildChannel>.instance.m_ZoneChannel.gameObject.activeInHierarchy)
			{
				Project2App.instance.m_ChannelSystem.SetNewZoneMessage();
				Singleton<GUIGuildChannel>.instance.UpdateTagNewIcon();
			}
		}
	}


    /// <summary>
    /// Sends the given text unchanged as a GM command packet.
    /// </summary>
    public static void SendGMCommand(string command)
    {
        //傳送GM指令
        JSONPG_CtoS_GMCommand cmData = new JSONPG_CtoS_GMCommand();
        cmData.CMCommand = command;
        

        SwdServerService.send(cmData);
    }


    public static void GetServerNowTime()
    {
        JSONPG_CtoS_GetServerNowTime cmData = new JSONPG_CtoS_GetServerNowTime();
        SwdServerService.send(cmData);
        // The stamp is taken after sending and is read by the time handler to measure the round
        // trip.
        Project2App.instance.RequestNowTime = DateTime.UtcNow;
    }
}
