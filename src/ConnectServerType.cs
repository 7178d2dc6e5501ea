/// <summary>
/// The server a connection of SwdServerService talks to.
/// </summary>
public enum ConnectServerType
{
    None = 0,
    PolicyServer = 1,
    GameServer = 2,
    ChatServer = 3,
}
