/*
 * Message with PKID 10 carrying an auth code, an IP address and a port.
 */
using System;

public class JSONPG_StoC_ChangeServer
{
    public int PKID = 10;
    public String AuthCode;
    public String IP;
    public int Port;
}
