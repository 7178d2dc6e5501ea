/*
 * Chat-server client: each network callback logs through the base class and then posts a chat
 * event through the message service. The listeners registered in the constructor handle those
 * events, and received bytes end up in SwdServerService.ReceiveServerDataHandler.
 */
using System.Security.Cryptography;


using GameFramework;

public class ChatClient:BaseClient
{
    public ChatClient(IMessageService pMessageService)
        :base(pMessageService)
    {
        m_MessageService.RegisterListener(ENUM_MessageID.CHATSERVER_CONNECTED_SUCCESS_EVENT,
            Handle_ConnectHandler);
        m_MessageService.RegisterListener(ENUM_MessageID.CHATSERVER_CONNECTION_LOST_EVENT,
            Handle_ConnectLoseHandler);
        m_MessageService.RegisterListener(ENUM_MessageID.CHATSERVER_RECEIVED_DATA_EVENT,
            Handle_ReceiveServerDataHandler);
    }

    protected override void OnConnection()
    {
        base.OnConnection();

        this.OnLogEvent("OnConnectionChatServer");

        //送出登入訊息
        ServerMessage m = new ServerMessage(
            ENUM_MessageID.CHATSERVER_CONNECTED_SUCCESS_EVENT, this, null);
        this.m_MessageService.SendAsynMessage(m);
    }

    private void Handle_ConnectHandler(Message m)
    {

    }

    protected override void OnConnectionLost(string message)
    {
        base.OnConnectionLost(message);

        ServerMessage m;
        m = new ServerMessage(
            ENUM_MessageID.CHATSERVER_CONNECTION_LOST_EVENT, this, message);
        this.m_MessageService.SendAsynMessage(m);
    }

    private void Handle_ConnectLoseHandler(Message m)
    {
    }

    protected override void OnReceiveServerData(byte[] dataBuf)
    {
        int dataBufLength = dataBuf.Length;
        // The bytes are copied into a new array, so the posted message holds its own data and
        // later changes to the buffer passed in don't reach it.
        byte[] dataBuff = new byte[dataBufLength];

        for (int i = 0; i < dataBufLength; i++)
        {
            dataBuff[i] = dataBuf[i];
        }

        //送出  回傳訊息
        ServerMessage m;
        m = new ServerMessage(
            ENUM_MessageID.CHATSERVER_RECEIVED_DATA_EVENT, this, dataBuff);
        m_MessageService.SendAsynMessage(m);
    }


    /// <summary>
    /// Expects a ServerMessage; the as cast yields null for any other Message type. Its data is the
    /// copied byte array posted by OnReceiveServerData.
    /// </summary>
    private void Handle_ReceiveServerDataHandler(Message m)
    {
        //m is a ServerMessage object
        SwdServerService.ReceiveServerDataHandler((m as ServerMessage).data);
    }

}
