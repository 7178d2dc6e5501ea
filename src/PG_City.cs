/*
 * Defines the request (CtoS) and reply or notice (StoC) message bodies for city editing, units,
 * buildings, god powers, traps, citizens, barracks, visitors, visits and zone chat. Each class is
 * a plain set of public fields, and its PKID field starts at a fixed number, so a new instance
 * already carries its packet ID. Most pairs number the reply one above its request, as 300 and 301
 * or 362 and 363. The reply usually repeats the request's fields beside an emResult code, so a
 * handler can match it to what was asked.
 */
using LitJson;
using Robot;

/// <summary>
/// Batches several edits in one request. The fields fall into three groups by their _R, _B and _D
/// suffixes, and each group holds a GUID array with X and Y arrays beside it. Only the _R group
/// also has a TmpIDs array. The reply at 301 returns a single emResult, not one result per entry.
/// </summary>
public class JSONPG_CtoS_MultiEdit
{
    public int PKID = 300;

    public int[] GUIDs_R;	// int[]
    public int[] TmpIDs_R;	// int[]
    public int[] Xs_R;	// int[]
    public int[] Ys_R;	// int[]
    public int[] GUIDs_B;	// int[]
    public int[] Xs_B;	// int[]
    public int[] Ys_B;	// int[]
    public int[] GUIDs_D;	// int[]
    public int[] Xs_D;	// int[]
    public int[] Ys_D;	// int[]
};

public class JSONPG_StoC_MultiEditResult
{
    public int PKID = 301;

    public ENUM_MultiEditResult emResult;
};

/// <summary>
/// Carries both a GUID and a template ID together with the target cell, and the reply at 303 echoes
/// all five values back.
/// </summary>
public class JSONPG_CtoS_UnitCreate
{
    public int PKID = 302;

    public ENUM_UnitType emType;
    public int iGUID;	// int
    public int iTmpID;
    public int x;
    public int y;
};

public class JSONPG_StoC_UnitCreateResult
{
    public int PKID = 303;

    public ENUM_UnitCreateResult emResult;
    public ENUM_UnitType emType;	// int
    public int iGUID;
    public int iTmpID;
    public int x;
    public int y;
};

public class JSONPG_CtoS_UnitCreateCancel
{
    public int PKID = 304;

    public ENUM_UnitType emType;	// int
    public int iGUID;	// int
};

public class JSONPG_StoC_UnitCreateCancelResult
{
    public int PKID = 305;

    public ENUM_UnitCreateCancelResult emResult;
    public ENUM_UnitType emType;	// int
    public int iGUID;	// int
};

/// <summary>
/// Destroy (306) and move (308) have no reply class in this file, so 307 and 309 are not used by
/// any type here.
/// </summary>
public class JSONPG_CtoS_UnitDestroy
{
    public int PKID = 306;

    public ENUM_UnitType emType;	// int
    public int iGUID;	// int
};

public class JSONPG_CtoS_UnitMove
{
    public int PKID = 308;

    public ENUM_UnitType emType;	// int
    public int iGUID;	// int
    public int iNewX;
    public int iNewY;
};

public class JSONPG_CtoS_BuildingUpgrade
{
    public int PKID = 310;

    public int iGUID;	// int
};

public class JSONPG_StoC_BuildingUpgradeResult
{
    public int PKID = 311;

    public ENUM_BuildingUpgradeResult emResult;
    public int iGUID;	// int
};

public class JSONPG_CtoS_BuildingUpgradeCancel
{
    public int PKID = 312;

    public int iGUID;	// int
};

public class JSONPG_StoC_BuildingUpgradeCancelRs
{
    public int PKID = 313;

    public ENUM_BuildingUpgradeCancelRs emResult;
    public int iGUID;	// int
};

/// <summary>
/// Holds nothing but its PKID, so the packet ID alone makes up the whole request.
/// </summary>
public class JSONPG_CtoS_BuildingRepair
{
    public int PKID = 314;

};

