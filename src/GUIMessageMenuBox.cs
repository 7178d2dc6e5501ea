/*
 * Displays a mail in a scrollable modal box: caption, body text, an optional grid of reward items
 * cloned from a template, and an optional link button. Show decides whether the mail carries
 * rewards. SetupUI then fills in the texts and lays out the clones. It moves the divider line and
 * body text below them, places the link under the text and sets the scroll length. Open registers
 * the box with GUIRoot and, in MainState, locks map input. Close undoes both and destroys the
 * clones by the names SetupUI gave them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// One reward entry as passed to cUI_MessageRewardItem.SetData: gift type, id and amount.
/// </summary>
public class RewardItemData
{
    public ENUM_GiftType m_GiftType;
    public int m_GiftID;
    public int m_Amount;
}

[PrefabAttribute("Prefabs/HUD/Menu/MessageMenuBox")] //場景中的固定位置
public class GUIMessageMenuBox : Singleton<GUIMessageMenuBox>
{
    public tk2dUIItem m_CloseButton;
    public TextMesh m_CaptionText;
    public SmartTextMesh m_MessageText;
    public GameObject m_InputMaskCollider;
    public tk2dUIItem m_InputItemCollider;
    public GameObject m_MultiContent;
    public TextMesh m_MultiContentTitle;   
    public cUI_MessageRewardItem m_RewardItemRef;
    public tk2dSprite m_Line;
    public GameObject m_HyperlinkContent;
    public tk2dUIItem m_HyperlinkButton;
    public TextMesh m_HyperlinkButtonTitle;
    public tk2dUIScrollableArea m_ScrollableArea;   

    /// <summary>
    /// The body text's Y as placed in the prefab, read in Awake before any layout moves it, so
    /// text-only mails can put the text back.
    /// </summary>
    private float m_OriginalTextY;
    /// <summary>
    /// Clone count from the last reward layout. A text-only mail leaves it unchanged, and the null
    /// check in Close skips clones that are already destroyed.
    /// </summary>
    private int m_TotalItem;   
    /// <summary>
    /// Link of the mail on screen; it is empty when there is none, and then the link button does
    /// nothing.
    /// </summary>
    private string m_Hyperlink;


    public event System.Action<tk2dUIItem> m_OKActionStore;

    protected virtual void Awake()
    {
        m_OriginalTextY = m_MessageText.transform.localPosition.y;
        m_MultiContentTitle.text = GameDataDB.StrID(2107);
    }

    // Use this for initialization
    void Start()
    {
        this.InitPos();                
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_HyperlinkButton.OnClickUIItem += OnHyperlinkButtonClick;

        m_InputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1); 
        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI()); //將遮罩做成全螢幕點擊反映

        m_HyperlinkButtonTitle.text = GameDataDB.StrID(2211);
        m_HyperlinkButtonTitle.GetComponent<MitShadowText>().UpdateFont();
    }

    public override void OpenEX(float scaleTime)
    {
        base.OpenEX();        
        // Unlike GUIMessageBox, the tap area is enabled as soon as opening starts.
        m_InputItemCollider.enabled = true;
    }

    public override void OpenDone()
    {
        base.OpenDone();
        
    }

    public override void Open()
    {
        if (Project2App.instance.GetCurrentGameState().name == "MainState")
        {
            Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
        }
        m_InputMaskCollider.SetActive(true);
        GUIRoot.instance.AddOpenUI(this, UICloseCondition.Both);
        base.Open();
        
    }

    public override void Close()
    {
        base.Close();
        if (Project2App.instance.GetCurrentGameState().name == "MainState")
        {
            Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
        }
        GUIRoot.instance.RemoveOpenUI(this);
        // Clones are found by the same template name plus index used in SetupUI; Destroy removes
        // them at the end of the frame.
        for (int index = 0; index < m_TotalItem; index++)
        {
            string targetName = m_RewardItemRef.name + index;
            Transform target = m_MultiContent.transform.Find(targetName);
            if (target != null)
            {
                Destroy(target.gameObject);
            }
        }
    }    

    public override void CloseEX()
    {
        base.CloseEX();
        m_InputItemCollider.enabled = false;
    }

    public void Show(MailShowData mailShowData)
    {
        bool isOnlyString = true;

        // A gift box id other than -1, or any money type besides Priceless, means the mail carries
        // rewards.
        if (mailShowData.mailData.giftBoxID != -1 || mailShowData.mailData.moneyType != ENUM_MoneyType.ENUM_MoneyType_Priceless)
        {
            isOnlyString = false;
        }
        //補償IAP
        //就算有月卡或是黃金月卡的獲得也不顯示月卡的具體內容
        SetupUI(mailShowData, isOnlyString);
        OpenEX();
    }

    void SetupUI(MailShowData mailShowData, bool isOnlyString)
    {
        Vector3 newPos;
        Vector3 lastPos = m_RewardItemRef.transform.localPosition;
        // For reparation purchase mails, giftBoxID is looked up in the item mall table; a 15 or 30
        // time card product forces the text-only layout.
        if (mailShowData.mailData.mailType == ENUM_MailType.ENUM_MailType_Sys_ReparationIAP)
        {
            S_ItemMall_Tmp itemMallData = GameDataDB.ItemMallDB.GetData(mailShowData.mailData.giftBoxID);
            if (itemMallData != null)
            {
                if (itemMallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_15 ||
                    itemMallData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_IAP_TimeCard_30)
                {
                    isOnlyString = true;
                }
            }
            
        }

        if (isOnlyString)
        {
            newPos = m_MessageText.transform.localPosition;
            newPos.y = m_OriginalTextY;
            m_MessageText.transform.localPosition = newPos;
        }
        else
        {            
            // Passed by ref so GetRewardItemList can supply the template; a null result gives
            // citizenGUID -1.
            S_GiftBox_Tmp giftBoxTemplate = new S_GiftBox_Tmp();
            
            List<RewardItemData> rewardItemDataList = WelriNia.GetRewardItemList(mailShowData.mailData, ref giftBoxTemplate);
            int citizenGUID;
            if (giftBoxTemplate == null)
            {
                citizenGUID = -1;
            }
            else
            {
                citizenGUID = giftBoxTemplate.CitizenGUID;
            }
            m_TotalItem = rewardItemDataList.Count;
            for (int index = 0; index < m_TotalItem; index++)
            {

                // Four items per row. For example, index 5 gives col 1 and row 1, placing the
                // clone 190 to the right of the template and 86 below it.
                int col = index % 4;
                int row = index / 4;
                RewardItemData rewardItemData = rewardItemDataList[index];
                cUI_MessageRewardItem newRewardItem = GameObject.Instantiate<cUI_MessageRewardItem>(m_RewardItemRef);
                newRewardItem.name = m_RewardItemRef.name + index;
                newRewardItem.SetData(rewardItemData.m_GiftType, rewardItemData.m_GiftID, rewardItemData.m_Amount, citizenGUID);
                //由於相對位置運作不是很理想，因此改採代碼控制
                newRewardItem.transform.SetParent(m_MultiContent.transform);
                newPos = m_RewardItemRef.transform.localPosition;
                newPos.x += 190 * col;
                newPos.y -= 86 * row;
                newRewardItem.transform.localPosition = newPos;
                newRewardItem.gameObject.SetActive(true);

                
                // Tracks the last clone's position; with no rewards it stays at the template
                // position.
                lastPos = newPos;                
            }

            newPos = m_Line.transform.localPosition;            
            // The line goes 60 below the last row and the text 26 below the line. For example,
            // template y 0 with six items puts the last row at -86, the line at -146 and the text
            // at -172.
            newPos.y = lastPos.y - 60;
            m_Line.transform.localPosition = newPos;
            lastPos = newPos;

            newPos = m_MessageText.transform.localPosition;            
            newPos.y = lastPos.y - 26;
            m_MessageText.transform.localPosition = newPos;
            
        }

        // Without a title, the caption and body come from the gift box template; if that template
        // is missing, the previous texts stay on screen.
        if (String.IsNullOrEmpty(mailShowData.mailData.title))
        {
            S_GiftBox_Tmp giftBoxData = GameDataDB.GiftBoxDB.GetData(mailShowData.mailData.giftBoxID);
            if (giftBoxData == null)
            {
                WelriNia.DebugErrorLogForUnityEditor(@"無法取得禮包樣版");
            }
            else
            {
                m_CaptionText.text = giftBoxData.Name_CH;
                m_MessageText.UnwrappedText = giftBoxData.Note_CH;
            }
        }
        else
        {

            // For Simplified Chinese players, the mail's title and body are converted from
            // traditional script.
            if (Project2App.GetGameSystemData().languageType == ENUM_LanguageType.ENUM_LanguageType_ZHCN)
            {
                m_CaptionText.text = ChineseConvertor.TCtoSC(mailShowData.mailData.title);
                m_MessageText.UnwrappedText = ChineseConvertor.TCtoSC(mailShowData.mailData.content);
            }
            else
            {
                m_CaptionText.text = mailShowData.mailData.title;
                m_MessageText.UnwrappedText = mailShowData.mailData.content;
            }
        }

        m_CaptionText.GetComponent<MitShadowText>().UpdateFont();
        this.gameObject.SetActive(true);
        m_MessageText.gameObject.SetActive(true);
        m_MessageText.NeedsLayout = true;               
        // The forced layout must run before the renderer bounds are read below, so the link
        // position and scroll length use the new text's height.
        m_MessageText.ForceUpdate();
        //藍字的部分
        m_HyperlinkContent.gameObject.SetActive(false);
        m_Hyperlink = "";
        if (!String.IsNullOrEmpty(mailShowData.mailData.link))
        {
            m_HyperlinkContent.gameObject.SetActive(true);
            
            newPos = m_HyperlinkContent.transform.localPosition;
            newPos.y = m_MessageText.transform.localPosition.y;
            // The link sits 26 below the bottom of the rendered body text.
            newPos.y -= m_MessageText.GetComponent<Renderer>().bounds.size.y;
            newPos.y -= 26;
            m_HyperlinkContent.transform.localPosition = newPos;
            m_Hyperlink = mailShowData.mailData.link;
        }
        
        // The reward grid is shown only for mails with rewards. Scroll length is the text height
        // alone for text-only mails and the measured content plus 26 otherwise; a link adds 26
        // more.
        m_MultiContent.gameObject.SetActive(false);
        if (isOnlyString)
        {
            m_ScrollableArea.ContentLength = m_MessageText.GetComponent<Renderer>().bounds.size.y;
        }
        else
        {
            m_MultiContent.gameObject.SetActive(true);
            m_ScrollableArea.ContentLength = m_ScrollableArea.MeasureContentLength();            
            m_ScrollableArea.ContentLength += 26;
        }

        if (!String.IsNullOrEmpty(mailShowData.mailData.link))
        {
            m_ScrollableArea.ContentLength += 26;
        }

    }   

    public void CloseDlg()
    {
        Close();
    }

    void OnCloseButtonClick(tk2dUIItem clickedUIItem)
    {
        CloseDlg();
    }

    void OnHyperlinkButtonClick(tk2dUIItem clickedUIItem)
    {
        // Opens the link through Application.OpenURL only when one was set.
        if (!String.IsNullOrEmpty(m_Hyperlink))
        {
            Application.OpenURL(m_Hyperlink);
        }
    }
}
