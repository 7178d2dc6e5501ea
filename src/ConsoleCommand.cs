/*
 * Keeps a static, case-insensitive registry of named console commands and dispatches
 * slash-prefixed input lines to them. CmdProc splits the line with GetCmdWords, looks up the first
 * word in lowercase, and calls the handler with every word, including the command name at index 0.
 */
using System;
using System.Collections.Generic;

public class ConsoleCommand
{
    public delegate bool CmdFunction(string[] Argc);

    static Dictionary<string, CmdManageStruct> m_Cmds = new Dictionary<string, CmdManageStruct>();

    public static void RegCommand(string Cmd, CmdFunction Fun, string Help)
    {
        string CmdLower = Cmd.ToLower();

        CmdManageStruct Data = new CmdManageStruct();
        Data.Name = CmdLower;
        Data.Fun = Fun;
        Data.Help = Help;

        // A name that is already registered keeps its first handler, so a later registration of
        // the same name in any letter case is ignored.
        if (m_Cmds.ContainsKey(CmdLower) == false)
        {
            m_Cmds.Add(CmdLower, Data);
        }
    }

    public static string[] GetCmdWords(string Str)
    {
        return GetCmdWords(Str, false);
    }

    public static string[] GetCmdWords(string Str, bool bGMCmd)
    {
        string RawString = "";

        if (bGMCmd == true)
        {
            int Index = Str.IndexOf("/");
            // The slash must be the very first character and something must follow it, so "/"
            // alone, "hi" and "a/b" all give an empty array.
            if ((Str.Length < 2) || (Index == -1) || (Index > 0))
            {
                return new string[0];
            }
            else
            {
                RawString = Str.Substring(1);
            }
        }
        else
        {
            RawString = Str;
        }

        char[] delimiterChars = { ' ', ',', '.', ':', '\t', '\n' };
        // Example: "/Give 10,3" gives ["Give", "10", "3"]; runs of delimiters produce no empty
        // words.
        string[] Words = RawString.Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
        if(Words.Length == 0)
        {
            return new string[0];
        }
        else
        {
            return Words;
        }
    }

    public static bool CmdProc(string Str)
    {
        string[] CommandWord = GetCmdWords(Str, true);

        if (CommandWord.Length == 0)
        {
            return false;
        }

        if (m_Cmds.ContainsKey(CommandWord[0].ToLower()) == false)
        {
            return false;
        }

        CmdManageStruct Cmd = m_Cmds[CommandWord[0].ToLower()];
        if (Cmd == null)
        {
            return false;
        }

        return Cmd.Fun(CommandWord);
    }

    private class CmdManageStruct
    {
        public string Name;
        public string Help;
        public ConsoleCommand.CmdFunction Fun;
    }
}
