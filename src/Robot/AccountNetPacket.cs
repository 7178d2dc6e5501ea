using MsgPack;

namespace Robot
{
    // 登入主線所有回應的結果
    public enum ENUM_PlayerLogin_Result
    {
        /// <summary>
        /// Zero means no result yet; Success is 1 and the failures start at 10.
        /// </summary>
        ENUM_PlayerLogin_NULL = 0,		// 無
        ENUM_PlayerLogin_Success = 1,   // 登入成功
        ENUM_PlayerLogin_QueryError = 10,   // DB查詢登入資訊失敗
        ENUM_PlayerLogin_CreateAccountFail = 11,    // 建立寶殿帳號失敗
        ENUM_PlayerLogin_SIDPasswordNotExist = 12, // 寶殿帳號無密碼
        ENUM_PlayerLogin_SIDPasswordError = 13, // 寶殿帳號密碼錯誤
        ENUM_PlayerLogin_LoginTypeError = 14, // 寶殿登入類型錯誤
        ENUM_PlayerLogin_OpenIDNotExist = 15, // 平台OpenID不存在
        ENUM_PlayerLogin_WorldIDError = 16,	// 世界ID錯誤

        /// <summary>
        /// A duplicate login holds the account until the logout notice for the older session has
        /// been sent.
        /// </summary>
        ENUM_PlayerLogin_LoginDuplicate_AccountLock = 17,   // 等待送玩家登出通知,並Wait 

        // Failures 20..27: LoginState shows these with their code number (Failed up to Exit).
        ENUM_PlayerLogin_Failed = 20,           // 登入失敗
        ENUM_PlayerLogin_AlreadyLogin = 21,     // 已經登入
        ENUM_PlayerLogin_ErrorOption = 22,      // 選項錯誤
        ENUM_PlayerLogin_AccountNotUse = 23,    // 帳號停用
        ENUM_PlayerLogin_AccountOnGameServer = 24,  // 帳號仍在遊戲伺服器上
        ENUM_PlayerLogin_Systemdisable = 25,    // 系統關閉登入
        ENUM_PlayerLogin_ExpendBillionFail = 26,    // 扣款失敗
        ENUM_PlayerLogin_Exit = 27,             // 離開
        //------------------ 200 以下會回應給Center Server 玩家登入結果--------------------

        // 送入Port前的Policy答覆
        ENUM_PlayerLogin_ServerShutdown = 100,  //  伺服器 Shutdown
        ENUM_PlayerLogin_LoginDuplicate_CliLock = 101,  // 使用者正在斷線中, 所以 Wait
        ENUM_PlayerLogin_LoginDuplicate_DBLock = 102,   // 使用者正在被踢下線中, 所以 Wait
        /// <summary>
        /// On this code the client should open a new port and ask for a new policy key before
        /// connecting again.
        /// </summary>
        ENUM_PlayerLogin_ConnectionsFull = 103, //  Port 已經無空間, 玩家應該選新建一個 port, 申請 Policy Key 連入遊戲伺服器

        // center資料庫Check
        ENUM_PlayerLogin_AccountNotExist = 104, //  玩家帳號不存在(進入註冊)
        ENUM_PlayerLogin_PasswordError = 105,   // 寶號密碼錯誤
        ENUM_PlayerLogin_Banned = 106,  //  玩家被封鎖
        ENUM_PlayerLogin_LoginLockEnable = 107, //  登入鎖打開

        /// <summary>
        /// The account is valid here, but the login still fails.
        /// </summary>
        ENUM_PlayerLogin_GetUCIDError = 200,    // 帳號正常, 但是UCID取得失敗
        ENUM_PlayerLogin_Max = 201              // 最多
    }

    // 找回帳號結果
    public enum ENUM_RetrieveAccount_Result
    {
        /// <summary>
        /// Zero means no result; failures start at 10, and 20 covers the retrieval step itself.
        /// </summary>
        ENUM_RetrieveAccount_NULL = 0,
        ENUM_RetrieveAccount_Success = 1,
        ENUM_RetrieveAccount_GetClientFail = 10,
        ENUM_RetrieveAccount_CheckFrequentlyFail = 11,
        ENUM_RetrieveAccount_OpenIDError = 12,
        ENUM_RetrieveAccount_TypeError = 13,
        ENUM_RetrieveAccount_RetrieveRoleInfoFail = 14,
        ENUM_RetrieveAccount_RetrieveFail = 20,
        ENUM_RetrieveAccount_Max = 21
    }

    // 性別
    public enum ENUM_SexType
    {
        /// <summary>
        /// Zero means unset; Max is one past the last valid value.
        /// </summary>
        ENUM_SexType_Null = 0,
        ENUM_SexType_Male = 1,
        ENUM_SexType_Female = 2,
        ENUM_SexType_Max = 3
    }
}
