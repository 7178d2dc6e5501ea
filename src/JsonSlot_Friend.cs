/*
 * Defines the add-friend and delete-friend request and result messages, each carrying a fixed
 * PKID, plus a handler that sends the two requests and closes the wait dialog when either result
 * arrives.
 */
using GameFramework;
/*
 * 朋友系统相关协议
 */
//添加好友
public class JSONPG_CtoS_AddFriend
{
    public string[] OpenIDs;    
    public int PKID = 900;
}
//添加好友回复
public class JSONPG_StoC_AddFriendResult
{
    public ENUM_AddFriendResult emResult;

    public int PKID = 901;
}




//删除好友
public class JSONPG_CtoS_DelFriend
{
    public int iPos;

    public int PKID = 902;
}
//删除好友回复；由于多处需要删除好友，新做此协议来返回UI现实
public class JSONPG_StoC_DelFriendResult
{
    public ENUM_DelFriendResult emResult;
    public int iPos;

    public int PKID = 903;
}

public class JsonSlot_Friend : BaseHandler
{
    public JsonSlot_Friend(GameFramework.NetGameApplication gameApplication) : base(gameApplication) { }

    /// <summary>
    /// Each registration ties a result PKID to its message type and callback, so an incoming packet
    /// gets a typed object before reaching the callback.
    /// </summary>
    protected override void initServerHandler()
    {
        registerServerListener(PacketID.ENUM_JSONPG_StoC_AddFriendResult, typeof(JSONPG_StoC_AddFriendResult), _JSONPG_StoC_AddFriendResult);
        registerServerListener(PacketID.ENUM_JSONPG_StoC_DelFriendResult, typeof(JSONPG_StoC_DelFriendResult), _JSONPG_StoC_DelFriendResult);
    }

    /// <summary>
    /// The payload, including emResult, is not read; arrival alone closes the wait dialog.
    /// </summary>
    void _JSONPG_StoC_AddFriendResult(object data)
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    void _JSONPG_StoC_DelFriendResult(object data)
    {
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    /// <summary>
    /// Returns true whatever happens, so the return value says nothing about success. The array is
    /// passed on without a null or empty check.
    /// </summary>
    public static bool AddFriend(string[] openIDs)
    {
        var t_pSend = new JSONPG_CtoS_AddFriend();
        t_pSend.OpenIDs = openIDs;
        SwdServerService.send(t_pSend);
        return true;
    }

    /// <summary>
    /// The position is echoed back in iPos of the delete result.
    /// </summary>
    public static bool DelFriend(int pos)
    {
        var t_pSend = new JSONPG_CtoS_DelFriend();
        t_pSend.iPos = pos;
        SwdServerService.send(t_pSend);
        return true;
    }

}
