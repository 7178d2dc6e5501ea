/*
 * A singleton name-entry window. On start it sizes a full-screen click mask, sets its label texts,
 * starts a pulsing fade on the error message and fills the input with a random name built from two
 * citizen-name table rows. Pressing OK closes at once when the text equals the name already on the
 * HUD; otherwise it sends a rename request and waits for GetSetNameResult. Both closing paths mark
 * user guide 0 as played if it was not, show the HUD name label and call CloseEX. Open adds the
 * window to the map manager's input-lock list and Close removes it.
 */
using DG.Tweening;
using System;
using UnityEngine;
using Robot;

/**
 * \brief Player name input GUI
 */
[PrefabAttribute("Prefabs/HUD/Menu/NameInput")]
public class NameInput : Singleton<NameInput>
{
    /// <summary>
    /// Draws a new random name into the input; Start also calls its handler once with a null item.
    /// </summary>
    public tk2dUIItem m_RandomButton;
    public tk2dUIItem m_OKButton;
    public TextMesh m_titleText;
    public GameObject m_inputMaskCollider;
    public tk2dSlicedSprite m_inputErrorMsg;
    public TextMesh m_inputErrorText;
    public GUITextInput m_textInput;

    private bool m_enableEdit = false;
    private Vector2 m_textFieldPos;
    public string m_stringToEdit;
    private int m_fontSize;
    private string m_focusControl;
    
    protected virtual void Awake()
    {
        InitDefaultUIData();
    }

