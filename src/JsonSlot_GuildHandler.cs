/*
 * Runs the client side of guild networking. Static request methods build JSON client-to-server
 * packets, some after local checks, and send them through SwdServerService. The server's replies
 * and data pushes reach the private handlers that initServerHandler registers. Result handlers
 * first close the wait dialog. On failure they show a message box with localized text and,
 * usually, the numeric result code; on success they notify the matching guild or channel panel.
 * Data-push handlers copy packet fields into local structs and store them in the guild, channel or
 * visit systems on Project2App. CreateGuild and HireMercenary call SetItemMallPointTransfer after
 * sending, and their success handlers later call LogItemMallPointTransfer with a gift type.
 */
using UnityEngine;
using System;
using GameFramework;
using Robot;

/// <summary>
/// Implements Guild-specific JSON packet handlers; registers server listeners and sends guild requests.
/// </summary>
public class JsonSlot_Guild : BaseHandler
{
    /// <summary>
    /// Creates a new handler instance attached to the given network application.
    /// </summary>
    /// <param name="gameApplication">The network game application context.</param>
    public JsonSlot_Guild(NetGameApplication gameApplication) : base(gameApplication)
    {

    }

    /// <summary>
    /// Registers guild-related server listeners for JSON packets.
    /// </summary>
    protected override void initServerHandler()
    {//註冊接收Listener
        // Each call pairs a server packet ID with the packet class the payload is read into and
        // the private handler that receives it. Each handler casts its object argument back to
        // that same class, so the type given here and the cast inside the handler must match.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_FindGuildResult, typeof(JSONPG_StoC_FindGuildResult), _JSONPG_StoC_FindGuildResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetGuildListResult, typeof(JSONPG_StoC_GetGuildListResult), _JSONPG_StoC_GetGuildListResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetGuildMemberDataResult, typeof(JSONPG_StoC_GetGuildMemberDataResult), _JSONPG_StoC_GetGuildMemberDataResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CreateGuildResult, typeof(JSONPG_StoC_CreateGuildResult), _JSONPG_StoC_CreateGuildResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_JoinGuildResult, typeof(JSONPG_StoC_JoinGuildResult), _JSONPG_StoC_JoinGuildResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_LeaveGuildResult, typeof(JSONPG_StoC_LeaveGuildResult), _JSONPG_StoC_LeaveGuildResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_DismissGuildResult, typeof(JSONPG_StoC_DismissGuildResult), _JSONPG_StoC_DismissGuildResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetMemberTitleResult, typeof(JSONPG_StoC_SetMemberTitleResult), _JSONPG_StoC_SetMemberTitleResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ModifySettingResult, typeof(JSONPG_StoC_ModifySettingResult), _JSONPG_StoC_ModifySettingResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SendGuildMsgResult, typeof(JSONPG_StoC_SendGuildMsgResult), _JSONPG_StoC_SendGuildMsgResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetupMercenaryOutResult, typeof(JSONPG_StoC_SetupMercenaryOutResult), _JSONPG_StoC_SetupMercenaryOutResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_HireMercenaryResult, typeof(JSONPG_StoC_HireMercenaryResult), _JSONPG_StoC_HireMercenaryResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SetMercenaryPosResult, typeof(JSONPG_StoC_SetMercenaryPosResult), _JSONPG_StoC_SetMercenaryPosResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GetMercenaryBonusResult, typeof(JSONPG_StoC_GetMercenaryBonusResult), _JSONPG_StoC_GetMercenaryBonusResult);
        // From here down to ShareCombatHistory the packets carry no result code. They push data,
        // and their handlers store it without touching the wait dialog.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildBaseData, typeof(JSONPG_StoC_GuildBaseData), _JSONPG_StoC_GuildBaseData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildMemberData, typeof(JSONPG_StoC_GuildMemberData), _JSONPG_StoC_GuildMemberData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildMessageData, typeof(JSONPG_StoC_GuildMessageData), _JSONPG_StoC_GuildMessageData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildHireHistory, typeof(JSONPG_StoC_GuildHireHistory), _JSONPG_StoC_GuildHireHistory);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SendGuildDataDone, typeof(JSONPG_StoC_SendGuildDataDone), _JSONPG_StoC_SendGuildDataDone);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildSync_Value, typeof(JSONPG_StoC_GuildSync_Value), _JSONPG_StoC_GuildSync_Value);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildSync_String, typeof(JSONPG_StoC_GuildSync_String), _JSONPG_StoC_GuildSync_String);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_NoticeMercenaryOut, typeof(JSONPG_StoC_NoticeMercenaryOut), _JSONPG_StoC_NoticeMercenaryOut);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_GuildSimpleData, typeof(JSONPG_StoC_GuildSimpleData), _JSONPG_StoC_GuildSimpleData);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ShareCombatHistory, typeof(JSONPG_StoC_ShareCombatHistory), _JSONPG_StoC_ShareCombatHistory);
        // This is the only registration that uses the shared JSONPG_SimplePacketData class rather
        // than a dedicated packet type; its handler reads iParam1 from it.
        registerServerListener(PacketID.ENUM_JSONPG_StoC_ShareCombatHistoryResult, typeof(JSONPG_SimplePacketData), _JSONPG_StoC_ShareCombatHistoryResult);
    }

