/*
 * Runs the modal popup where the player types a redeem code. Start wires the close, OK and delete
 * buttons and starts a looping fade on the error banner. OK checks the code locally, applies a
 * 10-second cooldown, and sends the request through JsonSlot_Mail. When the redeem succeeds,
 * GetRedeemSuccess sets m_OpenMessageMenu, so Close opens the message screen instead of the login
 * reward screen. Open and Close register and unregister the popup with GUIRoot and the map's
 * input-lock list as a pair.
 */
using UnityEngine;
using DG.Tweening;
[Prefab("Prefabs/HUD/Menu/RedeemInput")]
public class RedeemInput : Singleton<RedeemInput>
{
    public tk2dUIItem m_CloseButton;
    public tk2dUIItem m_OKButton;
    public tk2dUIItem m_DelButton;
    public TextMesh m_titleText;
    public GameObject m_inputMaskCollider;
    public tk2dSlicedSprite m_inputErrorMsg;
    public TextMesh m_inputErrorText;
    public GUITextInput m_textInput;
    private bool m_enableEdit;
    private Vector2 m_textFieldPos;
    public string m_stringToEdit;
    private int m_fontSize;
    private string m_focusControl;
    public bool m_OpenMessageMenu;
    /// <summary>
    /// Earliest UTC time the next request may be sent; its default value is in the past, so the
    /// first attempt is never blocked.
    /// </summary>
    private System.DateTime m_CDTime;
    // Use this for initialization
    virtual protected void Awake()
    {
        m_titleText.text = GameDataDB.StrID(8030);
        m_titleText.GetComponent<MitShadowText>().UpdateFont();
        m_textInput.emptyDisplayText = GameDataDB.StrID(8003);
        m_inputErrorText.text = GameDataDB.StrID(8031);
    }

    // Use this for initialization
    void Start()
    {
        InitPos();
        // Stretches the mask collider and sprite to the full UI screen size so touches outside the
        // popup hit the mask instead of the map below it.
        m_inputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1f);
        m_inputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_OKButton.OnClickUIItem += OnOKButtonClick;
        m_DelButton.OnClickUIItem += OnDelButtonClick;
        // A loop count of -1 repeats forever in DOTween, and Yoyo fades the banner in and out from
        // the alpha 0 set below.
        SetFadeEffect(m_inputErrorMsg.transform, 1f, 1f, -1, DG.Tweening.LoopType.Yoyo);
        m_focusControl = "MyTextField";
        Vector3 pos = m_inputErrorText.transform.localPosition;
        // Pushes the error text to z = -1 so it sits in front of the banner sprite.
        m_inputErrorText.transform.localPosition = new Vector3(pos.x, pos.y , -1f);
	}
    public void ShowErrorMsg(bool isShow)
    {
        m_inputErrorMsg.gameObject.SetActive(isShow);
    }
    void SetFadeEffect(Transform objectRef, float alphaTo, float time, int loopTimes, DG.Tweening.LoopType loopType)
    {
        // GetComponentsInChildren includes objectRef itself, so the branch below animates
        // objectRef and the else branch recurses into every other transform under it.
        Transform[] objectChilds = objectRef.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in objectChilds)
        {
            Component[] comps = child.GetComponents<Component>();
            if (child == objectRef)
            {
                if (child.GetComponent<tk2dBaseSprite>() != null || child.GetComponent<TextMesh>() != null)
                {
                    tk2dBaseSprite spriteCom = child.GetComponent<tk2dBaseSprite>();
                    if (spriteCom != null)
                    {
                        Color color = spriteCom.color;
                        color.a = 0;
                        spriteCom.color = color;
                        // The sprite starts fully transparent and tweens linearly to alphaTo over
                        // time seconds; only the sprite tween calls FadeEffectFinish, which hides
                        // the banner.
                        DG.Tweening.DOTween.ToAlpha(() => spriteCom.color, x => spriteCom.color = x, alphaTo, time).SetLoops(loopTimes, loopType).SetEase(DG.Tweening.Ease.Linear).OnComplete(FadeEffectFinish);
                    }
                    else
                    {
                        TextMesh textMeshCom = child.GetComponent<TextMesh>();
                        Color color = textMeshCom.color;
                        color.a = 0f;
                        textMeshCom.color = color;
                        DG.Tweening.DOTween.ToAlpha(() => textMeshCom.color, x => textMeshCom.color = x, alphaTo, time).SetLoops(loopTimes, loopType).SetEase(DG.Tweening.Ease.Linear);
                    }
                }
            }
            else
            {
                SetFadeEffect(child, alphaTo, time, loopTimes, loopType);
            }
        }
    }
    void FadeEffectFinish() {
        ShowErrorMsg(false);
    }
    public override void Open()
    {
        base.Open();
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        m_OKButton.enabled = true;
        gameObject.SetActive(true);
        // Clears any code left from the previous time the popup was open.
        m_textInput.Text = "";
        // Registers the popup with GUIRoot so the Backspace close condition can close it.
        Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Backspace);
    }

    public override void Close()
    {
        base.Close();
        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
        ShowErrorMsg(false);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        // The flag is cleared before use, so only the first close after a successful redeem opens
        // the message screen.
        if (m_OpenMessageMenu)
        {
            m_OpenMessageMenu = false;
            Singleton<GUIMessage>.instance.JumpToMessage(0);
        }
        else
        {
            Singleton<GUILoginReward>.instance.OpenEX();
        }
    }
    public override void CloseEX()
    {
        base.CloseEX();
        m_OKButton.enabled = false;
        m_enableEdit = false;
    }

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }
    void OnOKButtonClick(tk2dUIItem uiItem)
    {
        ShowErrorMsg(false);
        // Accepts only non-empty codes made of ASCII letters and digits. For example, "AB12"
        // passes, while "AB-12" and "" show the invalid-code box.
        if (string.IsNullOrEmpty(m_textInput.Text) || !System.Text.RegularExpressions.Regex.IsMatch(m_textInput.Text, @"^[a-zA-Z0-9]*$"))
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7185), GameDataDB.StrID(7101), ENUM_MessageBoxType.OK);
        }
        else if (m_CDTime > System.DateTime.UtcNow)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
        }
        else
        {
            // The cooldown starts only when the request call returns true, so a failed send can be
            // retried at once.
            if (JsonSlot_Mail.GetSerialReward(m_textInput.Text))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
                m_CDTime = System.DateTime.UtcNow;
                // A request at 12:00:00 UTC blocks further submits until 12:00:10 UTC.
                m_CDTime = m_CDTime.AddMilliseconds(10000);
            }
        }
    }
    void OnDelButtonClick(tk2dUIItem uiItem) {
        m_textInput.Text = "";
    }
    public void GetRedeemSuccess() {
        // Set before CloseEX so that the Close path sends the player to the message screen.
        m_OpenMessageMenu = true;
        CloseEX();
    }
}
