/*
 * Login request with PKID 5 that LoginToGameServer fills and sends, with LastDefCHTime carried as
 * formatted text.
 */
using System;

public class JSONPG_CtoS_RequestLogin
{
    public int PKID = 5;
    public String Account;
    public String Password;
    public String SID; // 選定世界
    public ENUM_LoginType emLoginType;
    public String LastDefCHTime;
    public ENUM_LanguageType emLanguageType;
}
