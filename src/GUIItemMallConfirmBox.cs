/*
 * Confirmation popup for item-mall purchases. A caller sets the title and message, registers OK
 * and exit handlers, then opens the box through CustomOpen, which also records the currency and
 * price. Each handler is added both to a button's click event and to a matching store event, so
 * the Clear methods can later unsubscribe exactly what was added. OK closes through Close, which
 * resets the texts and drops every stored handler. Exit, cancel and Backspace clear the exit and
 * cancel handlers and close through CloseEX.
 */
using UnityEngine;

[Prefab("Prefabs/HUD/Menu/ItemMallConfirmBox")]
public class GUIItemMallConfirmBox : Singleton<GUIItemMallConfirmBox>
{
    public tk2dUIItem m_ExitButton;
    public TextMesh m_TitleText;
    public SmartTextMesh m_MessageText;
    public tk2dUIItem m_OKButton;
    public tk2dTextMesh m_PriceText;
    public TextMesh m_ButtonTitle;
    public tk2dSprite m_GoldIcon;
    public tk2dSprite m_SPIcon;
    public tk2dSprite m_ItemMallPointIcon;

    public tk2dUIItem m_CancelButton;
    public TextMesh m_CancelButtonTitle;

    //幣種選單選到黑色遮罩所需物件
    public GameObject m_InputMaskCollider;
    public GameObject m_InputItemCollider;

    //玩家準備購買的貨幣類型
    public ENUM_MoneyType m_MoneyType { get; private set; }
    public int m_Price { get; private set; }


    /// <summary>
    /// The stores hold the same delegates as the buttons' click events, which gives the Clear
    /// methods a list of what to unsubscribe.
    /// </summary>
    public event System.Action<tk2dUIItem> m_OKActionStore;
    public event System.Action<tk2dUIItem> m_ExitActionStore;
    public event System.Action<tk2dUIItem> m_CancelActionStore;

    protected virtual void Awake()
    {
        // InitUI runs here and again on every Close, so each use starts with a blank title and
        // message.
        InitUI();
    }

