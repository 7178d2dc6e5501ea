/*
 * Runs an in-app purchase from item template to server-side receipt check. DoPayment validates the
 * template and packaging flags, then DoIAPPurchase picks the store-specific product ID and starts
 * the purchase through IAPSystem with three result callbacks. On success the receipt is saved into
 * persisted game system data before the web server is asked to validate it, and CB_ServerCheckDone
 * either resends the saved Google Play check or reports success. m_TmpID marks an open order (zero
 * or more) from DoPayment until a result callback resets it to -1. m_IAPOrderID ties the analytics
 * charge request to its later success report.
 */
using UnityEngine;
using Unibill;
using System;
using System.Collections.Generic;
using Unibill.Impl;
using LitJson;

public class ItemmallSystem
{
    /// <summary>
    /// Created when the store purchase starts, reported as the charge request, reported again on a
    /// successful server check and only then cleared, so it survives failed checks and resends.
    /// </summary>
    private string m_IAPOrderID = "";
    /// <summary>
    /// Template ID of the order in progress; -1 means none. CB_PurchaseFailed, CB_PurchaseCancelled
    /// and CB_ServerCheckDone reset it, and CB_PurchaseSuccess copies it into the saved receipt
    /// record.
    /// </summary>
    private int m_TmpID = -1;

    //-------------------
    // 請求購買物品
    public void DoPayment(ENUM_PaymentType emPaymentType, int tmpID)
    {
        // An unknown template ID shows the generic error box and starts nothing.
        S_ItemMall_Tmp itemTmp = GameDataDB.ItemMallDB.GetData(tmpID);
        if (itemTmp == null)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
            return;
        }
        S_PackingInfo nowPacking = PackingInfoMgr.GetNowPackingInfo();

        // Only the Normal payment type reaches the store; every other type just shows the error
        // box.
        if (emPaymentType == ENUM_PaymentType.Normal)
        {
            // The current packaging must enable at least one store, Google Play or iTunes, before
            // a purchase is attempted.
            if (nowPacking.bGooglePlay == false && nowPacking.biTuneStore == false)
            {
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);

                return;
            }
            // Set before the store call so CB_PurchaseSuccess can attach the template ID to the
            // receipt and CheckIfMakingOrder reports an open order.
            m_TmpID = tmpID;

