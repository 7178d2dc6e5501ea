/*
 * Wraps the Unibiller billing library behind static calls. Init builds a product list from the
 * item mall table, starts the biller and records whether setup succeeded. DoPurchase starts a
 * purchase and routes the library's completion and failure events to the callbacks given with the
 * latest call. On success the receipt is passed on raw and, on the GooglePlay platform, also
 * parsed into PurchaseReceipt_GooglePlay. The other classes hold receipt and check data, and
 * PurchaseReceipt_AppStore parses semicolon-separated quoted pairs by hand.
 */
using UnityEngine;

public static class IAPSystem
{
    /// <summary>
    /// Stays false until onInitialised reports a result other than CRITICAL_ERROR.
    /// </summary>
    static private bool m_InitSuccess = false;

    /// <summary>
    /// Ensures DoPurchase subscribes to the library's purchase events only once.
    /// </summary>
    static private bool m_bCallbackSet = false;
    static private IAPSystemMsgCallback m_MsgCB = null;
    static PurchaseSuccessCallback m_SuccessCB = null;
    static PurchaseFailedCallback m_FailedCB = null;
    static PurchaseCancelledCallback m_CancelledCB = null;

    static public void Init( IAPSystemMsgCallback pMsgCB )
    {
        m_MsgCB = pMsgCB;
        // The readiness handler is attached before Initialise is called, so it is in place when
        // the biller reports its state.
        Unibiller.onBillerReady += onInitialised;
        Unibiller.Initialise( GetRuntimeProducts() );

        string strVersion = Project2App.instance.GameVersion.ToString();
    }

    static private void onInitialised(UnibillState result)
    {
        ShowMsg("onInitialised:" + result);

        if (result == UnibillState.CRITICAL_ERROR)
        {
            m_InitSuccess = false;
        }
        else
        {
            m_InitSuccess = true;
        }
    }
    //GetRuntimeProducts
    static private System.Collections.Generic.List<Unibill.ProductDefinition> GetRuntimeProducts()
    {
        // Stays null, and is returned as null, unless at least one mall item passes the filter
        // below.
        System.Collections.Generic.List<Unibill.ProductDefinition> products = null;

        System.Collections.Generic.List<S_ItemMall_Tmp> ItemMallList = new System.Collections.Generic.List<S_ItemMall_Tmp>();
        S_ItemMall_Tmp ItemMall;
        int iItemMallCount;
        iItemMallCount = GameDataDB.ItemMallDB.GetDataSize();
        GameDataDB.ItemMallDB.ResetByOrder();
        for (int i = 0; i < iItemMallCount; i++)
        {
            ItemMall = GameDataDB.ItemMallDB.GetDataByOrder();
            // A shop item is offered to the store only if its GUID is between 0 and 99, it is
            // shown, and its service type is 0 (a plain gem purchase). Every such item is registered as consumable under
            // its GooglePlayID.
            if (ItemMall.GUID >= 0 && ItemMall.GUID <= 99 && ItemMall.Show != 0 && ItemMall.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_NULL)
            {
                ItemMallList.Add(ItemMall);
            }
        }

        if (ItemMallList.Count > 0)
        {
            // Products keep the filtered table order, and each is keyed by the item's
            // GooglePlayID.
            products = new System.Collections.Generic.List<Unibill.ProductDefinition>();
            for (int index = 0; index < ItemMallList.Count; index++)
            {
                //取得商城項目
                ItemMall = ItemMallList[index];

                Unibill.ProductDefinition productID = null;

                productID = new Unibill.ProductDefinition(ItemMall.GooglePlayID, Unibill.PurchaseType.Consumable);

                products.Add(productID);
            }
        }

        return products;
    }

    static public bool IsInitSuccess()
    {
        return m_InitSuccess;
    }

    static public Unibill.Impl.BillingPlatform GetBillingPlatform()
    {
        return Unibiller.BillingPlatform;
    }

    static public PurchasableItem[] GetAllPurchasableItems()
    {
        return Unibiller.AllPurchasableItems;
    }

    static public PurchasableItem GetPurchasableItem( string ID )
    {
        return Unibiller.GetPurchasableItemById( ID );
    }

    static public void DoPurchase( string ID, PurchaseSuccessCallback pSuccessCB, PurchaseFailedCallback pFailedCB, PurchaseCancelledCallback pCancelledCB )
    {
        // Handlers are added once, so repeated purchases do not stack duplicate subscriptions. The
        // callbacks are replaced on every call, so an event from an earlier purchase reaches the
        // latest callbacks.
        if (m_bCallbackSet == false)
        {
            Unibiller.onPurchaseCompleteEvent += onPurchaseCompleteEvent;
            Unibiller.onPurchaseFailed += onPurchaseFailed;
            m_bCallbackSet = true;
        }
        m_SuccessCB = pSuccessCB;
        m_FailedCB = pFailedCB;
        m_CancelledCB = pCancelledCB;

        Unibiller.initiatePurchase( ID, "" );
        UnityEngine.Debug.LogWarning("IAPSystem , DoPurchase - ID:" + ID);
    }

