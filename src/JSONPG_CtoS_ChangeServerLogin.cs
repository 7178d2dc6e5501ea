/*
 * Request with PKID 11 that ChangeServerLogin fills with an account name, an auth code and a role
 * DB ID.
 */
using System;

public class JSONPG_CtoS_ChangeServerLogin
{
    public int PKID = 11;
    public String AccountName;
    public String AuthCode;
    public int RoleDBID;
}