    // Use this for initialization
    void Start()
    {
        InitPos();
        // Click mask
        m_inputMaskCollider.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);
        // The mask's collider and sprite both take the full screen size, so the mask covers the
        // whole screen behind the window.
        m_inputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions =
            new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());

        // button delegate
        m_OKButton.OnClickUIItem += OnOKButtonClick;
        m_RandomButton.OnClickUIItem += OnRandomButtonClick;

        // text content
        m_titleText.text = GameDataDB.StrID(8001);
        m_titleText.GetComponent<MitShadowText>().UpdateFont();
        m_inputErrorText.text = GameDataDB.StrID(8002);
        m_textInput.emptyDisplayText = GameDataDB.StrID(8003);

        // effect
        SetFadeEffect(m_inputErrorMsg.transform, 1.0f, 1.0f, -1, LoopType.Yoyo);
        m_focusControl = "MyTextField";
        // Passing null is allowed because the handler never reads its argument.
        OnRandomButtonClick(null);
    }

    public void ShowErrorMsg(bool isShow)
    {
        m_inputErrorMsg.gameObject.SetActive(isShow);
    }

    // recursive function
    private void SetFadeEffect(Transform objectRef, float alphaTo, float time, int loopTimes, LoopType loopType)
    {
        // Gathers every transform under objectRef, inactive ones included. The root itself gets
        // the fade, and every other transform is passed back into this method as a new root, which
        // is how the recursion reaches the children. With the values from Start, alpha is set to 0
        // and tweened to 1 over one second, looping without end (-1) as a yoyo, so it pulses
        // between 0 and 1.
        Transform[] ts = objectRef.GetComponentsInChildren<Transform>(true);
        foreach (Transform child in ts)
        {
            Component[] compList = child.GetComponents<Component>();
            if (child == objectRef)
            {
                // A tk2d sprite takes priority, and TextMesh is used only when there is none; only
                // the sprite tween is given FadeEffectFinish as its completion callback.
                if (child.GetComponent<tk2dBaseSprite>() != null || child.GetComponent<TextMesh>() != null)
                {
                    tk2dBaseSprite tmpSprite = child.GetComponent<tk2dBaseSprite>();
                    if (tmpSprite != null)
                    {
                        // set init alpha
                        Color tmpColor = tmpSprite.color;
                        // Alpha is zeroed first so the fade always starts from transparent,
                        // whatever colour the object had.
                        tmpColor.a = 0;
                        tmpSprite.color = tmpColor;
                        // set fade effect
                        DOTween.ToAlpha(() => tmpSprite.color, x => tmpSprite.color = x, alphaTo, time)
                            .SetLoops(loopTimes, loopType)
                            .SetEase(Ease.Linear)
                            .OnComplete(FadeEffectFinish);
                    }
                    else
                    {
                        TextMesh tmpText = child.GetComponent<TextMesh>();
                        // set init alpha
                        Color tmpColor = tmpText.color;
                        tmpColor.a = 0;
                        tmpText.color = tmpColor;
                        // set fade effect
                        DOTween.ToAlpha(() => tmpText.color, x => tmpText.color = x, alphaTo, time)
                            .SetLoops(loopTimes, loopType)
                            .SetEase(Ease.Linear);
                    }
                }
            }
            else
            {
                SetFadeEffect(child, alphaTo, time, loopTimes, loopType);
            }
        }
    }

    private void FadeEffectFinish()
    {
        ShowErrorMsg(false);
    }

    // ==========================================================
    // GUI function
    // ==========================================================
    public override void Open()
    {
        base.Open();
        // Registers the window in the map manager's input-lock list; Close removes it again.
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        m_OKButton.enabled = true;
        this.gameObject.SetActive(true);
        // Clear Data
        m_textInput.Text = "";
    }

    public override void Close()
    {
        base.Close();
        ShowErrorMsg(false);
        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
    }
    
    public override void CloseEX()
    {
        base.CloseEX();
        // Disables the OK button, which Open turns back on.
        m_OKButton.enabled = false;
        m_enableEdit = false;
    }

    private void InitDefaultUIData()
    {
    }

    // ==========================================================
    // Button Event
    // ==========================================================
    private void OnOKButtonClick(tk2dUIItem uiItem)
    {
        // The error is hidden before each attempt, so it stays visible only if this attempt fails.
        Singleton<NameInput>.instance.ShowErrorMsg(false);
        // 名稱有改
        if (!m_textInput.Text.Equals(GUIHUD.instance.m_PlayerNameText.text))
        {
            // Only a changed name goes to the server. A true return shows the wait box, and a
            // false return shows the error message instead.
            if (JsonSlot_RoleSync.RoleSetString(ENUM_RoleSyncType.ENUM_RoleSyncType_RoleName, m_textInput.Text))
            {
                Singleton<GUIWaitServerResponse>.instance.Show();
			}
			else
			{
				// Error Msg
				ShowErrorMsg(true);
			}
		}
		else
		{
			// An unchanged name skips the server and does the same guide and HUD steps as a
			// successful GetSetNameResult, but leaves the HUD text as it is.
			if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(0))
			{
				Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(0);
				Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
			}
			
            // Set HUD
            GUIHUD.instance.m_PlayerNameText.gameObject.SetActive(true);
            GUIHUD.instance.m_PlayerNameText.GetComponent<MitShadowText>().UpdateFont();
            // gui input 關掉視窗
            CloseEX();
        }
    }

    private void OnRandomButtonClick(tk2dUIItem uiItem)
    {
        // Reseeds Unity's generator from the current time. Casting the long tick count to int
        // keeps its low 32 bits in the default unchecked context.
        UnityEngine.Random.seed = (DateTime.Now.Hour * DateTime.Now.Minute * DateTime.Now.Second) + (int)(System.DateTime.Now.Ticks);
        string firstName, lastName;
        S_CitizenName_Tmp dataRef = null;
        do
        {
            // The int overload of Random.Range excludes its maximum, so first names come from IDs
            // 30000 to 30998. Drawing repeats until an ID has a row.
            dataRef = GameDataDB.CitizenNameDB.GetData(UnityEngine.Random.Range(30000, 30999));
        } while (dataRef == null);
        firstName = dataRef.Name_CH;
        dataRef = null;
        do
        {
            // Last names come from IDs 31000 to 31998 in the same way; the two parts are joined
            // with no separator.
            dataRef = GameDataDB.CitizenNameDB.GetData(UnityEngine.Random.Range(31000, 31999));
        } while (dataRef == null);
        lastName = dataRef.Name_CH;
        
        // 套入姓名
        m_textInput.Text = firstName + lastName;
    }

    // ==========================================================
    // Json Callback
    // ==========================================================
    #region JSON_API GetResult
    /*!
     * \brief Get the result from JsonSlot_RoleSync
     * \param The result & roleName passed from JsonSlot_RoleSync
     */
    public void GetSetNameResult(int result, string roleName)
    {
        // A result of 1 is the only success value; any other value shows the error message and
        // leaves the window open.
        if (result == 1)
        {
			if (!Singleton<GUIUserGuide>.instance.UserGuidePlayedCheckByGUID(0))
			{
				Singleton<GUIUserGuide>.instance.SetUserGuidePlayed(0);
				Singleton<GUIUserGuide>.instance.UpdateNextTypeCheckFlagGuideGUID();
			}
			
			// Set HUD
			GUIHUD.instance.m_PlayerNameText.text = string.Format("{0}", roleName);
			// The HUD label was just given the roleName from the reply, not the input text.
			GUIHUD.instance.m_PlayerNameText.gameObject.SetActive(true);
			GUIHUD.instance.m_PlayerNameText.GetComponent<MitShadowText>().UpdateFont();
			// gui input 關掉視窗
			CloseEX();
		}
		else
		{
			// Error Msg
			ShowErrorMsg(true);
		}
	}
	#endregion
}
