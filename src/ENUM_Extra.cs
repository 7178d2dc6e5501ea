// Enums and constant groups that the screens and systems name, with the values their callers and
// the game tables give.

/// <summary>
/// Index into QualitySettings.names, as Project2App.SetQualitySetting reads it.
/// </summary>
public enum ENUM_QualityLevel
{
    Fastest = 0,
    Fast,
    Simple,
    Good,
    Beautiful,
    Fantastic,
}

/// <summary>
/// The band of a citizen's quality roll (C_RoleDataEx.CalCitizenQuility); 0 is the best and shows
/// the "S" icon.
/// </summary>
public enum ENUM_CitizenQuility
{
    ENUM_CitizenQuility_Special = 0,
    ENUM_CitizenQuility_Good = 1,
    ENUM_CitizenQuility_Normal = 2,
    ENUM_CitizenQuility_Bad = 3,
}

/// <summary>
/// The iType of a combat history sync: 1 a record of one's attacks, 2 of the attacks suffered.
/// </summary>
public enum CombatHistoryType
{
    Atk = 1,
    Def = 2,
}

/// <summary>
/// A combat history's bonusTmpID: negative means no bonus left to claim.
/// </summary>
public enum CombatBonusMethod_Type
{
    Uninitialized = -1,
}

public enum ENUM_Define_Size
{
    // Combat history records kept per account and side.
    MaxCombatHistories = 30,
}

/// <summary>
/// The last slot of god powers a role holds (positions 0 to 4); create orders run from 1 to it.
/// </summary>
public enum ENUM_GodPower
{
    ENUM_GodPower_Amount = (int)ENUM_GodPowerID.MAX_GOD_POWER_NUM,
}

/// <summary>
/// Mail attachment state: a mail the server sends unopened is marked new and listed as unread; 1
/// is a claimable attachment.
/// </summary>
public enum ENUM_MailAttachState
{
    ENUM_AttachState_NotOpen = 0,
    ENUM_AttachState_New = 1,
}

/// <summary>
/// The coin kinds that fly out of the combat summary's treasure box.
/// </summary>
public enum eTreasureBoxResourceType
{
    Gold = 0,
    SP = 1,
}

/// <summary>
/// The goods entry the item mall opens on when a menu sends the player to buy.
/// </summary>
public enum ENUM_MenuType
{
    ENUM_MenuType_Barrack = 1,
}

/// <summary>
/// Language table ids of the combat screens; those not written out elsewhere in the code take the
/// free ids of their blocks.
/// </summary>
public enum LanguageID
{
    STR_BARRACK_MERCENARY_CAPTION = 3503,
    STR_FB_SYNC_FAIL = 1824,
    STR_USER_NOT_FOUND_OR_FB_NOT_SYNCED = 1822,
    STR_TITLE_POPUP_CONFIRM_END_BATTLE = 5002,
    STR_POPUP_CONFIRM_END_BATTLE = 5003,
    STR_SAND_TROOP_LIST_CAPTION = 5104,
    STR_TOTALSANDTROOPS_TEXT = 5105,
    STR_TAIL_END = 5106,
    STR_PVP_RANK_UPGRADE = 5112,
}

/// <summary>
/// Sound table ids (Sound.txt GUIDs).
/// </summary>
public enum S_SourceID
{
    BGM_COMBAT1 = 10012,
    BGM_WIN = 10023,
    FX_GOLD_ICON = 20030,
    FX_SOUL_ICON = 20031,
    BGM_ACTORPOWERUP = 20100,
}

/// <summary>
/// Language table ids of the account e-mail chooser.
/// </summary>
public enum EGameStr
{
    ChooseEmail_1 = 1828,
    ChooseEmail_2 = 1829,
}

/// <summary>
/// User guide flags the barrack checks.
/// </summary>
public class UserGuideData
{
    public enum Type
    {
        OpenBarrack = ENUM_UserGuideFlag.ENUM_UserGuideFlag_BarrackAssign,
        GoSellCitizen = 8,
    }
}

/// <summary>
/// The guides after the first summoned citizen: the flags that mark them played, and the guides
/// shown.
/// </summary>
public static class UserGuideFirstCitizen
{
    public static class UserGuideType
    {
        public const int AfterSummonSoulCheck = (int)ENUM_UserGuideFlag.ENUM_UserGuideFlag_FirstGacha_SP_Check;
        public const int AfterSummonDiamondCheck = (int)ENUM_UserGuideFlag.ENUM_UserGuideFlag_FirstGacha_IM_Check;
        public const int AfterSummonSoul = 110;
        public const int AfterSummonDiamond = 120;
    }
}
