/*
 * Wraps a ServerConnection for one named server. The constructor binds each connection callback to
 * a virtual method, so a subclass reacts to connect, loss, error and incoming data by overriding
 * it. Callers set host, port and poll delay with SetConnectServerInfo before Connect, then use
 * Send, IsConnected and Disconnect. Each event is logged under the connection name.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using GameFramework;

public class BaseClient
{	
	
	/// <summary>
	/// 連線伺服器，資訊定義
	/// </summary>
	protected String m_ConnectName;
	protected String m_HostName;
	protected int m_Port;

	//主要伺服器連線物件
	protected ServerConnection m_ServerConnection;

    //主要訊息服務物件
    protected IMessageService m_MessageService;
	
	public BaseClient(IMessageService pMessageService)
	{
		m_MessageService = pMessageService;

		// Each callback points at a virtual method, so a subclass override receives the event in
		// place of the base logging.
		m_ServerConnection = new ServerConnection();
		m_ServerConnection.OnConnection = OnConnection;
		m_ServerConnection.OnConnectionLost = OnConnectionLost;
		m_ServerConnection.OnConnectionError = OnConnectionError;
		m_ServerConnection.OnIOError = OnIOError;
		m_ServerConnection.OnReceiveServerData = OnReceiveServerData;
		m_ServerConnection.OnDebugMessage = OnLogEvent;
	}

	/// <summary>
	/// Client連現伺服器登入資訊
	/// </summary>
	/// <param name="ConnectName">伺服器名稱資訊</param>
	/// <param name="hostName"> Host主機名稱</param>
	/// <param name="port">主機通訊Port</param>
	public void SetConnectServerInfo(String ConnectName,String hostName, int port,int delay)
    {
		m_ConnectName=ConnectName;

        // Connect reads these two fields, so this call must come first; the delay goes straight to
        // the socket poll setting.
        m_HostName = hostName;
        m_Port = port;
        m_ServerConnection.SetSocketPollDelay(delay);

        ZalleNo.Log(MsgLv.ENUM_NetWork,
            m_ConnectName + "設定登入Server:IP[" + hostName + "] Port[" + port + "]");
    }
	
	public virtual void Connect()
	{
		// Connects with the stored host and port; a null host or zero port is only possible if
		// SetConnectServerInfo was never called.
		m_ServerConnection.Connect(m_HostName, m_Port, true);
	}

	public void Disconnect()
	{
		m_ServerConnection.Disconnect();
	}

	public bool IsConnected()
	{
		return m_ServerConnection.IsConnected();
	}

	public void Send(byte[] bodyBuffer)
	{
		m_ServerConnection.Send(bodyBuffer);
	}

    //==============================================================
	//Protected method
	//==============================================================
	/// <summary>
	/// 用帳號和登入密碼的MD5做為登入到遊戲伺服器的參數之一
	/// </summary>
	/// <returns>MD5雜湊</returns>
	protected string GetMD5(string Account,string Password)
	{
		// Account and password are joined with no separator, so "ab" with "c" hashes the same as
		// "a" with "bc".
		string strAccount=Account + Password;

        byte[] bytValue = System.Text.Encoding.Default.GetBytes(strAccount);

        byte[] bytHash = MD5.Create().ComputeHash(bytValue);

        string resultMD5 = "";

        // Each of the 16 hash bytes becomes two lowercase hex digits, so the result is always 32
        // characters long.
        foreach (byte b in bytHash)
        {
            resultMD5 += b.ToString("x2");
        }

        return resultMD5;
	}
	
	protected virtual void OnConnection()
	{
		ZalleNo.Log(MsgLv.ENUM_NetWork,m_ConnectName + "連線成功");
	}

	protected virtual void OnConnectionLost(string message)
	{		
		ZalleNo.Log(MsgLv.ENUM_NetWork,m_ConnectName + "連線失敗:" + message);
	}
		
	protected virtual void OnConnectionError(string message)
	{
		ZalleNo.Log(MsgLv.ENUM_NetWork,m_ConnectName + "發生錯誤:" + message);
	}
	
	protected virtual void OnIOError(string message)
	{
		ZalleNo.Log(MsgLv.ENUM_NetWork,m_ConnectName + "發生IO錯誤:" + message);
	}

	/// <summary>
	/// The base version only warns; a subclass overrides it to pass the received bytes on.
	/// </summary>
	protected virtual void OnReceiveServerData(byte[] dataBuf)
	{
		//實作繼承自BaseClient，需覆寫OnReceiveServerData
		UnityEngine.Debug.LogWarning( this.m_ConnectName + "是BaseClient的子類別,需要實作OnReceiveServerData函式");
	}


	protected virtual void OnLogEvent(string msgStr)
	{
		ZalleNo.Log(MsgLv.ENUM_NetWork,m_ConnectName + " OnLogEvent:" + msgStr);

	}		
}
