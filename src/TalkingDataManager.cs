using System.Collections.Generic;
using UnityEngine;

public class TalkingDataManager : MonoBehaviour
{
    /// <summary>
    /// Stays null until SetAccount runs, so the account setters below do nothing before that.
    /// </summary>
    TDGAAccount m_Account;

    /// <summary>
    /// Gates every TalkingData call. It is set by StartTalkingData and never cleared, so a resume
    /// after a pause can restart the session.
    /// </summary>
    bool m_IsInit = false;

    void Awake()
    {
        Project2App.instance.m_TalkingDataManager = this;
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnDestroy()
    {
        EndTalkingData();
    }

    /// <summary>
    /// Pausing closes the TalkingData session. Resuming reopens it and sets the account again, but
    /// only once the app has finished initializing.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!m_IsInit)
            return;

        if (pauseStatus == true)
        {
            EndTalkingData();
        }
        else
        {
            if (Project2App.instance.InitializeOK)
            {
                StartTalkingData();

                // The account is set again on resume only when the role system exists; otherwise
                // the account setters stay inert until SetAccount is called.
                if (Project2App.instance.roleSystem != null)
                {
                    SetAccount(Project2App.instance.roleSystem.GetRoleData().accountData.accountName);
                }
            }
        }
    }

    /// <summary>
    /// If there is no packing info, this returns without setting m_IsInit, and every tracking
    /// method then stays a no-op.
    /// </summary>
    public void StartTalkingData()
    {
        S_PackingInfo nPackingInfo = PackingInfoMgr.GetNowPackingInfo();
        if (nPackingInfo == null)
            return;

        // Init
        // appId : YOUR_TALKINGDATA_APP_ID
        // channel : 視自己遊戲需求，建立通路ID。
        TalkingDataGA.OnStart(nPackingInfo.TalkingDataID, nPackingInfo.DistributionChannel);

        m_IsInit = true;

        ZalleNo.Log(MsgLv.ENUM_Plugin, "Start TalkingData.");
    }

    /// <summary>
    /// This does not reset m_IsInit, so OnApplicationPause keeps handling resume after a session
    /// has ended.
    /// </summary>
    private void EndTalkingData()
    {
        if (!m_IsInit)
            return;

        TalkingDataGA.OnEnd();

        ZalleNo.Log(MsgLv.ENUM_Plugin, "End TalkingData.");
    }

    /// <summary>
    /// 設置玩家帳號
    /// 說明：設置玩家帳號，便於帳號管理
    /// </summary>
    /// <param name="accountId"> 為最大長度為64的字元串，不能為空；如果是新玩家第一次登錄遊戲應設置用戶ID（可以為設備號，流水號等），老玩家再次登錄遊戲應設置用戶帳號（如郵箱地址等） </param>
    public void SetAccount(string accountId)
    {
        if (!m_IsInit)
            return;

        m_Account = TDGAAccount.SetAccount(accountId);
    }

    /// <summary>
    /// 設置用戶的帳號類型
    /// 說明：根據用戶第三方帳號註冊的平台，為用戶選擇註冊的帳號類型，目前支持以下類型
    /// </summary>
    /// <param name="accountType"> 匿名登錄 / 郵箱註冊 / 手機註冊 / QQ帳號 / 微博帳號 / 微信帳號 / 臉書帳號 / 其他帳號 </param>
    public void SetAccountType(AccountType accountType)
    {
        if (!m_IsInit)
            return;

        if (m_Account != null)
        {
            m_Account.SetAccountType(accountType);
        }

    }

    /// <summary>
    /// 設置玩家姓名
    /// 說明：設置玩家姓名， 便於帳號管理
    /// </summary>
    /// <param name="accountName"> 為最大長度為64的字元串 </param>
    public void SetAccountName(string accountName)
    {
        if (!m_IsInit)
            return;

        if (m_Account != null)
        {
            m_Account.SetAccountName(accountName);
        }

    }

    /// <summary>
    /// 設置用戶所在遊戲服的區服信息
    /// 權限：Public
    /// 說明：設置用戶所在遊戲服的區服(如微信分享等)統計
    /// </summary>
    /// <param name="gameServer"> 遊戲所分服務器的名稱，為String類型</param>
    public void SetGameServer(string gameServer)
    {
        if (!m_IsInit)
            return;

        if (m_Account != null)
        {
            m_Account.SetGameServer(gameServer);
        }
    }

    /// <summary>
    /// 設置玩家等級
    /// 權限：Public
    /// </summary>
    /// <param name="level"> 玩家等級信息 </param>
    public void SetLevel(int level)
    {
        if (!m_IsInit)
            return;

        if (m_Account != null)
        {
            m_Account.SetLevel(level);
        }
    }