/// <summary>
/// Names the building and an amount to collect, and this file has no reply class for 317.
/// </summary>
public class JSONPG_CtoS_BusinessHarvest
{
    public int PKID = 316;

    public int iBuildingGUID;	// int
    public int iCount;	// int
};

/// <summary>
/// God power packets address their target by iPos rather than a GUID. Each request from 320 to 326
/// has a reply one number higher that echoes iPos.
/// </summary>
public class JSONPG_CtoS_GodPowerCreate
{
    public int PKID = 320;

    public int iPos;	// int
    public int iCount;	// int
};

public class JSONPG_StoC_GodPowerCreateResult
{
    public int PKID = 321;

    public ENUM_GodPowerCreateResult emResult;
    public int iPos;	// int
    public int iCount;	// int
};

public class JSONPG_CtoS_GodPowerCreateCancel
{
    public int PKID = 322;

    public int iPos;	// int
    public int iCount;	// int
};

public class JSONPG_StoC_GodPowerCreateCancelResult
{
    public int PKID = 323;

    public ENUM_GodPowerCreateCancelResult emResult;
    public int iPos;	// int
    public int iCount;	// int
};

public class JSONPG_CtoS_GodPowerUpgrade
{
    public int PKID = 324;

    public int iPos;	// int
};

public class JSONPG_StoC_GodPowerUpgradeResult
{
    public int PKID = 325;

    public ENUM_GodPowerUpgradeResult emResult;
    public int iPos;	// int
};

public class JSONPG_CtoS_GodPowerUpgradeCancel
{
    public int PKID = 326;

    public int iPos;	// int
};

public class JSONPG_StoC_GodPowerUpgradeCancelRs
{
    public int PKID = 327;

    public ENUM_GodPowerUpgradeCancelResult emResult;
    public int iPos;	// int
};

/// <summary>
/// The reply repeats both the castle level the client sent and the gift slot.
/// </summary>
public class JSONPG_CtoS_GetVisitorGift
{
    public int PKID = 328;

    public int iCastleLv_C;	// int
    public int iGiftPos;	// int
};

public class JSONPG_StoC_GetVisitorGiftResult
{
    public int PKID = 329;

    public ENUM_GetVisitorGiftResult emResult;
    public int iCastleLv_C;	// int
    public int iGiftPos;	// int
};

public class JSONPG_CtoS_TrapCreate
{
    public int PKID = 330;

    public int iGUID;	// int
    public int iTmpID;	// int
};

public class JSONPG_StoC_TrapCreateResult
{
    public int PKID = 331;

    public ENUM_TrapCreateResult emResult;
    public int iGUID;	// int
    public int iTmpID;	// int
};

/// <summary>
/// Sends two GUID arrays, one of traps and one of roads, and the reply at 333 returns only
/// emResult.
/// </summary>
public class JSONPG_CtoS_TrapSetup
{
    public int PKID = 332;

    public int[] TrapGUIDs;	// int[]
    public int[] RoadGUIDs;	// int[]
};

public class JSONPG_StoC_TrapSetupResult
{
    public int PKID = 333;

    public ENUM_TrapSetupResult emResult;
};

/// <summary>
/// The server sends this without a matching request. It uses 349, while the god power notice below
/// uses 348, so the IDs here do not follow file order.
/// </summary>
public class JSONPG_StoC_BuildingCompleted
{
    public int PKID = 349;

    public ENUM_BuildingCompletedType emType;
    public int iGUID;	// int
};

public class JSONPG_StoC_GodPowerCompleted
{
    public int PKID = 348;

    public ENUM_GodPowerCompletedType emType;
    public int iGUID;	// int
};

public class JSONPG_CtoS_BuildingAssign
{
    public int PKID = 350;

    public int iBuildingGUID;	// int
    public int iPos;	// int
    public int iCitizenGUID;	// int
};

