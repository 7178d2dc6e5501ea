/*
 * Wraps a ServerConnection to the policy server and gathers everything it receives into one
 * buffer, which is decoded as UTF-8 and logged when the connection is lost. Connection callbacks
 * are turned into POLICYSERVER_* messages posted asynchronously, and this class also listens for
 * those same message IDs. The connected message resets the buffer, each data message appends to
 * it, and the lost message prints it, so the buffer covers one connection's data.
 */
using System;
using System.Text;
using GameFramework;
using UnityEngine;

public class SocketClient
{
    private IMessageService m_MessageService;
    private ServerConnection m_ServerConnection = new ServerConnection();
    /// <summary>
    /// Grows by one concatenation per received chunk and is reset to empty on each connected
    /// message.
    /// </summary>
    private byte[] m_ServerListBuff = new byte[0];
    #region Constructors
    public SocketClient(IMessageService pMessageService)
    {
        m_ServerConnection.OnConnection = new ServerConnection.OnConnectionDelegate(OnConnectionServer);
        m_ServerConnection.OnConnectionLost = new ServerConnection.OnConnectionLostDelegate(OnConnectionLostServer);
        m_ServerConnection.OnConnectionError = new ServerConnection.OnConnectionErrorDelegate(OnConnectionErrorServer);
        m_ServerConnection.OnIOError = new ServerConnection.OnIOErrorDelegate(OnIOErrorServer);
        m_ServerConnection.OnReceiveServerData = new ServerConnection.OnRecieveDataDelegate(OnReceiveServerData);
        m_ServerConnection.OnDebugMessage = new ServerConnection.OnDebugDelegate(OnLogEvent);

        m_MessageService = pMessageService;
        m_MessageService.RegisterListener(ENUM_MessageID.POLICYSERVER_CONNECTED_SUCCESS_EVENT, this.MsgHandle_ConnectPolicyHandler);
        m_MessageService.RegisterListener(ENUM_MessageID.POLICYSERVER_IO_ERROR_EVENT, this.MsgHandle_ConnectPolicyErrorHandler);
        m_MessageService.RegisterListener(ENUM_MessageID.POLICYSERVER_RECEIVED_DATA_EVENT, this.MsgHandle_RecvPolicyData);
        m_MessageService.RegisterListener(ENUM_MessageID.POLICYSERVER_CONNECTION_LOST_EVENT, this.MsgHandle_RecvPolicyDataSuccess);
    }
    #endregion

    #region Connect methods
    public void ConnectToPolicyServer(string hostName, int port)
    {
        m_ServerConnection.Connect(hostName, port, true);
    }
    public void disConnectPolicyServer()
    {
        m_ServerConnection.Disconnect();
    }
    public bool IsConnectToPolicyServer()
    {
        return m_ServerConnection.IsConnected();
    }
    public void SendToServer(string PolicyString)
    {
        // ASCII encoding turns any non-ASCII character into '?' before sending.
        byte[] data = Encoding.ASCII.GetBytes(PolicyString);
        m_ServerConnection.Send(data);
    }
    #endregion

    #region Server Connect
    private void OnConnectionServer()
    {
        Debug.Log("連接Policy Server");
        ServerMessage m = new ServerMessage(ENUM_MessageID.POLICYSERVER_CONNECTED_SUCCESS_EVENT, this, null);
        m_MessageService.SendAsynMessage(m);
    }
    private void OnConnectionLostServer(string message)
    {
        Debug.Log("與Policy Server斷線");
        ServerMessage m = new ServerMessage(ENUM_MessageID.POLICYSERVER_CONNECTION_LOST_EVENT, this, message);
        m_MessageService.SendAsynMessage(m);
    }
    /// <summary>
    /// Connection errors are reported exactly like IO errors, as POLICYSERVER_IO_ERROR_EVENT.
    /// </summary>
    private void OnConnectionErrorServer(string message)
    {
        OnIOErrorServer(message);
    }
    private void OnIOErrorServer(string message)
    {
        Debug.LogWarning("PolicyClient.OnIOErrorServer:" + message);
        ServerMessage m = new ServerMessage(ENUM_MessageID.POLICYSERVER_IO_ERROR_EVENT, this, message);
        m_MessageService.SendAsynMessage(m);
    }
    #endregion

    private void OnReceiveServerData(byte[] dataBuf)
    {
        // Copied so the queued message keeps its own bytes while it waits for dispatch.
        var len = dataBuf.Length;
        var dataBuff = new byte[len];
        for (var i = 0; i < len; ++i)
        {
            dataBuff[i] = dataBuf[i];
        }
        ServerMessage m = new ServerMessage(ENUM_MessageID.POLICYSERVER_RECEIVED_DATA_EVENT, this, dataBuff);
        m_MessageService.SendAsynMessage(m);
    }
    private void OnLogEvent(string msgStr)
    {
        Debug.Log("PolicyClient.OnLogEvent:" + msgStr);
    }
    private void MsgHandle_ConnectPolicyHandler(Message m)
    {
        Debug.Log("Connect To PolicyServer 成功!\n" + "要求取得ServerList");
        m_ServerListBuff = new byte[0];
    }
    private void MsgHandle_RecvPolicyData(Message m)
    {
        // Builds a new array of old length plus chunk length and copies both in order; for
        // example, 10 stored bytes plus a 4-byte chunk gives 14 bytes, with the chunk at offset
        // 10.
        byte[] netBytes = (m as ServerMessage).data as byte[];
        var netBytesLen = netBytes.Length;
        var bufbuf = new byte[m_ServerListBuff.Length + netBytesLen];
        System.Buffer.BlockCopy(m_ServerListBuff, 0, bufbuf, 0, m_ServerListBuff.Length);
        System.Buffer.BlockCopy(netBytes, 0, bufbuf, m_ServerListBuff.Length, netBytesLen);
        m_ServerListBuff = bufbuf;
    }
    /// <summary>
    /// Registered for the connection-lost message, so the collected bytes are decoded only when the
    /// connection ends; the buffer is not cleared here.
    /// </summary>
    private void MsgHandle_RecvPolicyDataSuccess(Message m)
    {
        string serverListXml = Encoding.UTF8.GetString(m_ServerListBuff, 0, m_ServerListBuff.Length);
        Debug.Log("ServerListXML:" + serverListXml);
    }
    private void MsgHandle_ConnectPolicyErrorHandler(Message m)
    {
    }
}