    private void Start()
    {
        InitPos();
        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
        m_InputItemCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 10.0f);
        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());


        m_OKButton.OnClickUIItem += OnOKButtonClick;
        m_ExitButton.OnClickUIItem += OnExitButtonClick;
        // Cancel shares the Exit handler, so both close through CloseEX and clear the exit and
        // cancel stores.
        m_CancelButton.OnClickUIItem += OnExitButtonClick;
    }

    private void Update()
    {
    }

    /// <summary>
    /// 客制化要彈出的是什麼貨幣及所需價錢
    /// </summary>
    public void CustomOpen(bool bSmooth, ENUM_MoneyType moneyType, int price)
    {
        m_MoneyType = moneyType;
        m_Price = price;

        // bSmooth selects OpenEX, which also binds Backspace through GUIRoot. Open instead locks
        // map input and re-enables the buttons.
        if (bSmooth)
            this.OpenEX();
        else
            this.Open();

    }

    public override void OpenEX()
    {
        gameObject.SetActive(true);
        m_MessageText.ForceUpdate();
        base.OpenEX();
        Singleton<GUIRoot>.instance.AddOpenUI(this.gameObject, this.OnBackSpaceClose, UICloseCondition.Backspace);
    }

    public override void Open()
    {
        // The input lock added here and the GUIRoot entry added in OpenEX are released in Close.
        Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        m_OKButton.enabled = true;
        m_ExitButton.enabled = true;
        m_CancelButton.enabled = true;
        base.Open();
    }

    public override void Close()
    {
        // Besides closing, this re-enables the buttons and unsubscribes every handler added
        // through the Set methods from all three buttons.
        base.Close();
        m_OKButton.enabled = true;
        m_ExitButton.enabled = true;
        m_CancelButton.enabled = true;
        InitUI();
        ClearAllAction();
        Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        Singleton<GUIRoot>.instance.RemoveOpenUI(this.gameObject);
    }

    public override void CloseEX()
    {
        base.CloseEX();
        // The buttons are left disabled here; Open and Close enable them again.
        m_OKButton.enabled = false;
        m_ExitButton.enabled = false;
        m_CancelButton.enabled = false;
    }

    private void InitUI()
    {
        //預設值 避免沒輸入值而出現錯誤
        m_TitleText.text = "";
        m_MessageText.UnwrappedText = "";

        // The labels are reloaded from the string table on every InitUI call.
        m_ButtonTitle.text = GameDataDB.StrID(101);
        m_CancelButtonTitle.text = GameDataDB.StrID(102);
    }

    private void ClearExitAction()
    {
        // Each delegate in the invocation list is unsubscribed from the button and then from the
        // store, so the store ends up null. A handler added twice appears twice in the list and is
        // removed twice.
        if (m_ExitActionStore != null)
        {
            System.Collections.Generic.List<System.Delegate> list = new System.Collections.Generic.List<System.Delegate>();
            foreach (System.Delegate action in m_ExitActionStore.GetInvocationList())
            {
                m_ExitButton.OnClickUIItem -= action as System.Action<tk2dUIItem>;
                list.Add(action);
            }

            foreach (System.Delegate deleteAction in list)
            {
                m_ExitActionStore -= deleteAction as System.Action<tk2dUIItem>;
            }
        }
    }

    private void ClearCancelAction()
    {
        // Same two-step removal as ClearExitAction, applied to the cancel button.
        if (m_CancelActionStore != null)
        {
            System.Collections.Generic.List<System.Delegate> list = new System.Collections.Generic.List<System.Delegate>();
            foreach (System.Delegate action in m_CancelActionStore.GetInvocationList())
            {
                m_CancelButton.OnClickUIItem -= action as System.Action<tk2dUIItem>;
                list.Add(action);
            }

            foreach (System.Delegate deleteAction in list)
            {
                m_CancelActionStore -= deleteAction as System.Action<tk2dUIItem>;
            }
        }
    }

    private void ClearOKAction()
    {
        if (m_OKActionStore != null)
        {
            System.Collections.Generic.List<System.Delegate> list = new System.Collections.Generic.List<System.Delegate>();
            foreach (System.Delegate action in m_OKActionStore.GetInvocationList())
            {
                m_OKButton.OnClickUIItem -= action as System.Action<tk2dUIItem>;
                list.Add(action);
            }

            foreach (System.Delegate deleteAction in list)
            {
                m_OKActionStore -= deleteAction as System.Action<tk2dUIItem>;
            }
        }
    }

    /// <summary>
    /// Repeats the two-step removal for the OK, exit and cancel stores in turn.
    /// </summary>
    private void ClearAllAction()
    {
        if (m_OKActionStore != null)
        {
            System.Collections.Generic.List<System.Delegate> list = new System.Collections.Generic.List<System.Delegate>();
            foreach (System.Delegate action in m_OKActionStore.GetInvocationList())
            {
                m_OKButton.OnClickUIItem -= action as System.Action<tk2dUIItem>;
                list.Add(action);
            }

            foreach (System.Delegate deleteAction in list)
            {
                m_OKActionStore -= deleteAction as System.Action<tk2dUIItem>;
            }
        }

        if (m_ExitActionStore != null)
        {
            System.Collections.Generic.List<System.Delegate> list = new System.Collections.Generic.List<System.Delegate>();
            foreach (System.Delegate action in m_ExitActionStore.GetInvocationList())
            {
                m_ExitButton.OnClickUIItem -= action as System.Action<tk2dUIItem>;
                list.Add(action);
            }

            foreach (System.Delegate deleteAction in list)
            {
                m_ExitActionStore -= deleteAction as System.Action<tk2dUIItem>;
            }
        }

        if (m_CancelActionStore != null)
        {
            System.Collections.Generic.List<System.Delegate> list = new System.Collections.Generic.List<System.Delegate>();
            foreach (System.Delegate action in m_CancelActionStore.GetInvocationList())
            {
                m_CancelButton.OnClickUIItem -= action as System.Action<tk2dUIItem>;
                list.Add(action);
            }

            foreach (System.Delegate deleteAction in list)
            {
                m_CancelActionStore -= deleteAction as System.Action<tk2dUIItem>;
            }
        }
    }

    public void SetTitle(string title)
    {
        // The title is word-wrapped with a limit argument of 24, and then the shadow text
        // component is refreshed to match the new string.
        m_TitleText.text = TextMeshHelper.WarpWord(title, 24);
        m_TitleText.GetComponent<MitShadowText>().UpdateFont();

    }

    public void SetMessage(string message)
    {
        m_MessageText.UnwrappedText = message;
        m_MessageText.NeedsLayout = true;
    }

    private void OnOKButtonClick(tk2dUIItem uiItem)
    {
        // OK takes the full Close path, which releases the input lock and the GUIRoot entry.
        ClearOKAction();
        Close();
    }

    public void SetOKButtonOnClick(System.Action<tk2dUIItem> action)
    {
        m_OKButton.OnClickUIItem += action;
        m_OKActionStore += action;
    }

    private void OnExitButtonClick(tk2dUIItem uiItem)
    {
        // Both stores are cleared because SetExitButtonOnClick puts each action on both the exit
        // and the cancel button.
        ClearExitAction();
        ClearCancelAction();
        CloseEX();
    }

    private void OnBackSpaceClose()
    {
        // Delegates are immutable, so this copy still holds the exit handlers after
        // OnExitButtonClick empties the store. They are then run with the exit button as the
        // argument. For example, with one handler H registered, Backspace closes the box and calls
        // H(m_ExitButton) once.
        System.Action<tk2dUIItem> exitAction = m_ExitActionStore;
        OnExitButtonClick(null);
        if (exitAction != null)
            exitAction(m_ExitButton);
    }

    public void SetExitButtonOnClick(System.Action<tk2dUIItem> action)
    {
        m_ExitButton.OnClickUIItem += action;
        m_ExitActionStore += action;

        m_CancelButton.OnClickUIItem += action;
        m_CancelActionStore += action;
    }
}