/// <summary>
/// Besides the echoed request fields, it adds iOrgCitizenGUID, the only reply field in this file
/// with no counterpart in its request.
/// </summary>
public class JSONPG_StoC_BuildingAssignResult
{
    public int PKID = 351;

    public ENUM_BuildingAssignResult emResult;
    public int iBuildingGUID;	// int
    public int iPos;	// int
    public int iCitizenGUID;	// int
    public int iOrgCitizenGUID;	// int
};

public class JSONPG_CtoS_SetBunkerDefPos
{
    public int PKID = 352;

    public int iBuildingGUID;	// int
    public int iPos;	// int
    public int iDefPosIndex;
};

public class JSONPG_StoC_SetBunkerDefPosResult
{
    public int PKID = 353;

    public ENUM_SetBunkerDefPosResult emResult;
    public int iBuildingGUID;	// int
    public int iPos;	// int
    public int iDefPosIndex;
};

/// <summary>
/// Names one target citizen by iGUID and a list of source citizens in SourceGUIDList, and the reply
/// echoes only the target.
/// </summary>
public class JSONPG_CtoS_CitizenIntensify
{
    public int PKID = 354;

    public int iGUID;	// int
    public int[] SourceGUIDList;	// int[]
};

public class JSONPG_StoC_CitizenIntensifyResult
{
    public int PKID = 355;

    public ENUM_CitizenIntensifyResult emResult;
    public int iGUID;	// int
};

public class JSONPG_CtoS_CitizenEvolution
{
    public int PKID = 356;

    public int iType;	// int
    public int iGUID;	// int
};

public class JSONPG_StoC_CitizenEvolutionResult
{
    public int PKID = 357;

    public ENUM_CitizenEvolutionResult emResult;
    public int iType;	// int
    public int iGUID;	// int
};

public class JSONPG_CtoS_SetCitizenStaffLock
{
    public int PKID = 358;

    public int iGUID;	// int
    /// <summary>
    /// iLock is an int rather than a bool, and the reply at 359 carries it back.
    /// </summary>
    public int iLock;	// int
};

public class JSONPG_StoC_SetCitizenStaffLockResult
{
    public int PKID = 359;

    public ENUM_SetCitizenStaffLockResult emResult;
    public int iGUID;	// int
    public int iLock;	// int
};

public class JSONPG_CtoS_BarrackDeploy
{
    public int PKID = 360;

    public ENUM_BarrackDeployType emType;	// int
    public int iPos;	// int
    public int iCitizenGUID;	// int
};

public class JSONPG_StoC_BarrackDeployResult
{
    public int PKID = 361;

    public ENUM_BarrackDeployResult emResult;
    public ENUM_BarrackDeployType emType;	// int
    public int iPos;	// int
    public int iCitizenGUID;	// int
};

public class JSONPG_CtoS_VisitorEmploy
{
    public int PKID = 362;

    public int iTmpID;	// int
    public int iPrice;	// int
};

public class JSONPG_StoC_VisitorEmployResult
{
    public int PKID = 363;

    public ENUM_VisitorEmployResult emResult;
    public int iTmpID;	// int
    public int iPrice;	// int
};

/// <summary>
/// Names the player to visit by both a numeric role DB ID and an OpenID string, and the reply
/// carries only emResult.
/// </summary>
public class JSONPG_CtoS_VisitSomeone
{
    public int PKID = 364;

    public int iRoleDBID;
    public string strOpenID;
};

public class JSONPG_StoC_VisitSomeoneResult
{
    public int PKID = 365;

    public ENUM_VisitSomeoneResult emResult;
};

public class JSONPG_CtoS_SendZoneMsg
{
    public int PKID = 366;

    /// <summary>
    /// Free text goes out as a string, and 367 answers with only a result code.
    /// </summary>
    public string strContent;	// string
};

public class JSONPG_StoC_SendZoneMsgResult
{
    public int PKID = 367;

    public ENUM_SendZoneMsgResult emResult;
};