            UnityEngine.Debug.LogWarning("DoPayment - itemTmpGUID:" + itemTmp.GetGUID());
            DoIAPPurchase(itemTmp);
        }
        else
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
        }
    }

    // 初始化IAP
    public void InitIAP()
    {
        IAPSystem.Init(null);
    }

    // 確認IAP是否Init成功
    public bool IsIAPInit()
    {
        return IAPSystem.IsInitSuccess();
    }

    //------------------------------
    // Unibill IAP 購買
    private void DoIAPPurchase(S_ItemMall_Tmp itemTmp)
    {
        // IAP沒有初始化
        if (IsIAPInit() == false)
        {
            // Without a successful IAPSystem init no store call is made.
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
            return;
        }

        // 商城中此次購買的項目
        string itemID = "";
        string streamName = "";
        // The billing platform decides which product ID column of the template is used and the
        // stream name reported to analytics.
        BillingPlatform pFormType = IAPSystem.GetBillingPlatform();

        switch (pFormType)
        {
            case BillingPlatform.GooglePlay:
            // The editor shares the Google Play branch, so editor runs use GooglePlayID as the
            // product ID.
            case BillingPlatform.UnityEditor:
                itemID = itemTmp.GooglePlayID;
                streamName = "GooglePlay";
                UnityEngine.Debug.LogWarning("DoIAPPurchase - Platform GooglePlay");
                break;
            case BillingPlatform.AppleAppStore:
                itemID = itemTmp.IOSID;
                streamName = "AppStore";
                break;
            // Any platform other than Google Play, the editor or the Apple App Store is rejected
            // with the error box.
            default:
                Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
                return;
        }
        // An empty product ID in the template means the item has no entry for this store.
        if (itemID.Length <= 0)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
            return;
        }

        // The product must also be known to IAPSystem, otherwise no purchase is requested.
        PurchasableItem item = IAPSystem.GetPurchasableItem(itemID);
        if (item == null)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
            return;
        }

        // The outcome arrives later through one of the three callbacks; the steps below run as
        // soon as this call returns.
        IAPSystem.DoPurchase(itemID, CB_PurchaseSuccess, CB_PurchaseFailed, CB_PurchaseCancelled);

        //-------
        // TalkingData的購買要求
        m_IAPOrderID = GetOrderID();
        // Price and currency are read from Unibiller for the analytics report, using the same
        // product ID.
        PurchasableItem productInfo = Unibiller.GetPurchasableItemById(itemID);
        // The charge request is reported with the new order ID, the local price as a double, the
        // template's Count and the stream name chosen above.
        Project2App.instance.m_TalkingDataManager.OnChargeRequest(m_IAPOrderID, itemID, (double)productInfo.priceInLocalCurrency, productInfo.isoCurrencySymbol, itemTmp.Count, streamName);

        // 顯示等待server訊息
        Singleton<GUIWaitServerResponse>.instance.Show();

        UnityEngine.Debug.LogWarning("ItemmallSystem , DoIAPPurchase - End");
    }

    /// <summary>
    /// Builds the order ID by appending the Ticks of corrected UTC time to the role database ID;
    /// for example role 1234 at 636000000000000000 ticks gives "1234636000000000000000".
    /// </summary>
    private string GetOrderID()
    {
        // 時間
        DateTime tNow = DateTime.UtcNow + Project2App.instance.CorrectionTime;

        // 訂單ID = "角色ID" + Ticks
        string orderId = Project2App.instance.roleSystem.GetRoleData().roleDBID.ToString() + tNow.Ticks.ToString();
        return orderId;
    }


    // 購買成功，進行Server查驗 
    private void CB_PurchaseSuccess(string ID, string Receipt, object pReceiptInfo)
    {
        // Receives the store product ID and the raw receipt string, plus a parsed receipt object
        // that the Google Play branch requires.
        UnityEngine.Debug.LogWarning("ItemmallSystem , CB_PurchaseSuccess - ID:" + ID);

        // Purchase analytics (Facebook and AppsFlyer) are sent only outside the develop game
        // version; the server check below runs in every version.
        if (Project2App.instance.GameVersion != ENUM_GameVersion.ENUM_GameVersion_Develop)
        {
            var itemInfo = Unibiller.GetPurchasableItemById(ID);

            var parameters = new Dictionary<string, object>();
            parameters["IAPID"] = ID;
            // The Facebook purchase event carries the local price as a float and the product ID
            // under the IAPID parameter.
            Facebook.Unity.FB.LogPurchase((float)itemInfo.priceInLocalCurrency, itemInfo.isoCurrencySymbol, parameters);

            //送出appsFlyer購買事件
            GameAppsFlyerManager.Instance.TrackIapUseRichEvent(ID, (double)itemInfo.priceInLocalCurrency);
            //--------
            Debug.Log(string.Format("------------- 購買商品成功 : ID = {0} , 價錢 = {1} ", ID, (double)itemInfo.priceInLocalCurrency));
        }
        // Server進行ID查驗
        UnityEngine.Debug.LogWarning("Server驗証加值ID[" + ID + "] Receipt[" + Receipt + "]");

        // 取得目前使用的IAP STORE類別
        BillingPlatform pFormType = IAPSystem.GetBillingPlatform();
        // The platform is read again here to choose the saved record and the validation endpoint.
        switch (pFormType)
        {
            case BillingPlatform.GooglePlay:
                {
                    // A missing receipt object, or one that is not a Google Play receipt, shows
                    // the error box and returns before anything is saved or sent.
                    if (pReceiptInfo == null)
                    {
                        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
                        return;
                    }

                    PurchaseReceipt_GooglePlay receiptInfo = pReceiptInfo as PurchaseReceipt_GooglePlay;
                    if (receiptInfo == null)
                    {
                        Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1454), GameDataDB.StrID(1453), ENUM_MessageBoxType.OK);
                        return;
                    }
                    //-----------
                    // 存檔下來
                    ServerCheckDataGoogle data = Project2App.instance.m_GameDataManager.m_GameSystemData.IAP_CheckDataGoogle;
                    // The record is filled and saved before the network request; a non-empty
                    // accountId is what later marks this Google Play check as still pending for
                    // ServerCheckRedo.
                    data.accountId = Project2App.instance.roleSystem.GetAccountName();
                    data.orderId = receiptInfo.orderId;
                    data.packageName = receiptInfo.packageName;
                    data.productID = receiptInfo.productId;
                    data.token = receiptInfo.purchaseToken;
                    data.purchaseTime = receiptInfo.purchaseTime;
                    data.roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
                    data.tmpID = m_TmpID;
                    data.receipt = Receipt;
                    // Persisting first means the receipt survives a failed or interrupted check
                    // and can be resent.
                    Project2App.instance.m_GameDataManager.SaveData();

                    Debug.LogError(string.Format("CB_PurchaseSuccess - account:{0}, roleID:{1}, tmpID:{2}, receipt:{3}", data.accountId, data.roleDBID, data.tmpID, data.receipt));
                    // Only account, role, template ID and raw receipt are sent; the other saved
                    // receipt fields stay in the stored record.
                    ServerCheck_ForGooglePlay2(Project2App.instance.roleSystem.GetAccountName(), Project2App.instance.roleSystem.GetRoleData().roleDBID, m_TmpID, Receipt);
                    
                }
                break;
            case BillingPlatform.AppleAppStore:
                {
                    // The Apple record is saved too, but ServerCheckRedo reads only the Google
                    // Play record, so a failed App Store check is not resent from here.
                    ServerCheckDataApple data = Project2App.instance.m_GameDataManager.m_GameSystemData.IAP_CheckDataApple;
                    data.accountId = Project2App.instance.roleSystem.GetAccountName();
                    data.productID = ID;
                    data.receipt = Receipt;
                    data.roleDBID = Project2App.instance.roleSystem.GetRoleData().roleDBID;
                    data.tmpID = m_TmpID;

                    Project2App.instance.m_GameDataManager.SaveData();
                    ServerCheck_ForAppStore(Project2App.instance.roleSystem.GetAccountName(), ID, Receipt, Project2App.instance.roleSystem.GetRoleData().roleDBID, m_TmpID);
                }
                break;
            // Other platforms only log a warning; no server check runs, so CB_ServerCheckDone is
            // not reached from this call.
            default:
                {
                    Debug.LogWarning("沒有針對[" + IAPSystem.GetBillingPlatform() + "]設定Server查驗方式");
                }
                break;
        }
    }

    // 向Web Server 進行 Google商城的驗証
    public void ServerCheck_ForGooglePlay(string accountId, string orderId, string packageName, string productID, string token, long purchaseTime, int roleDBID, int tmpID)
    {
        // Every receipt field travels in the query string, and the relative path is handed to
        // LoadDataFromWebServer with an empty post field name and value.
        string url = string.Format("/checkpurchase/checkpurchase_googleplay.php?accountId={0}&orderId={1}&packageName={2}&productId={3}&token={4}&purchaseTime={5}&roleDBID={6}&tmpID={7}&gameServerIP={8}",
            accountId, orderId, packageName, productID, token, purchaseTime, roleDBID, tmpID, Project2App.instance.serverSevice.GetGameClient().GetGameServerIP());
        Debug.Log("通知驗証 URL:" + url);
        Project2App.instance.LoadDataFromWebServer(url, "", "", CB_ServerCheckDone);
    }

    /// <summary>
    /// Unlike the older variant, the receipt is posted as a field named receipt instead of in the
    /// URL, and the area version from the APK config is added.
    /// </summary>
    public void ServerCheck_ForGooglePlay2(string accountId, int roleDBID, int tmpID, string receipt)
    {
        string url = string.Format("/checkpurchase/checkpurchase_googleplayNew.php?accountId={0}&roleDBID={1}&tmpID={2}&gameServerIP={3}&areaVerson={4}",
            accountId, roleDBID, tmpID, Project2App.instance.serverSevice.GetGameClient().GetGameServerIP(), MitApkConfig.GetHolder().GetOwnAreaVerson());
        UnityEngine.Debug.LogWarning("ItemmallSystem , ServerCheck_ForGooglePlay2 - URL:"+url);
        Project2App.instance.LoadDataFromWebServer(url, "receipt", receipt, CB_ServerCheckDone);
    }

    // 向Web Server 進行 AppStore商城的驗証
    public void ServerCheck_ForAppStore(string accountId, string productID, string purchase_info, int roleDBID, int tmpID)
    {
        // The App Store receipt is posted under the field name purchase_info; product ID, role,
        // template ID and game server IP go in the query string.
        string url = string.Format("/checkpurchase/checkpurchase_appstore.php?accountId={0}&productId={1}&roleDBID={2}&tmpID={3}&gameServerIP={4}",
            accountId, productID, roleDBID, tmpID, Project2App.instance.serverSevice.GetGameClient().GetGameServerIP());
        Debug.Log("通知驗証 URL:" + url);
        Project2App.instance.LoadDataFromWebServer(url, "purchase_info", purchase_info, CB_ServerCheckDone);
    }

    // Server查驗結果
    public void CB_ServerCheckDone(bool bSuccess, string Text)
    {
        // Shared result handler for all three server check calls, including resends from
        // ServerCheckRedo.
        string message = string.Format("Check結果 bSuccess[{0}] Text:\n{1}", bSuccess, Text);
        UnityEngine.Debug.LogWarning("ItemmallSystem , CB_ServerCheckDone - Msg:" + message);

        // The order is closed whatever the result, so CheckIfMakingOrder returns false from here
        // on.
        m_TmpID = -1;

        // 關閉等待Server回應
        Singleton<GUIWaitServerResponse>.instance.CloseEX();


        // On failure the saved Google Play record is resent if its accountId is still set, and
        // m_IAPOrderID is kept for the eventual success report.
        if (bSuccess == false)
        {
            ServerCheckRedo();
            return;
        }

        // 紀錄成功的購買
        Project2App.instance.m_TalkingDataManager.OnChargeSuccess(m_IAPOrderID);
        m_IAPOrderID = "";


        // When the response text lacks the substring successandfinish, message box 1447/1446 is
        // shown; when it contains it, no box appears.
        if (Text.IndexOf("successandfinish") < 0)
        {
            //-----------
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(1447), GameDataDB.StrID(1446), ENUM_MessageBoxType.OK);
        }

        // Clearing the Google Play accountId marks the pending check as done so ServerCheckRedo
        // stops resending; this also runs after an App Store check.
        Project2App.instance.m_GameDataManager.m_GameSystemData.IAP_CheckDataGoogle.accountId = ""; // 說明購買完成
        Project2App.instance.m_GameDataManager.SaveData();
    }


    // 購買失敗
    private void CB_PurchaseFailed(string ID, UnibillError[] Errors)
    {
        // A failed store purchase ends the order without any server check or analytics report.
        m_TmpID = -1;
        // 關閉等待Server回應
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    // 購買取消
    private void CB_PurchaseCancelled(string ID)
    {
        // A cancelled purchase is handled the same way as a failure.
        m_TmpID = -1;
        // 關閉等待Server回應
        Singleton<GUIWaitServerResponse>.instance.CloseEX();
    }

    //重送購買驗證
    public void ServerCheckRedo()
    {
        // Resends the persisted Google Play check only while its accountId is non-empty, and shows
        // the wait dialog again, which CB_ServerCheckDone closes.
        ServerCheckDataGoogle data = Project2App.instance.m_GameDataManager.m_GameSystemData.IAP_CheckDataGoogle;
        if (!string.IsNullOrEmpty(data.accountId))
        {
            Debug.LogError(string.Format("ServerCheckRedo - account:{0}, roleID:{1}, tmpID:{2}, receipt:{3}", data.accountId, data.roleDBID, data.tmpID, data.receipt));

            ServerCheck_ForGooglePlay2(data.accountId, data.roleDBID, data.tmpID, data.receipt);

            // 顯示等待server訊息
            Singleton<GUIWaitServerResponse>.instance.Show();

        }

    }

    //找找是不是背景購買過程當中
    public bool CheckIfMakingOrder()
    {
        // True between DoPayment and one of the callbacks that reset m_TmpID to -1.
        if (m_TmpID >= 0)
        {
            return true;
        }
        return false;
    }
}
