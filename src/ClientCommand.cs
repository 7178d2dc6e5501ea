using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Slash commands that the client runs itself (the GM console tries these first and sends the
/// rest to the server).
/// </summary>
public static class ClientCommand
{
	public static void RegCommand()
	{
		ConsoleCommand.RegCommand("dbfcheck", DBFCheck, "/dbfcheck : send the checksum of every table to the server");
		ConsoleCommand.RegCommand("reloadobjc", ReloadObjc, "/reloadobjc : read the tables and texts again");
		ConsoleCommand.RegCommand("getstr", GetStr, "/getstr id : log a text of the language table");
		ConsoleCommand.RegCommand("playsoundeffect", PlaySoundEffect, "/playsoundeffect id : play a sound of the sound table");
	}

	public static bool RunCommand(string Str)
	{
		return ConsoleCommand.CmdProc(Str);
	}

	/// <summary>
	/// The server compares each table's checksum with its own; Argc is not read.
	/// </summary>
	public static bool DBFCheck(string[] Argc)
	{
		foreach (KeyValuePair<string, string> Info in GameDataDB.MD5Info)
		{
			JsonSlot_RoleSync.CheckDBFMD5(Info.Key, Info.Value);
		}
		return true;
	}

	static bool ReloadObjc(string[] Argc)
	{
		Project2App.instance.ReloadObjc();
		return true;
	}

	static bool GetStr(string[] Argc)
	{
		int ID;
		if (Argc.Length < 2 || !int.TryParse(Argc[1], out ID))
		{
			return false;
		}
		Debug.Log("StrID(" + ID + ") = " + GameDataDB.StrID(ID));
		return true;
	}

	static bool PlaySoundEffect(string[] Argc)
	{
		int GUID;
		if (Argc.Length < 2 || !int.TryParse(Argc[1], out GUID))
		{
			return false;
		}
		Project2App.PlaySoundEffectOneShotByGUID(GUID);
		return true;
	}
}
