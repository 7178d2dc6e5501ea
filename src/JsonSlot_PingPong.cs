/*
 * Declares JSON packet classes with fixed PKID defaults: a player role object id, a ping pair
 * carrying a string AuthCode, and a ping check pair carrying a float PingTime.
 */
using UnityEngine;

public class JSONPG_StoC_PlayerRoleGameObjID {
	public int PKID = 98;
	public int PlayerRoleGameObjID;
}



public class JSONPG_StoC_Ping {
	public int PKID = 30;
	public string AuthCode;
}

public class JSONPG_CtoS_PingBack {
	public int PKID = 31;
	public string AuthCode;
}

public class JSONPG_CtoS_PingCheck {
	public int PKID = 32;
	public float PingTime;
}

public class JSONPG_StoC_PingCheckBack {
	public int PKID = 33;
	public float PingTime;
}
