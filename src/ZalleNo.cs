/*
 * Logs with a level filter. LogColor wraps the message in a rich-text color tag. Log fills in the
 * args only when the braces balance and their pair count equals the number of args, and otherwise
 * warns and logs the raw text.
 */
using UnityEngine;

public class ZalleNo
{
	private static MsgLv m_DebugMsgLv = MsgLv.ENUM_Normal;
	private static bool m_IsOnlyShowThisDebugLv = false;
	
	public static void Init(MsgLv lv, bool isOnlyShowThisLV)
	{
		m_DebugMsgLv = lv;
		m_IsOnlyShowThisDebugLv = isOnlyShowThisLV;
	}
	
	public static void LogColor(string colorCode, string msg, params object[] args)
	{
		msg = string.Format("<color={0}>{1}</color>", colorCode, msg);
		Log(msg, args);
	}

	public static void LogColor(MsgLv debugLv, string colorCode, string msg, params object[] args)
	{
		msg = string.Format("<color={0}>{1}</color>", colorCode, msg);
		Log(debugLv, msg, args);
	}

	public static void Log(string msg, params object[] args)
	{
		Log(MsgLv.ENUM_Normal, msg, args);
	}

	public static void Log(MsgLv debugLv, string msg, params object[] args)
	{
		// One mode shows only the exact level. The other shows this level and every higher one by
		// enum order.
		if(m_IsOnlyShowThisDebugLv)
		{
			if(debugLv != m_DebugMsgLv)
				return;
		}
		else if(debugLv < m_DebugMsgLv)
			return;
		
		// For example, "a {0} b {1}" splits into 2 left and 2 right braces, so it is formatted
		// only with exactly 2 args. "{0}{0}" with one arg counts 2 and is logged unformatted.
		string[] tempLeftStrAry = msg.Split('{');
		string[] tempRightStrAry = msg.Split('}');
		
		int pLeftCount = tempLeftStrAry.Length - 1;
		int pRightCount = tempRightStrAry.Length - 1;
		
		if(pLeftCount != pRightCount)
		{
			Debug.LogWarning (string.Format("警告: 字串無法組合 leftCount = {0} ,rightCount = {1} ", pLeftCount, pRightCount));
		}
		else
		{
			if(pLeftCount != args.Length)
			{
				Debug.LogWarning(string.Format("警告: 字串中括號數量 [{0}] ,與 args數量 [{1}] 不合  ", pLeftCount, args.Length));
			}
			else
			{
				msg = string.Format (msg, args);
			}
		}
		
		Debug.Log (msg);
	}
}