    static private void onPurchaseCompleteEvent(Unibill.PurchaseEvent pPurchaseEvent)
    {
        PurchasableItem purchasedItem = pPurchaseEvent.PurchasedItem;

        string msg = string.Format("購買[{0}][{1}],成功:{2}", purchasedItem.Id, purchasedItem.name, pPurchaseEvent.Receipt);
        ShowMsg(msg);

        string strReceipt = pPurchaseEvent.Receipt;
        // Everything from the first '{' onward is treated as JSON. A receipt with no '{' is passed
        // through unchanged with a null parsed receipt.
        int index = strReceipt.IndexOf("{");

        if (index == -1)
        {
            if (m_SuccessCB != null)
            {
                m_SuccessCB(purchasedItem.Id, strReceipt, null);
            }
        }
        else
        {
            string strInfo = strReceipt.Substring(index);

            Unibill.Impl.BillingPlatform billingPlatform = IAPSystem.GetBillingPlatform();
            switch (billingPlatform)
            {
                case Unibill.Impl.BillingPlatform.GooglePlay:
                    // A GooglePlay receipt is a header whose json field holds another JSON
                    // document as a string. That inner string is parsed only when non-empty;
                    // otherwise null is passed along with the raw receipt.
                    PurchaseReceipt_GooglePlay_Header receiptHeader = LitJson.JsonMapper.ToObject<PurchaseReceipt_GooglePlay_Header>(strInfo);
                    PurchaseReceipt_GooglePlay receipt = null;

                    if (receiptHeader != null && receiptHeader.json.Length > 0)
                    {
                        receipt = LitJson.JsonMapper.ToObject<PurchaseReceipt_GooglePlay>(receiptHeader.json);
                    }

                    if (m_SuccessCB != null)
                    {
                        m_SuccessCB(purchasedItem.Id, strReceipt, receipt);
                    }
                    break;

                case Unibill.Impl.BillingPlatform.AppleAppStore:
                    if (m_SuccessCB != null)
                    {
                        // On AppleAppStore the third argument is an empty string rather than a
                        // parsed object.
                        m_SuccessCB(purchasedItem.Id, strReceipt, "");
                    }
                    break;

                default:
                    if (m_SuccessCB != null)
                    {
                        m_SuccessCB(purchasedItem.Id, strReceipt, null);
                    }
                    break;
            }
        }
    }

    static private void onPurchaseFailed(Unibill.PurchaseFailedEvent e)
    {
        string msg = "";
        // Unibiller.Errors decides the path. When errors exist, the failed callback gets the error
        // array and a message box appears unless the reason is UserCancelled.
        UnibillError[] errors = Unibiller.Errors;

        if (errors.Length > 0)
        {
            if (m_FailedCB != null)
            {
                m_FailedCB(e.PurchasedItem.Id, errors);
            }

            // The message quotes only the last error in the array.
            msg = string.Format("購買[{0}][{1}]錯誤:{2}", e.PurchasedItem.Id, e.PurchasedItem.name, errors[errors.Length - 1]);

            Debug.LogError("Error reason:" + (int)e.Reason);
            if (e.Reason != Unibill.PurchaseFailureReason.UserCancelled)
            {
                Singleton<GUIMessageBox>.instance.Show(
                    GameDataDB.StrID(1449),
                    GameDataDB.StrID(1448),
                    ENUM_MessageBoxType.OK
                    );
            }
            
        }
        else
        {
            msg = string.Format("購買[{0}][{1}],失敗", e.PurchasedItem.Id, e.PurchasedItem.name);
        }

        // This runs on both paths. When errors exist, the failed callback therefore runs twice:
        // first with the errors, then with null.
        ShowMsg(msg, true);
        if (m_FailedCB != null)
        {
            m_FailedCB(e.PurchasedItem.Id, null);
        }
    }

    static private void onPurchaseCancelled(PurchasableItem purchasedItem)
    {
        // Reports the cancellation as a warning and then calls the cancel callback, if one is set,
        // with the item id.
        string msg = string.Format("取消[{0}][{1}]", purchasedItem.Id, purchasedItem.name);

        ShowMsg(msg, true);
        if (m_CancelledCB != null)
        {
            m_CancelledCB(purchasedItem.Id);
        }
    }

    static private void ShowMsg(string Msg, bool bWarning = false)
    {
        // Only the callback copy gets the "[Warning]" prefix. The Unity log below always receives
        // the plain text, at warning or normal level.
        if (m_MsgCB != null)
        {
            if (bWarning == true)
            {
                m_MsgCB("[Warning]" + Msg);
            }
            else
            {
                m_MsgCB(Msg);
            }
        }

        string strMsg = Msg;

        if (bWarning == true)
        {
            UnityEngine.Debug.LogWarning(strMsg);
        }
        else
        {
            UnityEngine.Debug.Log(strMsg);
        }
    }
}

/// <summary>
/// The outer GooglePlay receipt. LitJson fills these fields by matching JSON key names, and json
/// carries the inner purchase document as a string.
/// </summary>
public class PurchaseReceipt_GooglePlay_Header
{
    public string json;
    public string signature;
}

