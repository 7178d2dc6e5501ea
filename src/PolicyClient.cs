/*
 * Runs the client side of the policy-server connection and chooses on connect whether to retrieve
 * an account, create one or log in. The setters store a name, password or open ID and set flags
 * before Connect. When the base class reports the connection, OnConnection posts a connected
 * message, and its handler acts on those flags. Lost, error and received-data callbacks are also
 * turned into asynchronous messages, so their handlers run when the message service dispatches
 * them. Received bytes end up in SwdServerService.ReceiveServerDataHandler for JSON dispatch.
 */
using GameFramework;
using UnityEngine;

public class PolicyClient : BaseClient
{
    /// <summary>
    /// These flags and credentials are set by the Set* methods before Connect and read in
    /// Handle_ConnectHandler.
    /// </summary>
    bool m_bCreateAccount = false;
    bool m_bAutoCreate = false;
    ENUM_OpenIDType m_bRetrieveOpenIDType;
    bool m_bRetrieveAccount = false;
    ENUM_LoginType m_emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
    string m_Name;
    string m_Password;
    string m_OpenID;
    #region Constructors    
    public PolicyClient(IMessageService pMessageService) : base(pMessageService)
    {
        m_MessageService.RegisterListener(
                ENUM_MessageID.POLICYSERVER_CONNECTED_SUCCESS_EVENT, 
                this.Handle_ConnectHandler);
        m_MessageService.RegisterListener(
                ENUM_MessageID.POLICYSERVER_CONNECTION_LOST_EVENT, 
                this.Handle_GameServerConnectionLose);
        m_MessageService.RegisterListener(
                ENUM_MessageID.POLICYSERVER_IO_ERROR_EVENT,
                this.Handle_ConnectErrorHandler);
        m_MessageService.RegisterListener(
                ENUM_MessageID.POLICYSERVER_RECEIVED_DATA_EVENT, 
                this.Handle_ReceiveServerDataHandler);
    }
    #endregion

    #region Connect methods
    public override void Connect()
    {
        base.Connect();
    }
    /// <summary>
    /// Clears the create flag so the next connect logs in, unless a pending retrieve takes
    /// precedence; m_bAutoCreate keeps its old value.
    /// </summary>
    public void SetNameAndPassword(ENUM_LoginType emLoginType, string Name, string Password)
    {
        m_bCreateAccount = false;
        m_emLoginType = emLoginType;
        m_Name = Name;
        m_Password = Password;
    }
    public void SetCreateAccount(string Name, string Password)
    {
        SetCreateAccount(Name, Password, false);
    }
    public void SetCreateAccount(string Name, string Password , bool bAutoCreate)
    {
        m_bCreateAccount = true;
        m_bAutoCreate = bAutoCreate;
        m_Name = Name;
        m_Password = Password;
    }

    public void SetRetrieveAccount(ENUM_OpenIDType openIDType, string openID)
    {
        m_bRetrieveAccount = true;
        m_bRetrieveOpenIDType = openIDType;
        m_OpenID = openID;
    }

    public bool IsAutoCreateAccount()
    {
        return m_bAutoCreate;
    }
    private void CreateAccounttoPolicyServer()
    {
        JsonSlot_ClientLogin.CreateAccount(m_Name, m_Password);
    }
    public void LoginToPolicyServer()
    {
        ZalleNo.Log(MsgLv.ENUM_NetWork, "登入Policy Server");

        // The type is reset to Normal here, so the switch always takes the MD5 branch whatever
        // SetNameAndPassword stored.
        m_emLoginType = ENUM_LoginType.ENUM_LoginType_Normal;
        string password = "";
        switch (m_emLoginType)
        {
            case ENUM_LoginType.ENUM_LoginType_Normal:
                {//一般登入
                    password = GetMD5(m_Name, m_Password);
                    break;
                }
        }
		
        SwdServerService.SendToPolicy(new JSONPG_CtoS_RequestLogin()
																			{
																				Account = m_Name,
																				Password = password,
																				SID = "",
																				emLoginType = m_emLoginType,
																				LastDefCHTime = "",
																				emLanguageType = ENUM_LanguageType.ENUM_LanguageType_Null,
																			});
    }
    #endregion

    #region Server callback handler
    //override
    protected override void OnConnection()
    {
        base.OnConnection();
        ServerMessage msg = new ServerMessage(ENUM_MessageID.POLICYSERVER_CONNECTED_SUCCESS_EVENT, this, null);
        m_MessageService.SendAsynMessage(msg);
    }
    private void Handle_ConnectHandler(Message m)
    {
        ZalleNo.Log(MsgLv.ENUM_NetWork, "連線Policy Server成功");

        // A pending retrieve runs first and clears its flag; otherwise the create flag chooses
        // account creation, else a normal login. The create flag is not cleared here, so
        // reconnecting repeats creation until SetNameAndPassword is called.
        if (m_bRetrieveAccount == true)
        {
            JsonSlot_ClientLogin.RetrieveAccount_FromPolicyServer(m_bRetrieveOpenIDType, m_OpenID);
            m_bRetrieveAccount = false;
        }
        else if (m_bCreateAccount == true)
        {
            CreateAccounttoPolicyServer();
        }
        else
        {
            LoginToPolicyServer();
        }
    }

    //override
    protected override void OnConnectionLost(string message)
    {
        base.OnConnectionLost(message);
        ServerMessage m = new ServerMessage(ENUM_MessageID.POLICYSERVER_CONNECTION_LOST_EVENT, this, message);
        m_MessageService.SendAsynMessage(m);
    }
    private void Handle_GameServerConnectionLose(Message m)
    {
    }

    //override
    protected override void OnConnectionError(string message)
    {
        base.OnConnectionError(message);
        ServerMessage m = new ServerMessage(ENUM_MessageID.POLICYSERVER_IO_ERROR_EVENT, this, message);
        m_MessageService.SendAsynMessage(m);
    }
    /// <summary>
    /// A connection error sends the app to DisconnectState, marked as having no policy server.
    /// </summary>
    private void Handle_ConnectErrorHandler(Message m)
    {
        Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_NoPolicyServer;
        Project2App.instance.ChangeStateByLoading("DisconnectState");
    }

    //override
    protected override void OnReceiveServerData(byte[] dataBuf)
    {
        // The message gets its own copy of the bytes because it is handled later, asynchronously.
        int len = dataBuf.Length;
        byte[] dataBuff = new byte[len];
        for (int i = 0; i < len; ++i)
        {
            dataBuff[i] = dataBuf[i];
        }
        ServerMessage m = new ServerMessage(ENUM_MessageID.POLICYSERVER_RECEIVED_DATA_EVENT, this, dataBuff);
        m_MessageService.SendAsynMessage(m);
    }
    private void Handle_ReceiveServerDataHandler(Message m)
    {
        SwdServerService.ReceiveServerDataHandler((m as ServerMessage).data);
    }
    #endregion
}
