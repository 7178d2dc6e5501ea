/*
 * Shows a hireable visiting citizen: its picture, star level, level progress, stats with quality
 * marks, skill texts, a discounted price and a countdown. SetData fills every widget from one
 * S_CitizenData and its template, OpenEX then stacks the variable-height description texts, and
 * Open/Close register the menu with the map input lock and GUIRoot. RefreshTime runs each second
 * while open and locks the three action buttons once the 30-minute visit window has run out. The
 * hire and dismiss buttons confirm through GUIOKCancelBox and then send the request through
 * JsonSlot_Farm.VisitorEmploy.
 */
using System;
using UnityEngine;
using DG.Tweening;

[Prefab("Prefabs/HUD/Menu/GuestMercenaryMenu")]
public class GUIGuestMercenary : Singleton<GUIGuestMercenary> {
    public tk2dUIItem m_CloseButton;
    public GameObject m_InputMaskCollider;
    public TextMesh m_TypeTitle;
    public tk2dSprite m_ArrowSprite;
    public TextMesh m_TypeText;
    public tk2dSpriteFromTexture m_CitizenIcon;
    public tk2dSprite m_StarIcon;
    public TMPro.TextMeshPro m_LVText;
    public TextMesh m_ExpText;
    public tk2dUIProgressBar m_ExpProgressBar;
    public tk2dUIItem m_HPSprite;
    public tk2dUIItem m_AttackSprite;
    public tk2dSprite m_AttackSpriteGraphic;
    public tk2dUIItem m_DefenseSprite;
    public tk2dUIItem m_GoldSprite;
    public tk2dUIItem m_SoulSprite;
    public TextMesh m_HPText;
    public TextMesh m_AttackText;
    public TextMesh m_DefenseText;
    public TextMesh m_GoldText;
    public TextMesh m_SoulText;
    public tk2dSprite m_HPQuilitySprite;
    public tk2dSprite m_AttackQuilitySprite;
    public tk2dSprite m_DefenseQuilitySprite;
    public SmartTextMesh m_SkillDescText_N;
    public SmartTextMesh m_SkillDescText_P;
    public SmartTextMesh m_SkillDescText_H;
    public SmartTextMesh m_CharacterDescText;
    public tk2dSprite m_SeparetLine;
    public tk2dUIItem m_HireButton;
    public tk2dSlicedSprite m_StrikeLine;
    public TMPro.TextMeshPro m_OriginalPriceText;
    public TMPro.TextMeshPro m_HirePriceText;
    public TextMesh m_HireButtonText;
    public tk2dSprite m_HireDisableSprite;
    public tk2dUIItem m_LaterButton;
    public TextMesh m_LaterButtonText;
    public tk2dSprite m_LaterDisableSprite;
    public tk2dUIItem m_LeaveMeAloneButton;
    public TextMesh m_LeaveMeAloneButtonText;
    public tk2dSprite m_LeaveMeAloneDisableSprite;
    public TMPro.TextMeshPro m_TimeText;
    public TextMesh m_LeaveText;
    public tk2dSprite m_Flare;
    public TMPro.TextMeshPro m_Percent;
    public GUIPropertyContent m_PropertyContent;
    public GUITipSprite      m_tipScript;

    /// <summary>
    /// Set by SetData and read by the click handlers and tips. The handlers expect SetData to have
    /// found a template for the current citizen.
    /// </summary>
    private S_CitizenData m_pCitizenData;
    private S_TempCitizenData m_pTempCitizenData;
    private S_Citizen_Tmp m_pCitizenTemplete;

    /// <summary>
    /// The title is laid out here so that UpdateClassPos can measure its rendered width before the
    /// arrow and class text are placed after it.
    /// </summary>
    protected virtual void Awake() {
        m_TypeTitle.text = string.Format("{0}", GameDataDB.StrID(119));
        m_TypeTitle.GetComponent<MitShadowText>().UpdateFont();
        UpdateClassPos();
        // The diamond add button closes this menu instead of changing any value here.
        m_PropertyContent.m_DiamondAddBtn.OnClickUIItem += OnClickAddDiamond;
    }

