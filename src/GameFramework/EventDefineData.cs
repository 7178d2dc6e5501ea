/*
 * Collects plain data types and contracts used across the client. These include server, template
 * and user settings structs, and enums for guilds, properties, gacha, the user guide and visitors.
 * There are also a path direction set with a node struct, tile structs, and interfaces for child
 * GUIs, message services, converters and resource generators. None of these types carries logic.
 * The structs are public-field value types, so assigning one copies it, and a default instance has
 * null strings and zero numbers. Delegates fix the callback signatures for Facebook, purchase, GUI
 * effect and scene loading notices. Several enums end with an END or MAX member one past the last
 * real entry.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization.Json;
using System.IO;

using MsgPack;
using MsgPack.Serialization;


//Other

#region SLG_ENUM 

public enum Gender
{
	UNKNOW = 0,
	MALE = 1,
	FEMALE = 2
}

#endregion

#region Event

/// <summary>
/// ServerSetting has the same fields as SWDServerSetting plus ID and Password. They are separate
/// types, with no conversion between them.
/// </summary>
public struct ServerSetting
{  
    public string ServerURL;
    public int    ServerPort;

    public int  Delay;
    public int  Connect;  
    public int  WorldID;

    public string ID;
    public string Password;
};

#endregion

#region Event2

public struct SWDTemplateSetting
{
    public string name;
    public string path;
};

public struct SWDServerSetting
{  
    public string ServerURL;
    public int    ServerPort;

    public int  Delay;
    public int  Connect;  
    public int  WorldID;  
};

#endregion


#region Event3

public struct PolicyServerSetting
{
    public string ServerIP;
    public int    ServerPort;
    public int    State;     
};

#endregion

#region Event5

public struct OperatorSetting
{
    public string Language;
    public string ConnectSettingURL;
    public string ResourceType;
};

#endregion

#region EventGiftCode

public struct WebServerSetting
{
    public string ServerURL;
};


#endregion

#region Event6

/// <summary>
/// String here is System.String, the same type as the string keyword used in the other structs.
/// </summary>
public struct UserSetting
{
    public String AccountName;
    public String Password;
};

public struct TemplateSetting
{
    public String name;
    public String path;
};
#endregion 

#region Event7

public struct PatchServerSetting
{
    public String ServerURL;
};

#endregion

#region HotTween

#endregion

#region GUIEffect

public enum EffectState
{
    Idle = 0,   
    Show = 1,
};



public delegate void GUIEffectCallBack(int ID);

#endregion

/// <summary>
/// Titles are ranked by value: NonMember -1, Member 0, Elder 10 and Chief 30. MAXSIZE 31 is one
/// more than the highest title, so it bounds the range 0 to 30, not the number of members.
/// </summary>
public enum Enum_MemberTitle
{
    Enum_MemberTitle_NonMember = -1,      // 非公會成員
    Enum_MemberTitle_Member = 0,          // 一般會員
    Enum_MemberTitle_Elder = 10,          // 長老
    Enum_MemberTitle_Chief = 30,          // 會長
    Enum_MemberTitle_MAXSIZE = 31,
};

/// <summary>
/// END at 5 is one past the last command and equals the count of commands 0 to 4.
/// </summary>
public enum ENU_GUILD_MEMBER_COMMAND
{
    NOT_MEMBER = 0,
    SAME_TITLE = 1,
    ELDER_TO_MEMBER = 2,
    CHIEF_TO_MEMBER = 3,
    CHIEF_TO_ELDER = 4,
    END = 5,
};

#region IFBWrapper
public struct FBResult_AppRequest
{
    public string request;
    public string[] to;
}

// App installed
/// <summary>
/// This has the same fields as FBField_AppInstalled_data; the two are separate types and do not
/// convert into each other.
/// </summary>
public struct FB_app_installed_data
{
    public string id;
    public string name;
    public bool installed;
}

public struct FBField_AppInstalled_data
{
    public string id;
    public string name;
    public bool installed;
}

/// <summary>
/// The array holds FBField_AppInstalled_data. A FB_app_installed_data value must be copied field by
/// field to go into it.
/// </summary>
public struct FBResult_AppInstalled
{
    public FBField_AppInstalled_data[] data;
}

/// <summary>
/// Members after GOLD take the implicit values 1, 2 and 3, so END is 4, the number of property
/// kinds.
/// </summary>
public enum ENU_PROPERTY
{
    ENU_PROPERTY_GOLD = 0,
    ENU_PROPERTY_SOUL,
    ENU_PROPERTY_DIAMOND,
    ENU_PROPERTY_STAR_CHIP,
    ENU_PROPERTY_END,
};

public delegate void FBResultMessage( string Msg );
public delegate void FBFunctionFinish( ENUM_FaceBookCmd emCmd, bool bResult, object Param );

public delegate void LoginFacebookSucces_Callback( string FacebookID, string FacebookName );
public delegate void LoginFacebookFaile_Callback();

#endregion

#region 抽卡

public struct SummonShowData
{
    public int Index;
    public int GUID;
    public ENUM_GachaType Type;
};

#endregion 

#region 新手教學

/// <summary>
/// Flag values are sparse, e.g. 4, then 7, then 9, and every real flag lies below ID_MAX at 64.
/// Unused values under 64 remain free for new flags.
/// </summary>
public enum ENUM_UserGuideFlag
{
    ENUM_UserGuideFlag_InputName = 0,
    ENUM_UserGuideFlag_FirstEditRoad = 3,
    ENUM_UserGuideFlag_BarrackAssign = 4,
    ENUM_UserGuideFlag_FirstGacha_SP = 7,
    ENUM_UserGuideFlag_Fight = 9,
    ENUM_UserGuideFlag_FirstGacha_IM = 10,
    ENUM_UserGuideFlag_EnhanceDone = 11,
    ENUM_UserGuideFlag_OpenMissionMenu = 12,
    ENUM_UserGuideFlag_AssignTarget = 13,
    ENUM_UserGuideFlag_PvpEnable = 14,
    ENUM_UserGuideFlag_FirstBeAttacked = 15,
    ENUM_UserGuideFlag_BunderBuilt = 16,
    ENUM_UserGuideFlag_Temple1Built = 17,
    ENUM_UserGuideFlag_Temple2Built = 18,
    ENUM_UserGuideFlag_Temple3Built = 19,
    ENUM_UserGuideFlag_GuildBuilt = 23,
    ENUM_UserGuideFlag_FirstGacha_SP_Check = 29,
    ENUM_UserGuideFlag_FirstGacha_IM_Check = 30,
    ENUM_UserGuideFlag_AssignWarrior = 31,
    ENUM_UserGuideFlag_BuildTemple = 34,
    ENUM_UserGuideFlag_TowerBuilt = 35,
    ENUM_UserGuideFlag_SendArmy = 36,
    ENUM_UserGuideFlag_BuildGuild = 37,
    ENUM_UserGuideFlag_OpenEvent = 39,
    ENUM_UserGuideFlag_ResourceFull = 40,
    ENUM_UserGuideFlag_StarUpgrade = 41,
    ENUM_UserGuideFlag_Fans = 42,
    ENUM_UserGuideFlag_Rate = 43,

    ENUM_UserGuideFlag_DrinkStore_Lv4 = 52,
    ENUM_UserGuideFlag_FoodStore_Lv1 = 53,
    ENUM_UserGuideFlag_BookStore_Lv4 = 54,
    ENUM_UserGuideFlag_ShowerStore_Lv1 = 55,

    ENUM_UserGuideFlag_GoToPVE1_2 = 56,

    ENUM_UserGuideFlag_ID_MAX = 64,
};

/// <summary>
/// Types 1 to 12 are consecutive. BeginningBattle then jumps to 50, with End at 51, leaving 13 to
/// 49 unassigned.
/// </summary>
public enum ENUM_UserGuideType
{
    CheckFlag = 1,
    FirstTimeManagement = 2,
    FinishNameInput = 3,
    FirstTimeEditRoad = 4,
    FinishEditRoad = 5,
    FirstTimeEnterStage = 6,
    FirstTimeFinishStage = 7,
    FirstBeAttacked = 8,
    CheckPreviousBuilding = 9,
    BuildingCompleted = 10,
    FirstPreviewStage = 11,
    DirectlyCheckGUID = 12,
    BeginningBattle = 50,
    End = 51,
};

#endregion

#region 酒吧

/// <summary>
/// MAP, RANK and GUILD take 0 to 2, so MAX is 3, the number of visit sources.
/// </summary>
public enum ENUM_VISIT_FROM
{
    MAP = 0,
    RANK,
    GUILD,
    MAX,
};

public enum ENUM_VisitorEmployResult
{
    /// <summary>
    /// Implicit values continue from the last explicit one: Success is 1, GetVisitorDataFail 11,
    /// GetCitizenTmpFail 12, CitizenFull 13, GetCitizenFail 14, ChargeFail 15, ItemMallPointFail 16,
    /// VisiotrEmployLogFail 17.
    /// </summary>
    ENUM_VisitorEmployRs_NULL = 0,
    ENUM_VisitorEmployRs_Success,          //求才成功  	
    ENUM_VisitorEmployRs_GetRoleFail = 10, //角色無效  	
    ENUM_VisitorEmployRs_GetVisitorDataFail,//此人無法求才
    ENUM_VisitorEmployRs_GetCitizenTmpFail, //根據ID找不到TMP	
    ENUM_VisitorEmployRs_CitizenFull,       //殖民地人口Full	
    ENUM_VisitorEmployRs_GetCitizenFail,    //Create失敗	
    ENUM_VisitorEmployRs_ChargeFail,        //金幣/Soul不足	
    ENUM_VisitorEmployRs_ItemMallPointFail, //商城點數不足
    ENUM_VisitorEmployRs_VisiotrEmployLogFail,//求才紀錄失敗
    
    /// <summary>
    /// Check results restart at 100, so CheckPriceFail is 101 and Max is 102.
    /// </summary>
    ENUM_VisitorEmployRs_CheckTmpIDFail = 100,//給定的DataBase資料,有TempID找不到
    ENUM_VisitorEmployRs_CheckPriceFail,      //給定的Price資料,與辨認出來不同	
    
    
    ENUM_VisitorEmployRs_Max,               //沒用到	
};

/// <summary>
/// Values are NULL 0, Success 1, GetRoleFail 10, OpenIDNotExit 11, QueryFail 12 and Max 13.
/// </summary>
public enum ENUM_VisitSomeoneResult
{
    ENUM_VisitSomeoneRs_NULL = 0,              // 還沒有求才結果被詢問到
    ENUM_VisitSomeoneRs_Success,               // 求才成功             
    ENUM_VisitSomeoneRs_GetRoleFail = 10,
    ENUM_VisitSomeoneRs_OpenIDNotExit,         // 沒有指定的OpenIDRecord (由OpenID反查RoleDB時沒有紀錄)
    ENUM_VisitSomeoneRs_QueryFail,             // DB查詢相關Function失敗 
    ENUM_VisitSomeoneRs_Max,                   // 沒用到在Province的Record
};

/// <summary>
/// Numbering starts at 1, so a default value of 0 matches no named gift type.
/// </summary>
public enum ENUM_VisitorGiftType
{
    ENUM_VisitorGiftType_ItemmallPoint = 1,
    ENUM_VisitorGiftType_Gold = 2,
    ENUM_VisitorGiftType_SP = 3,
    ENUM_VisitorGiftType_EP_STR = 4,
    ENUM_VisitorGiftType_EP_AGI = 5,
    ENUM_VisitorGiftType_EP_INT = 6,
    ENUM_VisitorGiftType_EP_ETC = 7,
};

#endregion

#region DBF Enum

/// <summary>
/// 進貢台、民宿演化方式列舉
/// </summary>
public enum ENU_EVOLUTION_TYPE
{
    /// <summary>
    /// KEEP_LV is 0, so it is the value of an uninitialized field of this type. NORMAL is 1 and END
    /// is 2.
    /// </summary>
    KEEP_LV,	//保持原始Lv
    NORMAL,     //平常進化
    END
}

/// <summary>
/// Serializable lets Unity show and save these fields when the struct is a field of a serialized
/// object. Level, HP, attack and defense each have a current text and a Final text.
/// </summary>
[System.Serializable]
public struct EvolutionData
{
    public TextMesh m_LvText;
    public TextMesh m_LvFinalText;
    public TextMesh m_HPText;
    public TextMesh m_HPFinalText;
    public TextMesh m_AttackText;
    public TextMesh m_AttackFinalText;
    public TextMesh m_DefenseText;
    public TextMesh m_DefenseFinalText;
    public tk2dUIItem m_Button;
    public TextMesh m_Text;
    public TMPro.TextMeshPro m_CostText;
    public tk2dSlicedSprite m_Button_DisableSprite;
}

#endregion

#region ReplayState  ReplayActionState(Move/Cast/Attack)

public delegate void SceneDataLoadCallback(string loadingName, bool isDone, float progress, object data);

#endregion

#region Server


#endregion

#region DataBase
#endregion

#region ItemMall

#endregion

#region InterfaceDefine

#region 檔案處理 PluginGameSFS2X

/// <summary>
/// The generic deserializeObject fixes the target type at compile time. The Type overload takes it
/// at run time and returns object for the caller to cast.
/// </summary>
public interface IConverter
{
    string serializeObject(object data);
    T deserializeObject<T>(string value);
    object deserializeObject(string value, Type type);
}
#endregion

#region Combate

#endregion

#region Unibill

#endregion

#region DBF

#endregion



#region 檔案處理 FileHandle

#endregion


#region SceneData

public interface IResourceCenerator
{
    GameObject Generate();
    GameObject GenerateFake();
    bool IsFinishLoading();
}

#endregion

#region PVP

#endregion

#region IKernel

#endregion

#region IIAP

public delegate void PurchaseSuccessCallback(string ID, string Receipt, object pReceiptInfo);
public delegate void PurchaseFailedCallback(string ID, UnibillError[] Errors);
public delegate void PurchaseCancelledCallback(string ID);
public delegate void IAPSystemMsgCallback(string Msg);
#endregion

#endregion

#region TowerDef

#endregion


#region Path

/// <summary>
/// DIR_BEGIN and DIR_N share 0, so counting from DIR_BEGIN up to but not including DIR_END visits
/// all eight directions clockwise from north. Opposite directions are four apart: (dir + 4) % 8
/// turns DIR_NE 1 into DIR_SW 5. INVALID_DIR at 255 lies outside that range.
/// </summary>
public enum eDirection
{
    DIR_BEGIN = 0,

    DIR_N   = 0,
    DIR_NE  = 1,
    DIR_E   = 2,
    DIR_SE  = 3,
    DIR_S   = 4,
    DIR_SW  = 5,
    DIR_W   = 6,
    DIR_NW  = 7,

    DIR_END = 8,

    INVALID_DIR = 255,
};

/// <summary>
/// x and y are signed ints here, unlike the uint coordinates of the tile structs.
/// </summary>
public struct S_PathNode
{
    public int x;
    public int y;
    public eDirection dir;
};

#endregion


#region RoadData
#endregion // of RoadData

#region Basic

namespace GameFramework
{
    #region IChildGUI

    public interface IChildGUI
    {
        void Initialize();
        void Show();
        void Hide();
        void Destroy();
        void Update();
        void ForceUpdate();
        bool IsInitialize();
        bool IsVisible();
        bool MouseOnUI();
        string GameObjectName();
        void SetOpenCount(int Count);
        int GetOpenCount();
        void SetUIName(string UIName);
        string UIName();
        Rect GetUIPosAndSize();
        void SetUIPositionTo(Vector2 Pos, float Time);
        void SetUIDraggable(bool bDraggable);
        void Disconnect();
        void OnGUI();
        void LockGUI(bool islock);
        void SetPerformanceInfo_Update(float UpdateDeltaTime);
        void SetPerformanceInfo_ForceUpdate(float UpdateDeltaTime);
        void ShowPerformanceInfo();
    }

    public delegate void OpenCannotShowUICallback(object Data);

    /// <summary>
    /// Sending has a synchronous and an asynchronous path. HasAsynMessage and Update sit beside
    /// SendAsynMessage, while SendSynMessage has no matching query. Listeners are added and removed
    /// per ENUM_MessageID by passing the delegate.
    /// </summary>
    public interface IMessageService
    {
        void SendAsynMessage(Message message);
        void Update();

        void SendSynMessage(Message message);
        bool HasAsynMessage(ENUM_MessageID emMessageID);

        bool HasListener(ENUM_MessageID emMessageID);

        void RegisterListener(ENUM_MessageID emMessageID, Publisher.SendMessageDelegate messageHandler);

        void RemoveListener(ENUM_MessageID emMessageID, Publisher.SendMessageDelegate messageHandler);
    }
    #endregion

    #region IStateGUIContainer
    public interface IStateGUIContainer
    {
        void begin();
        void end();
        void update();
        void onGUI();

        void lockGUI(bool isLock);
    }
    #endregion
}


#endregion 

#region NGUIHelper


/// <summary>
/// ParseJson returns nothing, so any parsed result ends up in the Record argument or in the
/// implementing object.
/// </summary>
public interface I_BaseDBF
{
    int GetGUID();
    void ParseJson(string JsonString, I_BaseDBF Record);
}

#region hehe
public enum SortMode
{
    ByGameObject,
    ById,
    ByCreationTime
}


/// <summary>
/// The flags live in the top byte, bits 24 to 26, and leave the low 24 bits free. FlipX | FlipY
/// gives 0x03000000, and None 0 means no flag is set.
/// </summary>
[System.FlagsAttribute]
public enum tk2dTileFlags
{
    None = 0,
    FlipX = 0x01000000,      // Local x flip
    FlipY = 0x02000000,      // Local y flip
    Rot90 = 0x04000000,      // Rotate 90 degrees, with the origin being local 0,0

};

#endregion

#region MessageActionType
/// <summary>
/// This is not a flags enum: Both is 2, while MouseUp | Backspace would be 1, so Both has to be
/// tested as its own value.
/// </summary>
public enum UICloseCondition
{
    MouseUp = 0,
    Backspace = 1,
    Both = 2,
};
#endregion 

#endregion

#region MapBuffer

/// <summary>
/// The three tile structs share the data, x and y layout but are distinct types. Their uint
/// coordinates cannot hold negative positions.
/// </summary>
public struct S_RoadTile
{
    public uint data;
    public uint x;
    public uint y;
}

public struct S_BuildingTile
{
    public uint data;
    public uint x;
    public uint y;
}

public struct S_ClearTile
{
    public uint data;
    public uint x;
    public uint y;
}

#endregion
