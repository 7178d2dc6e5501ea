/*
 * Reply with PKID 2 whose int result the handler casts to its enum and passes, with AccountName,
 * to LoginState.
 */
using System;

public class JSONPG_StoC_CreateAccountResult
{
	public int PKID = 2;
	public int emCreateAccountResult; // ENUM_CreateAccount_Result
	public String AccountName;
}