    void Start() {
        InitPos();
        m_CloseButton.OnClickUIItem += OnCloseButtonClick;
        m_LaterButton.OnClickUIItem += OnCloseButtonClick;
        m_HireButton.OnClickUIItem += OnHireButtonClick;
        m_LeaveMeAloneButton.OnClickUIItem += OnLeaveMeAloneButtonClick;
        m_HPSprite.OnClickUIItem += OnHPSpriteClick;
        m_AttackSprite.OnClickUIItem += OnAttackSpriteClick;
        m_DefenseSprite.OnClickUIItem += OnDefenseSpriteClick;
        m_GoldSprite.OnClickUIItem += OnGoldSpriteClick;
        m_SoulSprite.OnClickUIItem += OnSoulSpriteClick;

        // The input mask is widened to the full UI screen so that any click outside the panel hits
        // it. Update uses that hit to dismiss an open tip.
        BoxCollider inputMaskBoxCollider = m_InputMaskCollider.GetComponent<BoxCollider>();
        inputMaskBoxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), inputMaskBoxCollider.size.y, 1f);
        m_InputMaskCollider.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI());
        
        m_HireButtonText.text = GameDataDB.StrID(2301);
        m_LaterButtonText.text = GameDataDB.StrID(2302);
        m_LeaveMeAloneButtonText.text = GameDataDB.StrID(2303);

        // The flare starts at 180 degrees and tweens toward 360 in 2 seconds. The loop is
        // infinite, incremental and linear, so the flare keeps turning at a steady speed with no
        // jump between loops.
        m_Flare.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
        Vector3 rotationEndValue = new Vector3(0f, 0f, 360f);
        m_Flare.transform.DOLocalRotate(rotationEndValue, 2f, RotateMode.Fast).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear);
    }

    void Update() {
        // While a stat tip is showing, a left click that lands on the screen-wide mask hides it.
        // Clicks that miss the mask leave the tip up.
        if (m_tipScript.GetShow() == true) {
            if (Input.GetKeyDown(KeyCode.Mouse0)) {
                Ray ray = Project2App.instance.mit2DSystem.GetGUICamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                bool isCollider = m_InputMaskCollider.GetComponent<BoxCollider>().Raycast(ray, out hit, float.PositiveInfinity);
                if (isCollider == true) {
                    m_tipScript.SetHide();
                }
            }
        }
    }

    /// <summary>
    /// Closing here gets this modal out of the way once the diamond top-up is chosen.
    /// </summary>
    private void OnClickAddDiamond(tk2dUIItem uiItem) {
        Close();
    }

    public override void OpenEX() {
        gameObject.SetActive(true);

        // ForceUpdate makes the texts lay out the strings that SetData assigned with NeedsLayout.
        // Only then do UnwrappedText and the renderer bounds used below reflect the current
        // citizen.
        m_SkillDescText_P.ForceUpdate();
        m_SkillDescText_H.ForceUpdate();
        m_CharacterDescText.ForceUpdate();
        // With no passive or other skill text, the separator is hidden and the skill texts keep
        // their positions.
        if (m_SkillDescText_P.UnwrappedText == "" && m_SkillDescText_H.UnwrappedText == "") {
            m_SeparetLine.gameObject.SetActive(false);
        } else {
            m_SeparetLine.gameObject.SetActive(true);

            float nextPosY = m_CharacterDescText.transform.localPosition.y;
            Bounds lastArea = m_CharacterDescText.GetComponent<Renderer>().bounds;
            Vector3 targetLocalPosition = m_SeparetLine.transform.localPosition;
            // Each block goes 10 units below the previous block's rendered height. For example, a
            // description at y = -50 that is 80 tall puts the separator at y = -140.
            nextPosY = nextPosY - lastArea.size.y - 10f;
            targetLocalPosition.y = nextPosY;
            m_SeparetLine.transform.localPosition = targetLocalPosition;

            if (m_SkillDescText_P.UnwrappedText != "") {
                lastArea = m_SeparetLine.GetComponent<Renderer>().bounds;
                targetLocalPosition = m_SkillDescText_P.transform.localPosition;
                nextPosY = nextPosY - lastArea.size.y - 10f;
                targetLocalPosition.y = nextPosY;
                m_SkillDescText_P.transform.localPosition = targetLocalPosition;
            }

            if (m_SkillDescText_H.UnwrappedText != "") {
                lastArea = m_SkillDescText_P.GetComponent<Renderer>().bounds;
                targetLocalPosition = m_SkillDescText_H.transform.localPosition;
                // When the P text is empty, the H text goes only 10 below the separator's y and
                // does not subtract the separator's height. The lastArea measured from the P text
                // is then ignored.
                if (m_SkillDescText_P.UnwrappedText == "") {
                    nextPosY = nextPosY - 10f;
                } else {
                    nextPosY = nextPosY - lastArea.size.y - 10f;
                }
                targetLocalPosition.y = nextPosY;
                m_SkillDescText_H.transform.localPosition = targetLocalPosition;
            }
        }

        // The strike line is stretched to the rendered width of the original price, so the price
        // set by SetData must be in place before this runs.
        Vector2 dimensions = m_StrikeLine.dimensions;
        dimensions.x = m_OriginalPriceText.renderer.bounds.size.x;
        m_StrikeLine.dimensions = dimensions;
        base.OpenEX();
    }
    
    public override void Open() {
        base.Open();

        // Registering with the map manager locks map input while the menu is open. Close removes
        // the same entry, so these calls must stay paired.
        Project2App.instance.mapManager.AddLockInputMenuList(gameObject);
        Singleton<GUIRoot>.instance.AddOpenUI(this, UICloseCondition.Both);

        // Buttons are re-enabled each time the menu opens, because a previous expiry in
        // RefreshTime may have disabled them.
        m_HireButton.enabled = true;
        m_HireDisableSprite.gameObject.SetActive(false);
        m_LaterButton.enabled = true;
        m_LaterDisableSprite.gameObject.SetActive(false);
        m_LeaveMeAloneButton.enabled = true;
        m_LeaveMeAloneDisableSprite.gameObject.SetActive(false);

        // Starts the countdown at once and then repeats it every second. CloseEX cancels it, and
        // RefreshTime cancels itself when time runs out.
        InvokeRepeating("RefreshTime", 0f, 1f);

        m_LeaveText.text = GameDataDB.StrID(2305);
        m_LeaveText.color = WelriNia.ConvertRGBToColor(255, 242, 224);

        m_PropertyContent.updateValue(ENU_PROPERTY.ENU_PROPERTY_DIAMOND, Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint());
    }

    public override void Close() {
        base.Close();

        m_CloseButton.enabled = true;

        Project2App.instance.mapManager.RemoveLockInputMenuList(gameObject);
        Singleton<GUIRoot>.instance.RemoveOpenUI(this);
        // Character textures loaded through DoPreLoadTexture for the portrait are released when
        // the menu closes.
        Project2App.instance.m_TextureManager.UnLoadTexture(MitTextureManager.ENUM_TextureType.ENUM_TextureType_Character);
    }

    public override void CloseEX() {
        base.CloseEX();

        // The close button is disabled here and enabled again in Close.
        m_CloseButton.enabled = false;

        CancelInvoke("RefreshTime");
    }

    public void SetData(S_CitizenData cititzenData) {
        // A null citizen leaves every widget and the stored data unchanged.
        if (cititzenData == null) {
            Debug.Log("cititzenData is null");
            return;
        }

        m_pCitizenData = cititzenData;
        m_pCitizenTemplete = GameDataDB.CitizenDB.GetData(m_pCitizenData.tmpID);
        // On a missing template the new citizen data is already stored but nothing is displayed,
        // and m_pCitizenTemplete is null.
        if (m_pCitizenTemplete == null) {
            Debug.Log("TmpID: " + m_pCitizenData.tmpID + "m_pCitizenTemplete not Find!");
            return;
        }

        // The hire price shown here is the nameID field. OnHireButtonClick compares the player's
        // diamonds against the same value.
        m_HirePriceText.text = string.Format("{0:N0}", m_pCitizenData.nameID);

        // set class info.
        m_TypeText.text = string.Format("{0}", m_pCitizenTemplete.VocName_CH);
        m_TypeText.GetComponent<MitShadowText>().UpdateFont();

        // set illustration.        
        string resID = SpriteHelper.GetCitizenWholeSpriteName(m_pCitizenTemplete.ResID, m_pCitizenTemplete.StarLV);
        // The portrait stays hidden until the texture manager calls SetTexture with the loaded
        // texture.
        m_CitizenIcon.gameObject.SetActive(false);
        Project2App.instance.m_TextureManager.DoPreLoadTexture(resID, SetTexture);

        // set star level icon.
        string DebrisLVIconString = "Icon_Star" + m_pCitizenTemplete.StarLV.ToString();
        m_StarIcon.SetSprite(DebrisLVIconString);

        // set level.
        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), m_pCitizenData.normalLV);

        // set Level bar.
        int currentLeveMaxExp = GameDataDB.IntensifyDB.GetData(m_pCitizenTemplete.StarLV * 100 + m_pCitizenData.normalLV).MaxLvExp;
        int preLevelMaxExp = 0;
        // At level 1 the previous cap is 0, so the bar counts total experience.
        if (m_pCitizenData.normalLV > 1) {
            preLevelMaxExp = GameDataDB.IntensifyDB.GetData((m_pCitizenTemplete.StarLV * 100 + m_pCitizenData.normalLV - 1)).MaxLvExp;
        }
        // Experience is shown relative to the current level. With caps of 300 and 500 and an exp
        // of 380, the text reads 80 / 200 and the bar is at 0.4.
        int displayExp = m_pCitizenData.exp - preLevelMaxExp;
        m_ExpText.text = string.Format("{0} / {1}", displayExp, currentLeveMaxExp - preLevelMaxExp);
        m_ExpProgressBar.Value = (float)displayExp / (float)(currentLeveMaxExp - preLevelMaxExp);

        // set attack type icon
        switch (m_pCitizenTemplete.AttackType) {
            case ENUM_AttackType.ENUM_AttackType_Physical:
                // A physical attacker with a range of at least 4 gets the air attack icon, and a
                // shorter range gets the melee icon. Attack types with no case keep whatever
                // sprite was set before.
                if (m_pCitizenTemplete.Attr.AttackRange >= 4f) {
                    if (m_AttackSpriteGraphic.SetSprite("Icon_AirAttack_2") == false) {
                        Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_AirAttack"));
                    }
                } else {
                    if (m_AttackSpriteGraphic.SetSprite("Icon_Attack_2") == false) {
                        Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_Attack"));
                    }
                }
                break;
            case ENUM_AttackType.ENUM_AttackType_Magic:
                if (m_AttackSpriteGraphic.SetSprite("Icon_MagicAttack_2") == false) {
                    Debug.LogWarning(string.Format("Resources can't find! CitizenTempleteID: {0}, ResID: {1}", m_pCitizenTemplete.GUID, "Icon_MagicAttack"));
                }
                break;
        }

        m_HPText.text = string.Format("{0:N0}", m_pCitizenData.maxHP);
        m_AttackText.text = string.Format("{0:N0} /s", WelriNia.GetAttackDPS(m_pCitizenTemplete, m_pCitizenData.attack));
        m_DefenseText.text = string.Format("{0:N0}", m_pCitizenData.defense);
        m_GoldText.text = WelriNia.ConvertProduceAbility(m_pCitizenData.gold);
        m_SoulText.text = WelriNia.ConvertProduceAbility(m_pCitizenData.sp);
        m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_MaxHP));
        m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_Attack));
        m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(m_pCitizenData.quility_Defense));

        // set skill description
        if (m_pCitizenTemplete.SkillID_P <= 0) {
            m_SkillDescText_P.UnwrappedText = "";
        } else {
            S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_P);
            if (skillTmp == null) {
                m_SkillDescText_P.UnwrappedText = "";
                Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + m_pCitizenTemplete.GUID + ", SkillID_P: " + m_pCitizenTemplete.SkillID_P);
            } else {
                // The skill text is built as name, a full-width colon, then the note.
                m_SkillDescText_P.UnwrappedText = skillTmp.Name_CH + "：" + skillTmp.Note_CH;
            }
        }
        m_SkillDescText_P.NeedsLayout = true;

        if (m_pCitizenTemplete.SkillID_H <= 0) {
            m_SkillDescText_H.UnwrappedText = "";
        } else {
            S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_H);
            if (skillTmp == null) {
                m_SkillDescText_H.UnwrappedText = "";
                Debug.LogWarning("S_Skill_Tmp can't find! CitizenTempleteID: " + m_pCitizenTemplete.GUID + ", SkillID_H: " + m_pCitizenTemplete.SkillID_H);
            } else {
                m_SkillDescText_H.UnwrappedText = skillTmp.Name_CH + "：" + skillTmp.Note_CH;
            }
        }

        m_SkillDescText_H.NeedsLayout = true;

        // set character description
        m_CharacterDescText.UnwrappedText = m_pCitizenTemplete.VocNote_CH;
        m_CharacterDescText.NeedsLayout = true;

        // The discount and original price come from the employ template named in the player's role
        // data, not from the citizen. If that template is missing, the function returns before
        // these two texts are set, so they keep their old values.
        S_VisitorEmploy_Tmp visitorEmployTmp = GameDataDB.VisitorEmployDB.GetData(Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID);
        if (visitorEmployTmp == null) {
            Debug.LogError("取 S_VisitorEmploy_Tmp 資料錯誤, GUID:" + Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID);
            return;
        }
        m_Percent.text = visitorEmployTmp.saleDiscount.ToString() + "%";
        m_OriginalPriceText.text = string.Format("{0:N0}", visitorEmployTmp.originalPrice);
    }

    /// <summary>
    /// This is the texture manager's load callback. The portrait is shown only once a texture
    /// exists and is centered at one pixel per meter.
    /// </summary>
    private void SetTexture(Texture texture) {
        m_CitizenIcon.gameObject.SetActive(true);
        m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    /// <summary>
    /// The arrow goes 10 units past the right edge of the title's rendered width, and the class
    /// text goes 10 units past the arrow's x.
    /// </summary>
    public void UpdateClassPos() {
        Bounds lastArea = m_TypeTitle.GetComponent<Renderer>().bounds;
        Vector3 targetLocalPosition = m_ArrowSprite.transform.localPosition; 
        targetLocalPosition.x = m_TypeTitle.transform.localPosition.x + lastArea.size.x + 10f;
        m_ArrowSprite.transform.localPosition = targetLocalPosition;

        targetLocalPosition = m_TypeText.transform.localPosition;
        targetLocalPosition.x = m_ArrowSprite.transform.localPosition.x + 10f;
        m_TypeText.transform.localPosition = targetLocalPosition;
    }

    public void RefreshTime() {
        // Minutes are counted from the start of the UTC month. Day 3, 01:05 gives (3*24+1)*60+5 =
        // 4385. LastRoninSpawnTime is compared against this same scale.
        int nowMinute = (((DateTime.UtcNow.Day * 24) + DateTime.UtcNow.Hour) * 60) + DateTime.UtcNow.Minute;
        int lastMinute = Project2App.GetGameSystemData().LastRoninSpawnTime;
        int timeGap = Mathf.Abs(nowMinute - lastMinute);
        // The window is 30 minutes. A gap of 15 leaves "15M", and a gap of 30 or more shows "0M"
        // and locks the panel.
        int remainingTime = 30 - timeGap;
        m_TimeText.text = string.Format("{0}M", remainingTime);
        if (remainingTime <= 0) {
            m_TimeText.text = "0M";
            // On expiry all three actions are disabled and their disabled overlays are shown. The
            // leave text switches to a red message, and the repeating timer is stopped.
            m_HireButton.enabled = false;
            m_HireDisableSprite.gameObject.SetActive(true);
            m_LaterButton.enabled = false;
            m_LaterDisableSprite.gameObject.SetActive(true);
            m_LeaveMeAloneButton.enabled = false;
            m_LeaveMeAloneDisableSprite.gameObject.SetActive(true);

            m_LeaveText.text = GameDataDB.StrID(2306);
            m_LeaveText.color = WelriNia.ConvertRGBToColor(255, 0, 0);

            CancelInvoke("RefreshTime");
        }
    }

    /// <summary>
    /// The close and later buttons both run this handler, so they close the menu the same way.
    /// </summary>
    private void OnCloseButtonClick(tk2dUIItem uiItem) {
        CloseEX();
    }

    private void OnHireButtonClick(tk2dUIItem uiItem) {
        // The hire is refused with a message box when the player has no free citizen space, before
        // any price check.
        if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0) {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(146), GameDataDB.StrID(2304), ENUM_MessageBoxType.OK);
            return;
        }

        // With enough diamonds, a confirmation message shows the price, star level, level and
        // class name, and OK runs HireButtonConfirmOK.
        if (Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint() >= m_pCitizenData.nameID) {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(2307));
            string message = string.Format(GameDataDB.StrID(2308), m_pCitizenData.nameID, m_pCitizenTemplete.StarLV, m_pCitizenData.normalLV, m_pCitizenTemplete.VocName_CH);
            Singleton<GUIOKCancelBox>.instance.SetMessage(message);
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(HireButtonConfirmOK);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        } else {
            // Without enough diamonds, the menu is added to the item mall's wait-close list and
            // the box offers to go to the purchase screen.
            Singleton<GUIItemMall>.instance.m_WaitCloseUIList.Add(Singleton<GUIGuestMercenary>.instance);
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(144));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(1419));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPOKClick);
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(Singleton<GUIItemMall>.instance.OnGoToIAPCancelClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }
    }

    /// <summary>
    /// The wait overlay appears only when VisitorEmploy returns true for the current employ
    /// template and the displayed price.
    /// </summary>
    private void HireButtonConfirmOK(tk2dUIItem uiItem) {
        if (JsonSlot_Farm.VisitorEmploy(Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID, m_pCitizenData.nameID))
            Singleton<GUIWaitServerResponse>.instance.Show();
    }

    private void OnLeaveMeAloneButtonClick(tk2dUIItem uiItem) {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(2309));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(2310));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(LeaveMeAlongButtonConfirmOK);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    /// <summary>
    /// Dismissing sends the employ request with -1 and 0 in place of a template ID and a price.
    /// </summary>
    private void LeaveMeAlongButtonConfirmOK(tk2dUIItem uiItem) {
        if (JsonSlot_Farm.VisitorEmploy(-1, 0))
            Singleton<GUIWaitServerResponse>.instance.Show();
    }

    /// <summary>
    /// Each stat tip fills its template with the current value, the quality-scaled base, the
    /// difference as the intensify part, and 0 in the fourth slot. For example, a base HP of 1000
    /// with quality 20 gives 1000*120/100 = 1200, and a max HP of 1500 leaves 300 as the intensify
    /// part.
    /// </summary>
    private void OnHPSpriteClick(tk2dUIItem uiItem) {
        if (m_tipScript.GetShow() == false) {
            string openTipMessage = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(0).TipText, 999);
            double maxHPDefault = m_pCitizenTemplete.Attr.MaxHP * (100 + m_pCitizenData.quility_MaxHP) / 100;
            double maxHPIntensify = m_pCitizenData.maxHP - maxHPDefault;
            openTipMessage = string.Format(openTipMessage, m_pCitizenData.maxHP, maxHPDefault, maxHPIntensify, 0);
            m_tipScript.ShowTip(openTipMessage, uiItem.transform.position);
        }
    }

    private void OnAttackSpriteClick(tk2dUIItem uiItem) {
        if (m_tipScript.GetShow() == false) {
            string openTipMessage = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(1).TipText, 999);
            int totalDPS = WelriNia.GetAttackDPS(m_pCitizenTemplete, m_pCitizenData.attack);
            // A DPS of zero fills every slot with 0 and skips the skill lookup.
            if (totalDPS == 0) {
                openTipMessage = string.Format(openTipMessage, 0, 0, 0, 0);
            } else {
                S_Skill_Tmp skillTmp = GameDataDB.SkillDB.GetData(m_pCitizenTemplete.SkillID_N);
                // The coefficient scales by the normal skill's power per second of delay. A power
                // of 150 with a 1000 delay gives 150*0.01*1000/1000 = 1.5.
                float coefficient = (skillTmp.Effect_Power * 0.01f * 1000f / skillTmp.Touch_AttackDelay);
                // The base attack is the quality-scaled template attack times the coefficient,
                // rounded to the nearest integer. The intensify part is the DPS minus this base.
                double attackDefault = Mathf.RoundToInt((m_pCitizenTemplete.Attr.Attack * (100 + m_pCitizenData.quility_Attack) / 100) * coefficient);
                double attackTotal = totalDPS;
                double attackIntensify = attackTotal - attackDefault;
                openTipMessage = string.Format(openTipMessage, attackTotal, attackDefault, attackIntensify, 0);
            }
            m_tipScript.ShowTip(openTipMessage, uiItem.transform.position);
        }
    }

    private void OnDefenseSpriteClick(tk2dUIItem uiItem) {
        if (m_tipScript.GetShow() == false) {
            string openTipMessage = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(2).TipText, 999);
            // Defense uses the same quality scaling as HP. The intensify part is the citizen's
            // defense minus this base.
            double defenseDefault = m_pCitizenTemplete.Attr.Defense * (100 + m_pCitizenData.quility_Defense) / 100;
            double defenseIntensify = m_pCitizenData.defense - defenseDefault;
            openTipMessage = string.Format(openTipMessage, m_pCitizenData.defense, defenseDefault, defenseIntensify, 0);
            m_tipScript.ShowTip(openTipMessage, uiItem.transform.position);
        }
    }

    private void OnGoldSpriteClick(tk2dUIItem uiItem) {
        if (m_tipScript.GetShow() == false) {
            string openTipMessage = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(3).TipText, 999);
            // Gold output is split the same way. The base is the template gold raised by the gold
            // quality percentage, and the rest is the intensify part.
            double goldDefault = m_pCitizenTemplete.Attr.Gold * (100 + m_pCitizenData.quility_Gold) / 100;
            double goldIntensify = m_pCitizenData.gold - goldDefault;
            openTipMessage = string.Format(openTipMessage, m_pCitizenData.gold, goldDefault, goldIntensify, 0);
            m_tipScript.ShowTip(openTipMessage, uiItem.transform.position);
        }
    }

    private void OnSoulSpriteClick(tk2dUIItem uiItem) {
        if (m_tipScript.GetShow() == false) {
            string openTipMessage = TextMeshHelper.WarpWord(GameDataDB.TipDB.GetData(4).TipText, 999);
            // Soul output follows the gold pattern, using the SP template value and the SP quality
            // percentage.
            double spDefault = m_pCitizenTemplete.Attr.SP * (100 + m_pCitizenData.quility_SP) / 100;
            double spIntensify = m_pCitizenData.sp - spDefault;
            openTipMessage = string.Format(openTipMessage, m_pCitizenData.sp, spDefault, spIntensify, 0);
            m_tipScript.ShowTip(openTipMessage, uiItem.transform.position);
        }
    }
}
