/*
 * Answers server ping packets and sends client ping checks. When the server sends a ping with a
 * non-empty AuthCode, the client returns that code through PingBack. A ping-check reply is
 * forwarded to GUIPingCheck.ServerBack. PingServer sends the caller's PingTime value.
 */
using System;
using UnityEngine;
using GameFramework;

public class JsonSlot_PingCheck : BaseHandler
{
	public JsonSlot_PingCheck(GameFramework.NetGameApplication gameApplication) : base(gameApplication)
	{
	}
	
	protected override void initServerHandler()
	{
		registerServerListener(PacketID.ENUM_JSONPG_StoC_Ping, typeof(JSONPG_StoC_Ping), _JSONPG_StoC_Ping);
		registerServerListener(PacketID.ENUM_JSONPG_StoC_PingCheckBack, typeof(JSONPG_StoC_PingCheckBack), _JSONPG_StoC_PingCheckBack);
	}
	
	private void _JSONPG_StoC_Ping(System.Object data)
	{

		JSONPG_StoC_Ping Temp = (data as JSONPG_StoC_Ping);

		// A null or empty AuthCode is ignored, so no reply is sent for it.
		if (Temp.AuthCode != null && 
			Temp.AuthCode.Length > 0)
		{
			PingBack(Temp.AuthCode);
		}
	}

	private void _JSONPG_StoC_PingCheckBack(System.Object data)
	{
		GUIPingCheck.instance.ServerBack();
	}

	/// <summary>
	/// Public and static, so it can also be called from outside this handler.
	/// </summary>
	public static void PingBack(string AuthCode)
	{
		JSONPG_CtoS_PingBack PKTemp = new JSONPG_CtoS_PingBack();

		PKTemp.AuthCode = AuthCode;

		SwdServerService.send( PKTemp );
	}

	public static void PingServer(float PingTime)
	{
		JSONPG_CtoS_PingCheck PKTemp = new JSONPG_CtoS_PingCheck();

		PKTemp.PingTime = PingTime;

		SwdServerService.send( PKTemp );
	}
}
