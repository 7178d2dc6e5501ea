/*
 * Game-server client that logs in after connecting and turns a lost connection or an I/O error
 * into a switch to the disconnect state. SetNameAndPassword must supply the name, password, server
 * id and world id before the connected event is handled. Each callback from the base connection
 * posts a game-server event, and the matching handler registered in the constructor acts on it:
 * login on connect, state change on loss or error, and forwarding of received bytes to
 * SwdServerService. The m_bDisconnected flag makes a loss count once per connection.
 */
using System;
using System.Security.Cryptography;


using GameFramework;

public class GameClient : BaseClient
{
	private String m_Name; 
	private String m_Password;
	private String m_SID;
	private int m_WorldID;
    /// <summary>
    /// Set by the first handled connection loss and cleared again by the next successful
    /// connection.
    /// </summary>
    private bool m_bDisconnected = false;

	public GameClient(IMessageService pMessageService)
		:base(pMessageService)
	{
		m_MessageService.RegisterListener(ENUM_MessageID.GAMESERVER_CONNECTED_SUCCESS_EVENT, 
			Handle_ConnectHandler);
		m_MessageService.RegisterListener(ENUM_MessageID.GAMESERVER_CONNECTION_LOST_EVENT, 
			Handle_GameServerConnectionLose);
		m_MessageService.RegisterListener(ENUM_MessageID.GAMESERVER_IO_ERROR_EVENT, 
			Handle_ConnectErrorHandler);
		m_MessageService.RegisterListener(ENUM_MessageID.GAMESERVER_RECEIVED_DATA_EVENT, 
			Handle_ReceiveServerDataHandler);	
	}                                        

	//帳號
	//密碼
	//sid
	//worldid
	public void SetNameAndPassword(String Name,String Password,String SID,int WorldID)
	{
		m_Name = Name;
		m_Password = Password;
		m_SID = SID;
		m_WorldID = WorldID;
	}	

	public override void Connect()
	{	
		base.Connect();
	}
	
	protected override void OnConnection()
	{
		base.OnConnection();
        // Clearing the flag here lets a loss on this new connection be handled again.
        m_bDisconnected = false;
		//送出  登入訊息
		ServerMessage m;
		m = new ServerMessage(
			ENUM_MessageID.GAMESERVER_CONNECTED_SUCCESS_EVENT,this,null);
		this.m_MessageService.SendAsynMessage(m);
	}

	/// <summary>
	/// Runs when the connected event is dispatched. The hash of name and password, the latest
	/// defense time for that name, the server id and the world id form the login request, and then
	/// the loading bar moves to 0.2.
	/// </summary>
	private void Handle_ConnectHandler(Message m)
	{		
		//送出  登入訊息
		string md5Str = GetMD5(m_Name,m_Password);
        DateTime lastCombatTime = Project2App.instance.m_CombatHistoryManager.GetLatestDefTime(m_Name);
        JsonSlot_ClientLogin.LoginToGameServer(m_Name, md5Str, m_SID, m_WorldID, lastCombatTime);
        GUILogin.instance.DynamicUpdateLoadingProgressBar((float)0.2, 0);
	}

	protected override void OnConnectionLost(string message)
	{
		base.OnConnectionLost(message);
		
		ServerMessage m;
		m = new ServerMessage(
			ENUM_MessageID.GAMESERVER_CONNECTION_LOST_EVENT,this,message);
		this.m_MessageService.SendAsynMessage(m);
	}
	
	private void Handle_GameServerConnectionLose(Message m)
	{
		// Repeated loss events for the same connection return here without doing anything.
		if (m_bDisconnected)
        {
            return;
        }

        m_bDisconnected = true;

		GameFramework.GameState state = null;
		state = Project2App.instance.GetCurrentGameState();
		if(state != null)
		{
			if(state.name != "LoginState")
			{							
                // Outside the login state, a set DePauseFlag restarts the game and skips the
                // disconnect state.
                if (Project2App.instance.DePauseFlag)
                {
                    Project2App.instance.GameReStart();
                    return;
                }	
                // 加入判斷是否為重複登入 或 惡意K人
                if (Project2App.instance.DuplicateLoginFlag == true)
                {
                    // Duplicate login takes precedence over EvilKC. The flag that decided the type
                    // is cleared, so it doesn't carry over to the next disconnect.
                    Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_DuplicateLogin;
                    Project2App.instance.DuplicateLoginFlag = false;
                }
                else if (Project2App.instance.m_IsEvilKC == true)
                {
                    Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_EvilKC;
                    Project2App.instance.m_IsEvilKC = false;
                }
                else
                {
                    Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_Normal;
                }

                Project2App.instance.ChangeStateByLoading("DisconnectState");			
			}
			else
			{
                // In the login state the disconnect state is shown only after a successful login;
                // a loss before that, or a null login state, changes nothing.
                LoginState loginState = Project2App.instance.GetGameStateByName("LoginState") as LoginState;
				if(loginState != null && loginState.m_IsLoginSucess == true)
				{
                    // 加入判斷是否為重複登入 或 惡意K人
                    if (Project2App.instance.DuplicateLoginFlag == true)
                    {
                        Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_DuplicateLogin;
                        Project2App.instance.DuplicateLoginFlag = false;
                    }
                    else if (Project2App.instance.m_IsEvilKC == true)
                    {
                        Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_EvilKC;
                        Project2App.instance.m_IsEvilKC = false;
                    }
                    else
                    {
                        Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_Normal;
                    }
                    Project2App.instance.ChangeStateByLoading("DisconnectState");
				}
			}
		}
	}
		
	protected override void OnConnectionError(string message)
	{
		base.OnConnectionError(message);
        UnityEngine.Debug.LogWarning(message);
		if(message == null)
		{
			message = "";
		}
		ServerMessage m;
		m = new ServerMessage(
			ENUM_MessageID.GAMESERVER_IO_ERROR_EVENT,this,message);
		this.m_MessageService.SendAsynMessage(m);
	}
	
	private void Handle_ConnectErrorHandler(Message m)
	{
		// Every I/O error event leads to the disconnect state with the no-game-server type, and
		// m_bDisconnected is not checked here.
		Project2App.instance.m_DisconnectType = ENUM_DisconnectType.ENUM_DisconnectType_NoGameServer;
		Project2App.instance.ChangeStateByLoading("DisconnectState");
	}
	
	protected override void OnReceiveServerData(byte[] dataBuf)
	{
		int dataBufLength = dataBuf.Length;
		// Copies the bytes into a new array, so the posted message owns its data.
		byte[] dataBuff = new byte[dataBufLength];

		for(int i=0;i<dataBufLength;i++)
		{
			dataBuff[i] = dataBuf[i];
		}

		//送出  回傳訊息
		ServerMessage m;
		m = new ServerMessage(
			ENUM_MessageID.GAMESERVER_RECEIVED_DATA_EVENT,this,dataBuff);
		m_MessageService.SendAsynMessage(m);
	}

	private void Handle_ReceiveServerDataHandler(Message m)
	{
		//m is a ServerMessage object
		SwdServerService.ReceiveServerDataHandler((m as ServerMessage).data);
	}

	/// <summary>
	/// Returns the host given to SetConnectServerInfo, or null before that call.
	/// </summary>
	public String GetGameServerIP()
	{
		return m_HostName;
	}

	public int GetWorldID()
	{
		return m_WorldID;
	}
}