    /// <summary>
    /// 充值請求
    /// 說明：分析渠道的現金購買。例如玩家使用帳戶內的資金購買虛擬幣
    /// </summary>
    /// <param name="orderId"> 標識一筆交易的id，不可為空，請確保傳入的orderId在項目的不同用戶間具有唯一性，否則數據統計會被覆蓋。</param>
    /// <param name="iapId"> 對應遊戲內物品數據表中的標識id。</param>
    /// <param name="currencyAmount"> 現金交易金額，負數表示退款。</param>
    /// <param name="currencyType"> 現金幣種，請使用標準的ISO 4217標準，如“CNY“美元“USD”；
    /// “CNY”人民幣使用說明請參考http://baike.baidu.com/view/80081.htm。</param>
    /// <param name="virtualCurrencyAmount"> 遊戲幣交易金額。</param>
    /// <param name="paymentType"> 支付類型，字符串類型，自定義，如微信。</param>
    public void OnChargeRequest(string orderId, string iapId, double currencyAmount, string currencyType,
        double virtualCurrencyAmount, string paymentType)
    {
        if (!m_IsInit)
            return;

        TDGAVirtualCurrency.OnChargeRequest(orderId, iapId, currencyAmount, currencyType,
            virtualCurrencyAmount, paymentType);
    }

    /// <summary>
    /// 充值成功
    /// </summary>
    /// <param name="orderId"> 標識一筆交易的id，不可為空，請確保傳入的orderId在項目的不同用戶間具有唯一性，否則數據統計會被覆蓋。</param>
    public void OnChargeSuccess(string orderId)
    {
        if (!m_IsInit)
            return;

        TDGAVirtualCurrency.OnChargeSuccess(orderId);
    }

    /// <summary>
    /// 統計遊戲幣渠道獎勵
    /// 說明：統計渠道活動或贈送的虛擬幣。
    /// </summary>
    /// <param name="virtualCurrencyAmount"> 虛擬幣數量。</param>
    /// <param name="reason"> 如系統獎勵、離線獎勵玩家獲取虛擬幣的原因，如系統獎勵等。</param>
    public void OnReward(double virtualCurrencyAmount, string reason)
    {
        if (!m_IsInit)
            return;

        TDGAVirtualCurrency.OnReward(virtualCurrencyAmount, reason);
    }

    /// <summary>
    /// 記錄玩家通過遊戲幣購買虛擬道具
    /// 說明：記錄玩家通過遊戲幣購買虛擬道具
    /// </summary>
    /// <param name="item"> 如強化石。</param>
    /// <param name="itemNumber"> 如123。</param>
    /// <param name="priceInVirtualCurrency"> 如45。</param>
    public void OnItemPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
        if (!m_IsInit)
            return;

        TDGAItem.OnPurchase(item, itemNumber, priceInVirtualCurrency);
    }

    /// <summary>
    /// 記錄玩家使用虛擬道具。
    /// </summary>
    /// <param name="item"> 如強化石。</param>
    /// <param name="itemNumber"> 如123。</param>
    public void OnItemUse(string item, int itemNumber)
    {
        if (!m_IsInit)
            return;

        TDGAItem.OnUse(item, itemNumber);
    }

    /// <summary>
    /// 記錄玩家進行關卡任務
    /// </summary>
    /// <param name="missionId"> 關卡的唯一id。 </param>
    public void OnMissionBegin(string missionId)
    {
        if (!m_IsInit)
            return;

        TDGAMission.OnBegin(missionId);
    }

    /// <summary>
    /// 記錄玩家完成關卡任務
    /// </summary>
    /// <param name="missionId"> 關卡的唯一id。 </param>
    public void OnMissionCompleted(string missionId)
    {
        if (!m_IsInit)
            return;

        TDGAMission.OnCompleted(missionId);
    }

    /// <summary>
    /// 記錄玩家任務失敗
    /// </summary>
    /// <param name="missionId"> 關卡的唯一id。 </param>
    /// <param name="cause"> 任務失敗的原因。 </param>
    public void OnMissionFailed(string missionId, string cause)
    {
        if (!m_IsInit)
            return;

        TDGAMission.OnFailed(missionId, cause);
    }

    public void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
        if (!m_IsInit)
            return;

        TalkingDataGA.OnEvent(actionId, parameters);
    }

    /// <summary>
    /// Reports the current castle level as a mission begin. For example, castle level 3 sends
    /// "Castle3".
    /// </summary>
    public void FirstLog()
    {
        if (!m_IsInit)
            return;
        OnMissionBegin("Castle" + Project2App.instance.roleSystem.GetRoleData().GetCastleLv().ToString());
    }
    public void CorrectData()
    {
        if (!m_IsInit)
            return;
        OnItemPurchase("2100", 1, -367633);
    }
}