/// <summary>
/// The inner GooglePlay purchase, parsed by LitJson from the header's json string; field names must
/// match the JSON keys.
/// </summary>
public class PurchaseReceipt_GooglePlay
{
    public string orderId;
    public string packageName;
    public string productId;
    public long purchaseTime;
    public int purchaseState;
    public string purchaseToken;
}

public class PurchaseReceipt_AppStore
{
    public string signature;
    public string purchase_info;
    public string environment;
    public string pod;
    public string signing_status;

    public void ParseData( string ReceiveInfo )
    {
        // Empty input is replaced with the fixed sample string below, so parsing always has text
        // to work on.
        if (ReceiveInfo.Length <= 0)
        {
            //使用APPLE測試帳號沙盒模式；取得的字串如下
            ReceiveInfo = "{\"signature\" = \"Ai0N0Khs9CfIznONzSGTOvQ==\"; \"purchase-info\" = \"ewoJIm9yQiOwp9\"; \"environment\" = \"Sandbox\"; \"pod\" = \"100\"; \"signing-status\" = \"0\"; }";
        }
        // Drops the first and last characters (the braces) and splits on ';' into one name = value
        // segment each. The piece after the final ';' contains no quote, and AddField skips it.
        ReceiveInfo = ReceiveInfo.Substring( 1, ReceiveInfo.Length - 2 );
        string[] Infos = ReceiveInfo.Split( ';' );
        System.Collections.Generic.Dictionary<string, string> Fields = new System.Collections.Generic.Dictionary<string, string>();

        for (int index = 0; index < Infos.Length ; index++)
        {
            AddField( Infos[index], Fields );
        }

        // Keys are hyphenated in the text but stored in underscore fields. A missing key yields an
        // empty string.
        signature = GetFieldValue( "signature" , Fields);
        purchase_info = GetFieldValue("purchase-info", Fields);
        environment = GetFieldValue("environment", Fields);
        pod = GetFieldValue("pod", Fields);
        signing_status = GetFieldValue("signing-status", Fields);
    }

    private void AddField( string FieldStr, System.Collections.Generic.Dictionary<string, string> Fields )
    {
        string strFieldName = "";
        string strFieldValue = "";
       
        int iIndex = 0;
        int iIndex_2 = 0;
                
        // Reads quoted tokens in order: the first becomes the name and the second the value.
        // Example: for "a" = "b" the quotes sit at 0 and 2, giving name a; the next pair at 6 and
        // 8 gives value b. A segment without any quote is ignored.
        iIndex = FieldStr.IndexOf("\"");
        if (iIndex < 0)
        {
            return;
        }

        // The loop is capped at 100 passes. It normally stops after reading the value, or when a
        // closing quote is missing.
        for (int i = 0; i < 100 ; i++)
        {
            iIndex_2 = FieldStr.IndexOf("\"", iIndex + 1);
            if (iIndex_2 < 0)
            {
                break;
            }
            string strField = FieldStr.Substring( iIndex + 1, iIndex_2 - iIndex -1);
            // An empty quoted name leaves strFieldName empty, so the next token is taken as the
            // name instead.
            if (strFieldName.Length == 0)
            {
                strFieldName = strField;
            }
            else if (strFieldValue.Length == 0)
            {
                strFieldValue = strField;
                break;
            }
            else
            {
                //找到名稱與資料欄位 離開迴圈;
                break;
            }
            iIndex = FieldStr.IndexOf("\"", iIndex_2 + 1);
            if (iIndex < 0)
            {
                break;
            }
        }
        // The first occurrence of a name wins. An unterminated quote stores an empty name with an
        // empty value.
        if (!Fields.ContainsKey( strFieldName ))
        {
            Fields.Add( strFieldName, strFieldValue);
        }
    }

    /// <summary>
    /// Returns an empty string rather than throwing when the name is absent.
    /// </summary>
    private string GetFieldValue(string FieldName, System.Collections.Generic.Dictionary<string, string> Fields)
    {
        string Value = "";
        if (Fields.ContainsKey(FieldName))
        {
            Value = Fields[FieldName];
        }
        return Value;
    }
}

/// <summary>
/// Purchase details with the role and template ids. The constructor sets only accountId, to an
/// empty string; the other strings start as null.
/// </summary>
public class ServerCheckDataGoogle
{
    public int roleDBID;
    public int tmpID;
    public string accountId;
    public string productID;
    public string receipt;
    public string orderId;
    public string packageName;
    public string token;
    public long purchaseTime;

    public ServerCheckDataGoogle()
    {
        accountId = "";
    }
}

/// <summary>
/// The Apple counterpart, carrying the receipt text without order fields. Again only accountId
/// starts as an empty string.
/// </summary>
public class ServerCheckDataApple
{
    public int roleDBID;
    public int tmpID;
    public string accountId;
    public string productID;
    public string receipt;

    public ServerCheckDataApple()
    {
        accountId = "";
    }
}
