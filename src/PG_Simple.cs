/*
 * Provides a generic two-integer packet that can carry any packet ID, plus server-sent message box
 * packets that name their text by string-table IDs. JsonSlot_Common sends the generic packet and
 * handles three server packets, and each of those handlers closes the GUIWaitServerResponse panel.
 */
using LitJson;
using GameFramework;

public class JSONPG_SimplePacketData
{  
        /// <summary>
        /// Unlike the fixed-ID packets, PKID has no initializer here. SendSimplePacket sets it from
        /// its PacketID argument, and the close-wait listener reuses this class.
        /// </summary>
        public int PKID;
        /// <summary>
        /// 數值1
        /// </summary>
	    public int iParam1;
        /// <summary>
        /// 數值2
        /// </summary>
        public int iParam2;
};

public class JSONPG_StoC_SimpleMsgBox
{
    public int PKID;

    /// <summary>
    /// 訊息內容
    /// </summary>
    public int iMsgID;

    /// <summary>
    /// 訊息標題
    /// </summary>
    public int iCaption;
};

public class JSONPG_StoC_SimpleErrorMsgBox
{
    public int PKID;

    /// <summary>
    /// 訊息內容
    /// </summary>
    public int iMsgID;

    /// <summary>
    /// 錯誤碼
    /// </summary>
    public int iErrorID;
};

public class JsonSlot_Common : BaseHandler
{
    public JsonSlot_Common(GameFramework.NetGameApplication gameApplication) : base(gameApplication)
    { }

    override protected void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SimpleMsgBox, typeof(JSONPG_StoC_SimpleMsgBox), _JSONPG_StoC_SimpleMsgBox);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_SimpleErrorMsgBox, typeof(JSONPG_StoC_SimpleErrorMsgBox), _JSONPG_StoC_SimpleErrorMsgBox);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_CloseWaitPanel, typeof(JSONPG_SimplePacketData), _JSONPG_StoC_CloseWaitPanel);
    }

    #region --- 發送 ---
    /// <summary>
    /// Both parameters default to 0, so callers pass only the values a packet needs. The PacketID
    /// enum is cast to int for the PKID field.
    /// </summary>
    public static void SendSimplePacket(PacketID PKID, int param1 = 0, int param2 = 0)
    {
        JSONPG_SimplePacketData _data = new JSONPG_SimplePacketData();
        _data.PKID = (int)PKID;
        _data.iParam1 = param1;
        _data.iParam2 = param2;
        SwdServerService.send(_data);
    }
    #endregion
    #region --- 接收 ---
    private void _JSONPG_StoC_SimpleMsgBox(object data)
    {
        JSONPG_StoC_SimpleMsgBox _data = data as JSONPG_StoC_SimpleMsgBox;
        // Both the body and the caption are looked up by the IDs the server sent.
        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(_data.iMsgID), GameDataDB.StrID(_data.iCaption), ENUM_MessageBoxType.OK);

        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    private void _JSONPG_StoC_SimpleErrorMsgBox(object data)
    {
        JSONPG_StoC_SimpleErrorMsgBox _data = data as JSONPG_StoC_SimpleErrorMsgBox;

        // The error code is appended through the StrID(7106) format, and the caption is always
        // StrID(7101) rather than a packet field.
        string msg = GameDataDB.StrID(_data.iMsgID) + string.Format(GameDataDB.StrID(7106), _data.iErrorID); 
        Singleton<GUIMessageBox>.instance.Show(msg, GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    /// <summary>
    /// The packet's contents are never read, and its arrival alone closes the panel.
    /// </summary>
    private void _JSONPG_StoC_CloseWaitPanel(object data)
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }
    #endregion
}
