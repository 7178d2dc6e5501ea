/*
 * Owns the game, chat and policy client connections and turns objects to and from JSON on them.
 * The instance constructor fills static fields that the static send methods and
 * ReceiveServerDataHandler use, so it must run before any of them. Outgoing objects are serialized
 * by the converter, encoded as UTF-8 and handed to the matching client. Incoming UTF-8 text is
 * routed by the number after "PKID" to the listener registered for it, deserialized into that
 * listener's type and passed to its handler.
 */
using System.Collections.Generic;
using System;
using System.Text;
using GameFramework;
using UnityEngine;
using System.Text.RegularExpressions;

public class SwdServerService
{
    private static PolicyClient m_PolicyClient;

    //const
    private const string ID_PATTERN = "\"PKID\":\\d{1,}";
    private const string END_STR = "\n\0";
    private IMessageService m_MessageService;

    private static GameClient m_GameClient;
    private static ChatClient m_ChatClient;
    public string hostName { get; private set; }
    public int port    { get; private set; }
    private static ConnectServerType m_CurrentServerType;

    private static IConverter m_Covertor;
    private static bool m_IsShowJson;

    #region Handle Log
    /// <summary>
    /// Holds one listener per PacketID; registerListener keeps the first registration for an ID and
    /// ignores later ones with a warning. Receiving locks on this dictionary while it looks up and
    /// calls the handler.
    /// </summary>
    private static Dictionary<PacketID, ServerMessageListener> m_Listeners;

    public delegate void ReceivedDataDelegate(object data);
    class ServerMessageListener
    {
        public PacketID id {  get; private set; }
        public Type type { get; private set; }
        public ReceivedDataDelegate handler { get; private set; }

        public ServerMessageListener(PacketID id, Type type, ReceivedDataDelegate handler)
        {
            this.id = id;
            this.type = type;
            this.handler = handler;
        }
    }
    #endregion
    #region Constructors
    /// <summary>
    /// Every call creates new clients and a new empty listener table in the static fields,
    /// replacing those of any earlier instance.
    /// </summary>
    public SwdServerService(IMessageService messageService, IConverter covertor, bool isShowJson)
    {
        m_MessageService = messageService;
        m_IsShowJson = isShowJson;
        m_Covertor = covertor;
        m_Listeners = new Dictionary<PacketID, ServerMessageListener>();
        m_GameClient = new GameClient(m_MessageService);
        m_ChatClient = new ChatClient(m_MessageService);
        m_PolicyClient = new PolicyClient(m_MessageService);
    }
    #endregion
    public void registerListener(PacketID id, Type type, ReceivedDataDelegate handler)
    {
        if (m_Listeners.ContainsKey(id))
        {
            Debug.LogWarning("封包編號已經註冊過:" + id);
            return;
        }
        ServerMessageListener listener = new ServerMessageListener(id, type, handler);
        m_Listeners.Add(id, listener);
    }
    #region ConnectServer
    public static ConnectServerType GetServerType()
    {
        return m_CurrentServerType;
    }
    #endregion

    #region GameServer
    public void SetGameServerConnectServerInfo(string hostName, int port, int delay)
    {
        m_GameClient.SetConnectServerInfo("GameServer", 
                                          hostName, 
                                          port, 
                                          delay);
    }
    public void SetGameServerNameAndPassword(string Name, string Password, string SID, int WorldID)
    {
        m_GameClient.SetNameAndPassword(Name, Password, SID, WorldID);
    }
	
	public void ConnectGameServer()
    {
        m_GameClient.Connect();
    }
    public void DisconnectGameServer()
    {
        ZalleNo.Log(MsgLv.ENUM_NetWork, "與Game Server斷線");
        m_GameClient.Disconnect();
    }
    public bool IsConnectToGameServer()
    {
        return m_GameClient.IsConnected();
    }

    /// <summary>
    /// Serializes with the shared converter and sends the UTF-8 bytes over the game client; if the
    /// constructor has not run, the null converter throws NullReferenceException.
    /// </summary>
    public static void send(object data)
    {
        string jsonStr = m_Covertor.serializeObject(data);
        byte[] dataBuf = Encoding.UTF8.GetBytes(jsonStr);
        m_GameClient.Send(dataBuf);
    }
    #endregion

    #region ChatServer
    public void ConnectToChatServer(string hostName, int port)
    {
        m_ChatClient.SetConnectServerInfo("ChatServer", hostName, port, 0);
        m_ChatClient.Connect();
    }
    public bool IsChatServerConnected()
    {
        return m_ChatClient.IsConnected();
    }
    public void DisconnectChatServer()
    {
        ZalleNo.Log(MsgLv.ENUM_NetWork, "與Chat Server斷線");
        m_ChatClient.Disconnect();
    }
    public static void SendToCh(object data)
    {
        string jsonStr = m_Covertor.serializeObject(data);
        byte[] dataBuf = Encoding.UTF8.GetBytes(jsonStr);
        m_ChatClient.Send(dataBuf);
    }
    #endregion