    /// <summary>
    /// Reply to FindGuild. A missing guild gets its own message, other failures get a generic one,
    /// and success tells the search panel.
    /// </summary>
    private void _JSONPG_StoC_FindGuildResult(System.Object data)
    {
        JSONPG_StoC_FindGuildResult csPacket = data as JSONPG_StoC_FindGuildResult;
        // The wait dialog closes before the result is checked, so it closes on every path,
        // including the early returns below.
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        // A missing guild is tested first and shows texts 3555 and 3554 with no numeric code.
        if (csPacket.emResult == ENUM_FindGuildResult.ENUM_FindGuildRs_GuildNotExist_CS)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3555), GameDataDB.StrID(3554), ENUM_MessageBoxType.OK);
            return;
        }
        else if (csPacket.emResult != ENUM_FindGuildResult.ENUM_FindGuildRs_Success)
        {
            string info = GameDataDB.StrID(7156);
            // Only codes within the TG_NONE to TG_GuildNotExist range get the code appended
            // through format text 7106. For example, a code in that range whose int value is 12
            // appends text 7106 formatted with 12, while a code outside the range shows text 7156
            // alone.
            if (csPacket.emResult >= ENUM_FindGuildResult.ENUM_FindGuildRs_TG_NONE && csPacket.emResult <= ENUM_FindGuildResult.ENUM_FindGuildRs_TG_GuildNotExist)
            {
                info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            }
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_SearchGuildList.SearchGuildListSuccess();
    }

    /// <summary>
    /// Reply to GetGuildList. A failure is silent: the wait dialog closes, but no message appears
    /// and the search panel is not told.
    /// </summary>
    private void _JSONPG_StoC_GetGuildListResult(System.Object data)
    {
        JSONPG_StoC_GetGuildListResult csPacket = data as JSONPG_StoC_GetGuildListResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_GetGuildListResult.ENUM_GetGuildListRs_Success)
        {
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_SearchGuildList.GetDefaultGuildListSuccess();
    }

    /// <summary>
    /// Reply to GetGuildMemberData. On success, it notifies whichever guild detail panel is
    /// showing.
    /// </summary>
    private void _JSONPG_StoC_GetGuildMemberDataResult(System.Object data)
    {
        JSONPG_StoC_GetGuildMemberDataResult csPacket = data as JSONPG_StoC_GetGuildMemberDataResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_GetGuildMemberDataResult.ENUM_GGMDRs_Success)
        {
            string info = GameDataDB.StrID(7157);
            // Appending the int result code through format 7106 after a base text is the failure
            // pattern most handlers below repeat, each with its own base text.
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        // The other-guild detail panel is checked first, so if both panels were active only
        // m_GuildDetail would be told. If neither is active in the hierarchy, no panel is
        // notified.
        if (Singleton<GUIGuildMenu>.instance.m_GuildDetail.gameObject.activeInHierarchy)
        {
            //通知成功
            Singleton<GUIGuildMenu>.instance.m_GuildDetail.GetMemberListSuccess();
        }
        else if (Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.gameObject.activeInHierarchy)
        {
            //通知成功
            Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.GetMemberListSuccess();
        }
    }

    /// <summary>
    /// Reply to CreateGuild. On success, it stores the new guild ID on the role, tells the edit
    /// panel and logs the item-mall transfer.
    /// </summary>
    private void _JSONPG_StoC_CreateGuildResult(System.Object data)
    {
        JSONPG_StoC_CreateGuildResult csPacket = data as JSONPG_StoC_CreateGuildResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult == ENUM_CreateGuildResult.ENUM_CreateGuildRs_CS_GuildNameError)
        {
            // The message names the guild through m_JoinGuildName on the guild system, formatted
            // into text 3541.
            string str = string.Format(GameDataDB.StrID(3541), Project2App.instance.m_GuildSystem.m_JoinGuildName);
            Singleton<GUIMessageBox>.instance.Show(str, GameDataDB.StrID(3540), ENUM_MessageBoxType.OK);
            return;
        }
        else if (csPacket.emResult != ENUM_CreateGuildResult.ENUM_CreateGuildRs_Success)
        {
            string info = "";
            // A full guild gets its own text. Any code without a case gets text 7158 plus its
            // number.
            switch (csPacket.emResult)
            {
                case ENUM_CreateGuildResult.ENUM_CreateGuildRs_CS_GuildFull:
                    info = GameDataDB.StrID(7159);
                    break;
                case ENUM_CreateGuildResult.ENUM_CreateGuildRs_CS_GuildNameError:
                    info = GameDataDB.StrID(7160);
                    break;
                default:
                    info = GameDataDB.StrID(7158);
                    info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
                    break;
            }

            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //更新公會編號
        Project2App.instance.roleSystem.UpdateRoleGuildDBID(csPacket.iGuildDBID);
        //通知成功
        Singleton<GUIGuildMenu>.instance.m_EditGuild.CreateGuildSuccess();

        // This pairs with the SetItemMallPointTransfer call that CreateGuild makes when sending.
        // It runs only on success, after the role's guild ID is updated and the edit panel is
        // told.
        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)GameGiftType.gg_guild_create);
    }

    /// <summary>
    /// Reply to JoinGuild. On success, the search panel is told.
    /// </summary>
    private void _JSONPG_StoC_JoinGuildResult(System.Object data)
    {
        JSONPG_StoC_JoinGuildResult csPacket = data as JSONPG_StoC_JoinGuildResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_JoinGuildResult.ENUM_JoinGuildRs_Success)
        {
            string info = "";
            // The plain, CS and TG variants of one failure share a text, so three codes map to
            // each of texts 7162, 7163 and 7164. Any other code shows text 7161 with the number
            // appended.
            switch (csPacket.emResult)
            {
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_GuildFull:
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_CS_GuildFull:
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_TG_GuildFull:
                    info = GameDataDB.StrID(7162);
                    break;
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_GuildNotOpen:
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_CS_GuildNotOpen:
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_TG_GuildNotOpen:
                    info = GameDataDB.StrID(7163);
                    break;
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_CheckQuilityFail:
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_CS_CheckQuilityFail:
                case ENUM_JoinGuildResult.ENUM_JoinGuildRs_TG_CheckQuilityFail:
                    info = GameDataDB.StrID(7164);
                    break;
                default:
                    info = GameDataDB.StrID(7161);
                    info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
                    break;
            }

            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_SearchGuildList.JoinGuildListSuccess();
    }

    /// <summary>
    /// Reply to LeaveGuild. The same packet covers both resigning and kicking out a member.
    /// </summary>
    private void _JSONPG_StoC_LeaveGuildResult(System.Object data)
    {
        JSONPG_StoC_LeaveGuildResult csPacket = data as JSONPG_StoC_LeaveGuildResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_LeaveGuildResult.ENUM_LeaveGuildRs_Success)
        {
            string info = GameDataDB.StrID(7165);
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        // If the target is the local role, the player left the guild. Otherwise the player removed
        // someone else. Both outcomes go to the my-guild detail panel.
        if (csPacket.iTargetRoleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
        {
            //通知成功
            Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.ResignGuildSuccess();
        }
        else
        {
            //通知成功
            Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.KickOutMemberSuccess();
        }
    }

    /// <summary>
    /// Reply to DismissGuild. Only failures produce a visible effect here; a success needs no
    /// further step in this handler.
    /// </summary>
    private void _JSONPG_StoC_DismissGuildResult(System.Object data)
    {
        JSONPG_StoC_DismissGuildResult csPacket = data as JSONPG_StoC_DismissGuildResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_DismissGuildResult.ENUM_DismissGuildRs_Success)
        {
            string info = GameDataDB.StrID(7166);
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }
    }

    /// <summary>
    /// Reply to SetMemberTitle. On success, the my-guild detail panel is told.
    /// </summary>
    private void _JSONPG_StoC_SetMemberTitleResult(System.Object data)
    {
        JSONPG_StoC_SetMemberTitleResult csPacket = data as JSONPG_StoC_SetMemberTitleResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_SetMemberTitleResult.ENUM_SetMemberTitleRs_Success)
        {
            string info = GameDataDB.StrID(7167);
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_MyGuildDetail.SetMemberTitleSuccess();
    }

    /// <summary>
    /// Reply to ModifySetting. On success, the edit panel is told.
    /// </summary>
    private void _JSONPG_StoC_ModifySettingResult(System.Object data)
    {
        JSONPG_StoC_ModifySettingResult csPacket = data as JSONPG_StoC_ModifySettingResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_ModifySettingResult.ENUM_ModifySettingRs_Success)
        {
            string info = GameDataDB.StrID(7168);
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_EditGuild.EditGuildSuccess();
    }

    /// <summary>
    /// Reply to SendGuildMsg. On success, the guild channel UI is told. The message itself arrives
    /// separately as a GuildMessageData push.
    /// </summary>
    private void _JSONPG_StoC_SendGuildMsgResult(System.Object data)
    {
        JSONPG_StoC_SendGuildMsgResult csPacket = data as JSONPG_StoC_SendGuildMsgResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_SendGuildMsgResult.ENUM_SendGuildMsgRs_Success)
        {
            string info = GameDataDB.StrID(7169);
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildChannel>.instance.SendGuildMessageSucceed();
    }

    /// <summary>
    /// Reply to SetupMercenaryOut. On success, the player's own mercenary slot is refreshed.
    /// </summary>
    private void _JSONPG_StoC_SetupMercenaryOutResult(System.Object data)
    {
        JSONPG_StoC_SetupMercenaryOutResult csPacket = data as JSONPG_StoC_SetupMercenaryOutResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_SetupMercenaryOutResult.ENUM_SetupMCOutRs_Success)
        {
            string info = GameDataDB.StrID(7170);
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_GuildMercenary.RefreshMyMercenarySlot();
    }

    /// <summary>
    /// Reply to HireMercenary.
    /// </summary>
    private void _JSONPG_StoC_HireMercenaryResult(System.Object data)
    {
        JSONPG_StoC_HireMercenaryResult csPacket = data as JSONPG_StoC_HireMercenaryResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_HireMercenaryResult.ENUM_HireMercenaryRs_Success)
        {
            string info = "";
            ENUM_HireMercenaryResult curResult = csPacket.emResult;
            // A fee error gets text 7172 with no code. Every other failure gets text 7171 with the
            // code appended.
            if (curResult == ENUM_HireMercenaryResult.ENUM_HireMercenaryRs_FeeError)
            {
                info = GameDataDB.StrID(7172);
            }
            else
            {
                info = GameDataDB.StrID(7171) + string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            }

            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_GuildMercenary.UpdateMercenarySlot(csPacket.iPos);
        // On success the slot at iPos is updated, the mercenary list reloads, the lender is added
        // to hire history, and then the transfer started in HireMercenary is logged with the
        // hire-mercenary gift type.
        Singleton<GUIMercenaryListMenu>.instance.RefreshListAll();

        Project2App.instance.m_GuildSystem.AddHireHistory(csPacket.iFromRoleDBID);

        Singleton<GUIWaitServerResponse>.instance.LogItemMallPointTransfer((int)GameGiftType.gg_hire_mercenary);
    }

    /// <summary>
    /// Reply to SetMercenaryPos. On success, all slot data on the mercenary panel is rebuilt.
    /// </summary>
    private void _JSONPG_StoC_SetMercenaryPosResult(System.Object data)
    {
        JSONPG_StoC_SetMercenaryPosResult csPacket = data as JSONPG_StoC_SetMercenaryPosResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_SetMercenaryPosResult.ENUM_SetMercenaryPosRs_Success)
        {
            string info = GameDataDB.StrID(7173);
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_GuildMercenary.SetSlotsData();
    }

    /// <summary>
    /// Reply to GetMercenaryBonus. On success, the reward info on the mercenary panel is refreshed.
    /// </summary>
    private void _JSONPG_StoC_GetMercenaryBonusResult(System.Object data)
    {
        JSONPG_StoC_GetMercenaryBonusResult csPacket = data as JSONPG_StoC_GetMercenaryBonusResult;
        Singleton<GUIWaitServerResponse>.instance.CloseEX();

        if (csPacket.emResult != ENUM_GetMercenaryBonusResult.ENUM_GetMCBonusRs_Success)
        {
            string info = GameDataDB.StrID(7174);
            info += string.Format(GameDataDB.StrID(7106), (int)csPacket.emResult);
            Singleton<GUIMessageBox>.instance.Show(info, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
            return;
        }

        //通知成功
        Singleton<GUIGuildMenu>.instance.m_GuildMercenary.RefreshRewardInfo();
    }

    /// <summary>
    /// Turns a pushed guild record into S_GuildBaseData and files it according to whether it is the
    /// player's own guild and to m_GetGuildType.
    /// </summary>
    private void _JSONPG_StoC_GuildBaseData(System.Object data)
    {
        JSONPG_StoC_GuildBaseData csPacket = data as JSONPG_StoC_GuildBaseData;
        // DateTime.Parse throws on an empty string, so a missing creation time is first replaced
        // in the packet object with a fixed early date.
        if (csPacket.CreateTime.Length == 0)
        {
            csPacket.CreateTime = "1900/01/01";
        }

        S_GuildBaseData guildData = new S_GuildBaseData();
        guildData.worldID = csPacket.iWorldID;
        guildData.guildDBID = csPacket.iGuildDBID;
        guildData.guildPublicID = csPacket.uiGuildPublicID;
        guildData.guildName = csPacket.strGuildName;
        guildData.chiefRoleDBID = csPacket.iChiefRoleDBID;
        guildData.chiefRoleName = csPacket.strChiefRoleName;
        guildData.createTime = DateTime.Parse(csPacket.CreateTime);
        guildData.memberSize = csPacket.iMemberSize;
        // The guild flags arrive packed into one int and are unpacked into guildFlag here.
        // CreateGuild and ModifySetting pack them back with BitToInt.
        FlagConvertor.IntToBit<S_GuildFlag>(csPacket.iGuildFlagValue, ref guildData.guildFlag);
        guildData.slogan = csPacket.strSlogan;
        guildData.icon1 = csPacket.iIcon1;
        guildData.icon2 = csPacket.iIcon2;
        guildData.icon3 = csPacket.iIcon3;
        guildData.joinLimit_PvpExp = csPacket.iJoinLimit_PvpExp;
        guildData.lv = csPacket.iLv;
        guildData.score = csPacket.iScore;
        guildData.power = csPacket.iPower;
        guildData.exp = csPacket.iExp;
        guildData.chipA = csPacket.iChipA;

        // The player's own guild always becomes my guild data. In SEARCH mode it also replaces the
        // search results, so a search that finds one's own guild still lists it.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID == csPacket.iGuildDBID)
        {
            Project2App.instance.m_GuildSystem.SetMyGuildData(guildData);

            if (Project2App.instance.m_GuildSystem.m_GetGuildType == ENUM_GET_GUILD_TYPE.SEARCH)
            {
                Project2App.instance.m_GuildSystem.ClearSearchGuildList();
                Project2App.instance.m_GuildSystem.SetSearchGuildResult(guildData);
            }
        }
        else
        {
            // For another guild, the mode decides. DEFAULT passes the record to
            // SetDefaultGuildList. SEARCH clears the results and sets this guild as the one
            // result. Any other mode stores it as my guild data.
            if (Project2App.instance.m_GuildSystem.m_GetGuildType == ENUM_GET_GUILD_TYPE.DEFAULT)
            {
                Project2App.instance.m_GuildSystem.SetDefaultGuildList(guildData);
            }
            else if (Project2App.instance.m_GuildSystem.m_GetGuildType == ENUM_GET_GUILD_TYPE.SEARCH)
            {
                Project2App.instance.m_GuildSystem.ClearSearchGuildList();
                Project2App.instance.m_GuildSystem.SetSearchGuildResult(guildData);
            }
            else
            {
                Project2App.instance.m_GuildSystem.SetMyGuildData(guildData);
            }
        }
    }

    /// <summary>
    /// Turns a pushed member record into S_GuildMemberData and applies it to the member list of
    /// guild iGuildDBID.
    /// </summary>
    private void _JSONPG_StoC_GuildMemberData(System.Object data)
    {
        JSONPG_StoC_GuildMemberData csPacket = data as JSONPG_StoC_GuildMemberData;
        // Both time strings get the same fallback as the guild creation time, so DateTime.Parse
        // below does not receive an empty string.
        if (csPacket.JoinTime.Length == 0)
        {
            csPacket.JoinTime = "1900/01/01";
        }
        if (csPacket.LastLoginTime.Length == 0)
        {
            csPacket.LastLoginTime = "1900/01/01";
        }

        S_GuildMemberData memberData = new S_GuildMemberData();
        memberData.roleDBID = csPacket.iRoleDBID;
        memberData.roleName = csPacket.strRoleName;
        memberData.openID = csPacket.strOpenID;
        memberData.joinTime = DateTime.Parse(csPacket.JoinTime);
        memberData.lastLoginTime = DateTime.Parse(csPacket.LastLoginTime);
        memberData.gameLv = csPacket.iGameLv;
        memberData.pvpExp = csPacket.iPvpExp;
        memberData.title = csPacket.emTitle;
        memberData.country = csPacket.strCountry;
        memberData.score = csPacket.iScore;
        memberData.mcBonus_Got = csPacket.iMcBonus_Got;
        memberData.mcBonus_Can = csPacket.iMcBonus_Can;

        memberData.citizenGUID = csPacket.iCitizenGUID;
        memberData.tmpID = csPacket.iTmpID;
        memberData.normalLV = csPacket.iNormalLV;
        memberData.maxHP = csPacket.iMaxHP;
        memberData.attack = csPacket.iAttack;
        memberData.defense = csPacket.iDefense;
        memberData.quility_MaxHP = csPacket.iQuility_MaxHP;
        memberData.quility_Attack = csPacket.iQuility_Attack;
        memberData.quility_Defense = csPacket.iQuility_Defense;

        //LocalUser data update
        if (Project2App.instance.roleSystem.GetRoleData().roleDBID == memberData.roleDBID)
        {
            // The local player's own record is also kept as my member data. This happens before
            // the list operation, whatever iType is.
            Project2App.instance.m_GuildSystem.SetMyMemberData(memberData);
        }

        // iType selects the list operation: 0 sets, 1 updates, and any other value removes. The
        // remove path uses only iRoleDBID and iGuildDBID, even though the whole record was built
        // above.
        if (csPacket.iType == 0)
        {
            Project2App.instance.m_GuildSystem.SetMemberList(memberData, csPacket.iGuildDBID);
        }
        else if (csPacket.iType == 1)
        {
            Project2App.instance.m_GuildSystem.UpdateMemberList(memberData, csPacket.iGuildDBID);
        }
        else
        {
            Project2App.instance.m_GuildSystem.RemoveMemberList(csPacket.iRoleDBID, csPacket.iGuildDBID);
        }
    }

    /// <summary>
    /// Stores a pushed guild chat message and shows it if the guild channel is ready.
    /// </summary>
    private void _JSONPG_StoC_GuildMessageData(System.Object data)
    {
        JSONPG_StoC_GuildMessageData csPacket = data as JSONPG_StoC_GuildMessageData;
        if (csPacket.CreateTime.Length == 0)
        {
            csPacket.CreateTime = "1900/01/01";
        }

        S_GuildMessageData messageData = new S_GuildMessageData();
        messageData.roleDBID = csPacket.iRoleDBID;
        messageData.CreateTime = DateTime.Parse(csPacket.CreateTime);
        messageData.content = csPacket.strContent;
        // The message is always stored in the channel system. The UI gets a copy only if the
        // GUIGuildChannel singleton is awake and its guild-channel slot has been created;
        // otherwise only the stored copy exists.
        Project2App.instance.m_ChannelSystem.AddGuildMessage(messageData);

        if (Singleton<GUIGuildChannel>.m_IsAwake)
        {
            if (Singleton<GUIGuildChannel>.instance.m_CreatedSlot[(int)ENUM_Guild_Channel.Enum_GuildChannel])
            {
                Singleton<GUIGuildChannel>.instance.AddGuildMessage(messageData);
            }
        }
    }

    /// <summary>
    /// The whole packet goes to the guild system unchanged, with no conversion here.
    /// </summary>
    private void _JSONPG_StoC_GuildHireHistory(System.Object data)
    {
        JSONPG_StoC_GuildHireHistory csPacket = data as JSONPG_StoC_GuildHireHistory;

        Project2App.instance.m_GuildSystem.SetHireHistory(csPacket);
    }

    /// <summary>
    /// Registered with an empty body, so this packet is accepted and nothing happens.
    /// </summary>
    private void _JSONPG_StoC_SendGuildDataDone(System.Object data)
    {
    }

    private void _JSONPG_StoC_GuildSync_Value(System.Object data)
    {
        JSONPG_StoC_GuildSync_Value csPacket = data as JSONPG_StoC_GuildSync_Value;

        // The packet is passed as is; reading the values is left to SyncValueData.
        Project2App.instance.m_GuildSystem.SyncValueData(csPacket);
    }

    private void _JSONPG_StoC_GuildSync_String(System.Object data)
    {
        JSONPG_StoC_GuildSync_String csPacket = data as JSONPG_StoC_GuildSync_String;

        // The packet is passed as is; reading the strings is left to SyncStringData.
        Project2App.instance.m_GuildSystem.SyncStringData(csPacket);
    }

    /// <summary>
    /// Raises the local player's claimable mercenary bonus, refreshes the reward UI when it is
    /// open, and posts a locally made notice naming member iRoleDBID into guild chat.
    /// </summary>
    private void _JSONPG_StoC_NoticeMercenaryOut(System.Object data)
    {
        JSONPG_StoC_NoticeMercenaryOut csPacket = data as JSONPG_StoC_NoticeMercenaryOut;
        int roleDBID = csPacket.iRoleDBID;

        //Update mcBonus_Can
        S_GuildMemberData myMemberData = Project2App.instance.m_GuildSystem.m_MyMemberData;
        // The new count is read from the cached m_MyMemberData plus one, so each notice adds
        // exactly one. For example, 3 becomes 4. It is written under the local player's role ID.
        Project2App.instance.m_GuildSystem.UpdateGuildMemberMcBonus_Can(Project2App.instance.roleSystem.m_PlayerRoleData.roleDBID, (myMemberData.mcBonus_Can + 1));

        //Update UI
        if (Singleton<GUIGuildMenu>.m_IsAwake)
        {
            // The reward info refreshes only when the guild menu singleton is awake and its
            // mercenary panel is active. Otherwise the new count is seen when the panel is next
            // refreshed.
            if (Singleton<GUIGuildMenu>.instance.m_GuildMercenary.gameObject.activeInHierarchy)
            {
                Singleton<GUIGuildMenu>.instance.m_GuildMercenary.RefreshRewardInfo();
            }
        }

        //Make message
        myMemberData = Project2App.instance.m_GuildSystem.GetMemberData(Project2App.instance.m_GuildSystem.m_MyGuildData.guildDBID, roleDBID);
        // myMemberData is reused here to hold the member named by iRoleDBID in the player's guild,
        // and that member's name is formatted into text 3574.
        string str = string.Format(GameDataDB.StrID(3574), myMemberData.roleName);

        //Add message
        S_GuildMessageData messageData = new S_GuildMessageData();
        messageData.content = str;
        // The packet has no sender or time for this notice, so the message gets role ID 0 and the
        // current UTC time.
        messageData.roleDBID = 0;
        messageData.CreateTime = DateTime.UtcNow;
        Project2App.instance.m_ChannelSystem.AddGuildMessage(messageData);
        // This uses the same storage-then-UI rule as pushed guild messages: the message is always
        // stored, and the UI gets a copy only when the guild channel slot exists.
        if (Singleton<GUIGuildChannel>.m_IsAwake)
        {
            if (Singleton<GUIGuildChannel>.instance.m_CreatedSlot[(int)ENUM_Guild_Channel.Enum_GuildChannel])
            {
                Singleton<GUIGuildChannel>.instance.AddGuildMessage(messageData);
            }
        }
    }

    private void _JSONPG_StoC_GuildSimpleData(System.Object data)
    {
        JSONPG_StoC_GuildSimpleData csPacket = data as JSONPG_StoC_GuildSimpleData;

        // Fields are copied only while the visit system's BeginReciveDataFlag is set. At other
        // times this packet has no effect.
        if (Project2App.instance.m_VisitSystem.BeginReciveDataFlag)
        {
            Project2App.instance.m_VisitSystem.GuildName = csPacket.strGuildName;
            Project2App.instance.m_VisitSystem.GuildIcon1 = csPacket.iIcon1;
            Project2App.instance.m_VisitSystem.GuildIcon2 = csPacket.iIcon2;
            Project2App.instance.m_VisitSystem.GuildIcon3 = csPacket.iIcon3;
        }
    }

    /// <summary>
    /// Handles shared combat history notifications and posts them to the guild channel system.
    /// </summary>
    /// <param name="data">Incoming JSON combat history packet.</param>
    private void _JSONPG_StoC_ShareCombatHistory(System.Object data)
    {
        // Builds three nested structs: the combat record, a share record that holds it, and a
        // guild message that holds the share.
        JSONPG_StoC_ShareCombatHistory csPacket = data as JSONPG_StoC_ShareCombatHistory;
		
        //Combat History Data
        S_CombatHistory ComBatHistoryData = new S_CombatHistory();
        if (csPacket.CreateTime.Length == 0)
        {
            csPacket.CreateTime = "1900/01/01";
        }
        // An empty combat ID ends the handler before anything is stored, so such a share never
        // reaches the channel. The creation-time fallback above has already been written into the
        // packet by then.
        if(csPacket.uiCombatDBID.Length==0)
        {
            return;
        }
        // The IDs arrive as strings and are parsed to ulong. ulong.Parse throws on text that is
        // not a non-negative integer in range.
        ComBatHistoryData.combatDBID = ulong.Parse(csPacket.uiCombatDBID);
        ComBatHistoryData.createTime = DateTime.Parse(csPacket.CreateTime);
        ComBatHistoryData.score = csPacket.iScore;
        ComBatHistoryData.damagePercent = csPacket.iDamagePercent;
        ComBatHistoryData.gotGold = csPacket.iGotGold;
        ComBatHistoryData.gotSP = csPacket.iGotSP;
        ComBatHistoryData.gotPvpExp = csPacket.iGotPvpExp;
        ComBatHistoryData.bonusTmpID = csPacket.iBonusTmpID;

        ComBatHistoryData.iGameLv = csPacket.iGameLv;
        ComBatHistoryData.iPvpExp = csPacket.iPvpExp;
        ComBatHistoryData.country = csPacket.strCountry;

        // The ten separate packet fields fill indexes 0 to 9, so the array in S_CombatHistory must
        // already hold at least ten entries.
        ComBatHistoryData.atkTroopTmpID[0] = csPacket.iAtkTroopTmpID0;
        ComBatHistoryData.atkTroopTmpID[1] = csPacket.iAtkTroopTmpID1;
        ComBatHistoryData.atkTroopTmpID[2] = csPacket.iAtkTroopTmpID2;
        ComBatHistoryData.atkTroopTmpID[3] = csPacket.iAtkTroopTmpID3;
        ComBatHistoryData.atkTroopTmpID[4] = csPacket.iAtkTroopTmpID4;
        ComBatHistoryData.atkTroopTmpID[5] = csPacket.iAtkTroopTmpID5;
        ComBatHistoryData.atkTroopTmpID[6] = csPacket.iAtkTroopTmpID6;
        ComBatHistoryData.atkTroopTmpID[7] = csPacket.iAtkTroopTmpID7;
        ComBatHistoryData.atkTroopTmpID[8] = csPacket.iAtkTroopTmpID8;
        ComBatHistoryData.atkTroopTmpID[9] = csPacket.iAtkTroopTmpID9;

        // The combat flags are unpacked from one int, the same way guild flags are.
        FlagConvertor.IntToBit<S_CombatHistoryFlag>(csPacket.iValue, ref ComBatHistoryData.flag);

        ComBatHistoryData.rivalRoleDBID = csPacket.iRivalRoleDBID;
        ComBatHistoryData.rivalRoleName = csPacket.strRivalRoleName;
        ComBatHistoryData.rivalOpenID = csPacket.strRivalOpenID;
        ComBatHistoryData.rivalGuildName = csPacket.strRivalGuildName;
        ComBatHistoryData.rivalGuildIcon1 = csPacket.iRivalGuildIcon1;
        ComBatHistoryData.rivalGuildIcon2 = csPacket.iRivalGuildIcon2;
        ComBatHistoryData.rivalGuildIcon3 = csPacket.iRivalGuildIcon3;

        ComBatHistoryData.rivalGameLv = csPacket.iRivalGameLv;
        ComBatHistoryData.rivalPvpExp = csPacket.iRivalPvpExp;
        ComBatHistoryData.RivalCountry = csPacket.strRivalCountry;
        ComBatHistoryData.RivalMood = csPacket.iRivalMood;

        //Data
        S_ShareCombatHistory ShareCombatHistoryData = new S_ShareCombatHistory();
        ShareCombatHistoryData.uiDataID = ulong.Parse(csPacket.uiDataID);
        ShareCombatHistoryData.iRoleDBID = csPacket.iRoleDBID;
        ShareCombatHistoryData.strRoleName = csPacket.strRoleName;
        ShareCombatHistoryData.strOpenID = csPacket.strOpenID;
        ShareCombatHistoryData.iType = csPacket.iType;
        // ShareTime is parsed here and again for the message time, so the share and the chat entry
        // carry the same time stamp.
        ShareCombatHistoryData.ShareTime = System.DateTime.Parse(csPacket.ShareTime);
        ShareCombatHistoryData.ComBatData = ComBatHistoryData;
        //Message
        S_GuildMessageData messageData = new S_GuildMessageData();
        messageData.roleDBID = csPacket.iRoleDBID;
        messageData.CreateTime = System.DateTime.Parse(csPacket.ShareTime);
        // The content is empty because the payload travels in shareCombatHistory. The UI receives
        // it through AddShareCombatMessage rather than AddGuildMessage.
        messageData.content = "";
        messageData.shareCombatHistory = ShareCombatHistoryData;

        //add guildmessage
        Project2App.instance.m_ChannelSystem.AddGuildMessage(messageData);
        //nonify guildmessage
        if (Singleton<GUIGuildChannel>.m_IsAwake)
        {
            if (Singleton<GUIGuildChannel>.instance.m_CreatedSlot[(int)ENUM_Guild_Channel.Enum_GuildChannel])
            {
                Singleton<GUIGuildChannel>.instance.AddShareCombatMessage(messageData);
            }
        }
    }

    /// <summary>
    /// Displays a notification toast and closes wait UI when a combat history share completes.
    /// </summary>
    private void _JSONPG_StoC_ShareCombatHistoryResult(System.Object data)
    {
        JSONPG_SimplePacketData csPacket = data as JSONPG_SimplePacketData;
        // When iParam1 is 1, a HUD pop text (2109) is added before the ShareReplaySuccess call
        // that both branches make. The wait dialog closes last on either path.
        if (csPacket.iParam1 == 1)
        {
            GUIHUD.instance.AddPopTextMessage(GameDataDB.StrID(2109));
            Singleton<GUIMessage>.instance.ShareReplaySuccess();
        }
        else
        {
            Singleton<GUIMessage>.instance.ShareReplaySuccess();
        }
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    /// <summary>
    /// Sends a request to find a guild by its public identifier.
    /// </summary>
    public static bool FindGuild(uint guildPublicID)
    {
        // This sends with no local checks and always returns true. The reply reaches
        // _JSONPG_StoC_FindGuildResult.
        JSONPG_CtoS_FindGuild data = new JSONPG_CtoS_FindGuild();

        data.uiGuildPublicID = guildPublicID;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Requests the default guild list.
    /// </summary>
    public static bool GetGuildList()
    {
        // This always returns true. The reply reaches _JSONPG_StoC_GetGuildListResult, and the
        // guild records themselves arrive as GuildBaseData pushes.
        JSONPG_CtoS_GetGuildList data = new JSONPG_CtoS_GetGuildList();

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Requests member list for the specified guild database ID.
    /// </summary>
    public static bool GetGuildMemberData(int guildDBID)
    {
        // This always returns true. The reply reaches _JSONPG_StoC_GetGuildMemberDataResult, while
        // member records arrive as GuildMemberData pushes.
        JSONPG_CtoS_GetGuildMemberData data = new JSONPG_CtoS_GetGuildMemberData();

        data.iGuildDBID = guildDBID;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Sends a request to create a guild based on the provided configuration.
    /// </summary>
    public static bool CreateGuild(S_GuildBaseData guildBaseData)
    {
        // The request is refused locally when the role already has a guild ID above 0 or has no
        // guild building data. Each refusal shows a debug message and returns false without
        // sending.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已有公會", "JSONPG_CtoS_CreateGuild Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild) == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得公會建築資料", "JSONPG_CtoS_CreateGuild Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_CreateGuild data = new JSONPG_CtoS_CreateGuild();

        data.strGuildName = guildBaseData.guildName;
        // Only the name, packed flags, slogan, icons and PvP limit are taken from guildBaseData.
        // Its other fields are not sent.
        data.iGuildFlagValue = FlagConvertor.BitToInt(guildBaseData.guildFlag);
        data.strSlogan = guildBaseData.slogan;
        data.iIcon1 = guildBaseData.icon1;
        data.iIcon2 = guildBaseData.icon2;
        data.iIcon3 = guildBaseData.icon3;
        data.iJoinLimit_PvpExp = guildBaseData.joinLimit_PvpExp;

        SwdServerService.send(data);
        // This is called right after sending. The matching LogItemMallPointTransfer runs in the
        // create result handler, and only on success.
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        return true;
    }

    /// <summary>
    /// Sends a request to join the specified guild.
    /// </summary>
    public static bool JoinGuild(int guildDBID)
    {
        // The request is refused while the role already has a guild, during the join cooldown, or
        // without guild building data.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("已有公會", "JSONPG_CtoS_JoinGuild Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        DateTime time = DateTime.UtcNow;
        // The cooldown is compared against UTC now adjusted by WelriNia.DateTimeAddCorrectionTime.
        // While joinGuildCD is later than that time, joining is refused.
        time = WelriNia.DateTimeAddCorrectionTime(time);
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.joinGuildCD > time)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("冰卻時間尚未結束", "JSONPG_CtoS_JoinGuild Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        if (Project2App.instance.roleSystem.GetRoleData().GetFunctionBuildingData(ENUM_UnitType.ENUM_UnitType_Guild) == null)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("無法取得公會建築資料", "JSONPG_CtoS_JoinGuild Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_JoinGuild data = new JSONPG_CtoS_JoinGuild();

        data.iGuildDBID = guildDBID;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Sends a request to remove a guild member by role database ID.
    /// </summary>
    public static bool LeaveGuild(int targetRoleDBID)
    {
        // Passing the local role ID means resigning, and any other ID means kicking that member.
        // The reply handler tells the two apart the same way.
        JSONPG_CtoS_LeaveGuild data = new JSONPG_CtoS_LeaveGuild();

        data.iTargetRoleDBID = targetRoleDBID;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Sends a request to disband the current guild.
    /// </summary>
    public static bool DismissGuild()
    {
        // This sends with no checks and always returns true. A failure is shown by
        // _JSONPG_StoC_DismissGuildResult.
        JSONPG_CtoS_DismissGuild data = new JSONPG_CtoS_DismissGuild();

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Sends a request to set the member title for the specified role.
    /// </summary>
    public static bool SetMemberTitle(int targetRoleDBID, Enum_MemberTitle title)
    {
        // Setting one's own title is refused locally, and nothing is sent.
        if (targetRoleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("對象錯誤", "JSONPG_CtoS_SetMemberTitle Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_SetMemberTitle data = new JSONPG_CtoS_SetMemberTitle();

        data.iTargetRoleDBID = targetRoleDBID;
        data.emTitle = title;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Sends updated guild settings to the server.
    /// </summary>
    public static bool ModifySetting(S_GuildFlag flagValue, string slogan, int icon1, int icon2, int icon3, int joinLimit_PvpExp)
    {
        // The request is rejected locally when the packed flags are negative, any icon is
        // negative, or the PvP limit falls outside 0 to 99999. For example, 100000 fails and 99999
        // passes.
        if (FlagConvertor.BitToInt(flagValue) < 0
            || icon1 < 0
            || icon2 < 0
            || icon3 < 0
            || joinLimit_PvpExp < 0
            || joinLimit_PvpExp > 99999)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("參數錯誤", "JSONPG_CtoS_ModifySetting Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_ModifySetting data = new JSONPG_CtoS_ModifySetting();

        // The flags are packed a second time here for the packet, after the packed value passed
        // the check above.
        data.iFlagValue = FlagConvertor.BitToInt(flagValue);
        data.strSlogan = slogan;
        data.iIcon1 = icon1;
        data.iIcon2 = icon2;
        data.iIcon3 = icon3;
        data.iJoinLimit_PvpExp = joinLimit_PvpExp;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Sends a guild chat message to the server.
    /// </summary>
    public static bool SendGuildMsg(string content)
    {
        // The content is sent as given. The chat entry shown to members comes back as a
        // GuildMessageData push.
        JSONPG_CtoS_SendGuildMsg data = new JSONPG_CtoS_SendGuildMsg();

        data.strContent = content;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Submits the local citizen choice for guild mercenary duty.
    /// </summary>
    public static bool SetupMercenaryOut(int guid)
    {
        JSONPG_CtoS_SetupMercenaryOut data = new JSONPG_CtoS_SetupMercenaryOut();

        // The citizen ID is sent unchecked. The reply handler refreshes the player's mercenary
        // slot on success.
        data.iGUID = guid;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Requests hiring a mercenary from another member into the guild roster.
    /// </summary>
    /// <param name="fromRoleDBID">The member providing the mercenary.</param>
    /// <param name="pos">Target slot position within the guild mercenary list.</param>
    public static bool HireMercenary(int fromRoleDBID, int pos)
    {
        // Hiring from oneself is refused. After that, the lender's mercenary data and its citizen
        // template must both exist, or the method returns false without sending.
        if (fromRoleDBID == Project2App.instance.roleSystem.GetRoleData().roleDBID)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("借出者不可是自己", "JSONPG_CtoS_HireMercenary Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        MercenaryData mercenaryData = Project2App.instance.m_GuildSystem.GetMercenaryData(fromRoleDBID);
        if (mercenaryData == null)
        {
            return false;
        }

        S_Citizen_Tmp configData = GameDataDB.CitizenDB.GetData(mercenaryData.tmpID);
        if (configData == null)
        {
            // A missing template only writes to the Unity log, while the other refusals in this
            // method show DebugShow or are silent.
            Debug.Log("找不到居民的樣板資料，TemplateID: " + mercenaryData.tmpID);
            return false;
        }

        // The fee comes from the template's StarLV and the mercenary's normalLV. A result of 0 or
        // less aborts; otherwise the fee is sent with the request.
        int iFee = Project2App.instance.m_GuildSystem.CalMercenaryFee(configData.StarLV, mercenaryData.normalLV);
        if (iFee <= 0)
        {
            Singleton<GUIMessageBox>.instance.DebugShow("費用計算錯誤", "JSONPG_CtoS_HireMercenary Failed!", ENUM_MessageBoxType.OK);
            return false;
        }

        JSONPG_CtoS_HireMercenary data = new JSONPG_CtoS_HireMercenary();

        data.iFromRoleDBID = fromRoleDBID;
        data.iPos = pos;
        data.iFee = iFee;

        SwdServerService.send(data);
        // This pairs with the LogItemMallPointTransfer call in the hire result handler, which runs
        // only on success.
        Singleton<GUIWaitServerResponse>.instance.SetItemMallPointTransfer();

        return true;
    }

    /// <summary>
    /// Asks the server to move a mercenary slot from one position to another.
    /// </summary>
    /// <param name="orgPos">Original slot index.</param>
    /// <param name="newPos">Destination slot index.</param>
    public static bool SetMercenaryPos(int orgPos, int newPos)
    {
        JSONPG_CtoS_SetMercenaryPos data = new JSONPG_CtoS_SetMercenaryPos();

        // Both positions are sent unchecked. On success, the reply handler rebuilds all slot data.
        data.iOrgPos = orgPos;
        data.iNewPos = newPos;

        SwdServerService.send(data);

        return true;
    }

    /// <summary>
    /// Requests the claim of accumulated mercenary lease bonuses.
    /// </summary>
    public static bool GetMercenaryBonus()
    {
        // This always returns true. On success, the reply handler refreshes the reward info, and
        // the claimable count comes from member data the server pushes.
        JSONPG_CtoS_GetMercenaryBonus data = new JSONPG_CtoS_GetMercenaryBonus();

        SwdServerService.send(data);

        return true;
    }
}