    #region PolicyServer
    public void SetPolicyServerConnectServerInfo(string hostName, int port)
    {
        m_PolicyClient.SetConnectServerInfo("Policy", hostName, port, 0);
    }

    public void SetPolicyServerNameAndPassword(ENUM_LoginType emLoginType, string Name, string Password)
    {
        m_PolicyClient.SetNameAndPassword(emLoginType, Name, Password);
    }

    public void SetPolicyRetrieveAccount(ENUM_OpenIDType openIDType, string openID)
    {
        m_PolicyClient.SetRetrieveAccount(openIDType, openID);
    }
    public void SetPolicyServerCreateAccount(string Name, string Password)
    {
        m_PolicyClient.SetCreateAccount(Name, Password);
    }
    /// <summary>
    /// Stores fixed auto-create credentials with the auto flag set, which
    /// IsPolicyServerAutoCreateAccount then reports as true.
    /// </summary>
    public void SetPolicyServerAutoCreateAccount()
    {
        m_PolicyClient.SetCreateAccount("AUTO_CREATE", "1234", true);
    }
    public bool IsPolicyServerAutoCreateAccount()
    {
        return m_PolicyClient.IsAutoCreateAccount();
    }
    public void ConnectToPolicyServer()
    {
        // An open connection is closed first, so each call starts a new policy connection.
        if (IsConnectToPolicyServer())
        {
            Debug.Log("-------------------- Policy 正在連線中先進行斷線再重連");
            DisconnectPolicyServer();
        }
        m_PolicyClient.Connect();
    }

    public void LoginToPolicyServer()
    {
        m_PolicyClient.LoginToPolicyServer();
    }

    public void DisconnectPolicyServer()
    {
        m_PolicyClient.Disconnect();
    }

    public bool IsConnectToPolicyServer()
    {
        return m_PolicyClient.IsConnected();
    }

    public static void SendToPolicy(object data)
    {
        string jsonStr = m_Covertor.serializeObject(data);
        byte[] dataBuf = Encoding.UTF8.GetBytes(jsonStr);
        m_PolicyClient.Send(dataBuf);
    }
    #endregion

    #region Log
    /// <summary>
    /// Returns the matched text with every '.' removed, for example "1.2.3" becomes "123"; its
    /// signature fits a MatchEvaluator for Regex.Replace.
    /// </summary>
    private string ReplaceDotText(Match m)
    {
        string value = m.ToString();
        return value.Replace(".", "");
    }
    #endregion
  
    private static PacketID GetPackageID(string jsonStr)
    {
        PacketID id = 0;
        
        // Finds the first "PKID": followed directly by digits, with no space allowed after the
        // colon. From {"PKID":1042,"x":1} the inner regex takes 1042, which is cast to PacketID.
        var pattern = new Regex(ID_PATTERN);
        Match m = pattern.Match(jsonStr, 0, jsonStr.Length);
        if (m.Success)
        {
            string number = new Regex("\\d{1,}").Match(m.Value, 0, m.Value.Length).Value;
            // Int32.Parse throws OverflowException for a digit run beyond Int32 range; a missing
            // PKID throws below after the JSON is logged.
            id = (PacketID)Int32.Parse(number);
        }
        else
        {
            Debug.LogError("Json does not find id string !:" + jsonStr);
            throw new Exception("Json does not find id!");
        }
        return id;
    }

    public static void ReceiveServerDataHandler(object server_data)
    {
        byte[] dataBuf = server_data as byte[];
        string jsonStr = "";
        jsonStr = Encoding.UTF8.GetString(dataBuf, 0, dataBuf.Length);
        #region Log
        if (m_IsShowJson)
        {
            Debug.Log("jsonStr:" + jsonStr);
        }
        #endregion
        // An unparsable PKID throws out of this method before the lock is taken.
        PacketID id = GetPackageID(jsonStr);
        lock (m_Listeners)
        {
            // Unregistered IDs and null deserialization results are only logged. The handler runs
            // inside the lock, so it completes before another thread's lookup can proceed.
            if (m_Listeners.ContainsKey(id))
            {
                ServerMessageListener listener = m_Listeners[id];
                object responseData = m_Covertor.deserializeObject(jsonStr, listener.type);
                if (responseData != null)
                {
                    listener.handler(responseData);
                }
                else
                {
                    Debug.LogError("Can't not DeserializeObject! json =" + jsonStr);
                }

            }
            else
            {
                Debug.LogError("封包沒有對應的Handler id =" + id);
            }
        }
    }

    public GameClient GetGameClient()
    {
        return m_GameClient;
    }

}
