/*
 * Plays the summon reveal for one result, either a citizen or a gift box, then shows its stats and
 * follow-up buttons. PlaySummonAni records the gacha type and GUID, resets the UI and starts an
 * iTween countdown. The countdown's oncomplete callbacks move between phases, while
 * Invoke-scheduled methods fire sounds and effects at fixed offsets. The citizen path runs a
 * 5.5-second summon phase into OnSummonAniComplete, then a 4-second reveal into
 * OnCitizenAniComplete. The gift box path runs a single 7-second countdown and reveals the box at
 * 4.1 seconds. The skip button cancels pending invokes and tweens and jumps straight to the
 * finished state.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A singleton screen built from the prefab at this path; the Unity callbacks Awake and Start run
/// before it is first used.
/// </summary>
[Prefab("Prefabs/HUD/Menu/CitizenchipSummonMenu")]
public class GUICitizenchipSummon : Singleton<GUICitizenchipSummon>
{
    /// <summary>
    /// Length in seconds of the citizen summon countdown started by SetCitizenSummonEffect; its end
    /// triggers OnSummonAniComplete.
    /// </summary>
    public const float m_PlaySummonAniTime = 5.5f;
    /// <summary>
    /// Length in seconds of the citizen reveal countdown started by PlayCitizenAni, so a full
    /// citizen summon lasts 5.5 + 4 = 9.5 seconds unless skipped.
    /// </summary>
    public const float m_PlayCitizenAniTime = 4;
    /// <summary>
    /// Length in seconds of the gift box countdown, which goes straight to OnCitizenAniComplete
    /// without a second phase.
    /// </summary>
    public const float m_PlayGiftBoxSummonAniTime = 7;

    /// <summary>
    /// Filled only through SetSummonTimesData; it is created up front, so callers can write its
    /// fields without a null check.
    /// </summary>
    public S_SummonTimesData m_NowSummonTimesData = new S_SummonTimesData();
    /// <summary>
    /// Item mall key for the chip offer; ShowStatusUI and OnAgainSummonButtonClick use it to check
    /// whether another summon is possible. It is set from outside and starts at 0.
    /// </summary>
    public int m_ItemmallGUID = 0;

    /// <summary> 召喚特效 </summary>
    public List<UnityEngine.GameObject> m_SummonEffectList = new List<GameObject>();
    /// <summary> 星星特效 </summary>
    public List<UnityEngine.GameObject> m_StarEffectList = new List<GameObject>();
    /// <summary> 星星累積特效 </summary>
    public List<UnityEngine.GameObject> m_IncomStarEffectList = new List<GameObject>();

    /// <summary> 略過按鈕 </summary>
    public tk2dUIItem m_SkipButton = null;
    /// <summary> 回上一頁按鈕 </summary>
    public tk2dUIItem m_ReturnButton = null;

    // === 市民部分 ===
    /// <summary> 市民Content </summary>
    public UnityEngine.GameObject m_CitizenContent = null;

    /// <summary> 名稱 </summary>
    public UnityEngine.TextMesh m_NameText = null;

    /// <summary> TypeText </summary>
    public UnityEngine.TextMesh m_TypeText = null;
    /// <summary> TypeArrow </summary>
    public tk2dSprite m_TypeArrow = null;
    /// <summary> TypeName </summary>
    public UnityEngine.TextMesh m_TypeNameText = null;

    /// <summary> Icon圖 </summary>
    public tk2dSpriteFromTexture m_IconSprite = null;
    /// <summary> Icon後圖 </summary>
    public tk2dSpriteFromTexture m_IconSpriteShadow = null;
    /// <summary> Icon Color </summary>
    public tk2dSprite m_IconSpriteColor = null;
    /// <summary> Icon後 Color </summary>
    public tk2dSprite m_IconSpriteShadowColor = null;

    /// <summary> Star Level </summary>
    public tk2dSprite m_starLevel = null;
    
    /// <summary> Lock Sprite </summary>
    public tk2dSprite m_LockSprite = null;

    // === 禮物盒部分 ===
    /// <summary> 禮物盒Content </summary>
    public UnityEngine.GameObject m_GiftBoxContent = null;

    /// <summary> 禮物盒Icon圖 </summary>
    public tk2dSpriteFromTexture m_GiftBoxIconSprite = null;
    /// <summary> 禮物盒Icon後圖 </summary>
    public tk2dSpriteFromTexture m_GiftBoxIconSpriteShadow = null;
    /// <summary> 禮物盒Icon Color </summary>
    public tk2dSprite m_GiftBoxIconSpriteColor = null;
    /// <summary> 禮物盒Icon後 Color </summary>
    public tk2dSprite m_GiftBoxIconSpriteShadowColor = null;

    /// <summary> 名稱 </summary>
    public UnityEngine.TextMesh m_GiftboxNameText = null;
    /// <summary> 數量 </summary>
    public TMPro.TextMeshPro m_GiftBoxAmountText = null;

    /// <summary> 召喚特效 </summary>
    GameObject m_SummonEffect;
    /// <summary> 星星特效 </summary>
    GameObject m_StarEffect;
    /// <summary> 禮物盒召喚特效 </summary>
    public UnityEngine.GameObject m_GiftBoxSummonEffect;
    /// <summary> 禮物盒數量特效 </summary>
    public UnityEngine.GameObject m_GiftBoxAmountEffect;

    /// <summary> 狀態Content </summary>
    public UnityEngine.GameObject m_StatusContent = null;

    /// <summary> 狀態短板 </summary>
    public tk2dSlicedSprite m_StatusShortBG = null;
    /// <summary> 狀態長板 </summary>
    public tk2dSlicedSprite m_StatusLongBG = null;

    /// <summary> Lock Button </summary>
    public tk2dUIItem m_LockButton = null;
    /// <summary> Lock Button Icon </summary>
    public tk2dSprite m_LockButtonIcon = null;

    /// <summary> BG Left </summary>
    public tk2dSlicedSprite m_BG_Left = null;

    /// <summary> BG Right </summary>
    public tk2dSlicedSprite m_BG_Right = null;

    /// <summary> 再召喚Content </summary>
    public UnityEngine.GameObject m_AgainButtonContent = null;

    /// <summary> 再召喚 </summary>
    public tk2dUIItem m_AgainSummonButton = null;
    /// <summary> 膠囊文字 </summary>
    public UnityEngine.TextMesh m_AgainSummonButtonText = null;
    /// <summary> 膠囊Disable貼圖 </summary>
    public tk2dSprite m_AgainSummonButton_Disable = null;
    /// <summary> 居民列表 </summary>
    public tk2dUIItem m_CitizenListButton = null;
    /// <summary> 居民文字 </summary>
    public UnityEngine.TextMesh m_CitizenListButtonText = null;

    /// <summary>
    /// Icon tween for the current reveal: pop in, then fade from black to white. Both the citizen
    /// and gift box reveals reuse these two fields, so each reveal kills the old pair first.
    /// </summary>
    private Sequence m_EffectSequence1 = null;
    /// <summary>
    /// Shadow tween running alongside m_EffectSequence1; it is always created and killed together
    /// with it.
    /// </summary>
    private Sequence m_EffectSequence2 = null;

    /// <summary>
    /// Set by PlaySummonAni. ENUM_GachaType_Citizen_GiftBox selects the citizen path; any other
    /// value selects the gift box path.
    /// </summary>
    public ENUM_GachaType m_GachaType { get; private set; }
    /// <summary>
    /// For the citizen path this is the key into the role's citizenData. For the gift box path it
    /// is passed to GiftBoxDB.GetData as a template id.
    /// </summary>
    public int m_SummonGUID { get; private set; }
    /// <summary>
    /// Stat rows filled by SetCitizenStatus: index 0 HP, 1 DPS, 2 defense, 3 gold, 4 sp.
    /// </summary>
    public S_Status[] m_Status = new S_Status[5];

    protected virtual void Awake()
    {
        // Lays out the type label row left to right: label, arrow, then the type name, each placed
        // after the previous item's rendered width.
        m_TypeText.text = String.Format("│ {0}", GameDataDB.StrID(119)); // 居民種類
        Bounds b = m_TypeText.GetComponent<UnityEngine.Renderer>().bounds;
        Vector3 pos = m_TypeArrow.transform.localPosition;
        // For example, a label at x 0 with a bounds width of 80 puts the arrow at 90, a 10-unit
        // gap.
        pos.x = m_TypeText.transform.localPosition.x + b.size.x + 10;
        m_TypeArrow.transform.localPosition = pos;

        b = m_TypeArrow.GetComponent<UnityEngine.Renderer>().bounds;
        pos = m_TypeNameText.transform.localPosition;
        // The offset uses the arrow's half width (extents) plus 5. For example, an arrow at 90
        // with extents 8 puts the name at 103.
        pos.x = m_TypeArrow.transform.localPosition.x + b.extents.x + 5;
        m_TypeNameText.transform.localPosition = pos;

        m_AgainSummonButtonText.text = GameDataDB.StrID(3114); // 再次召喚
        m_CitizenListButtonText.text = GameDataDB.StrID(3601); // 居民列表
    }

    void Start()
    {
        // Wires the five button handlers once for the screen's lifetime; each handler checks the
        // current state itself.
        InitPos();

        m_SkipButton.OnClickUIItem += this.OnSkipButtonClick;
        m_ReturnButton.OnClickUIItem += this.OnReturnButtonClick;
        m_AgainSummonButton.OnClickUIItem += this.OnAgainSummonButtonClick;
        m_CitizenListButton.OnClickUIItem += this.OnCitizenListButtonClick;
        m_LockButton.OnClickUIItem += this.OnLockButtonClick;

        // The skip collider covers the whole screen, so a tap anywhere during the animation skips
        // it.
        m_SkipButton.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1); // 全螢幕, 避免沒按到

        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2, SpriteHelper.GetScreenHeightForUI()); // 全螢幕左半邊
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2, SpriteHelper.GetScreenHeightForUI()); // 全螢幕右半邊
    }

    /// <summary>
    /// Returns the screen to its pre-animation state: content hidden, lock badge off, citizen icon
    /// tinted black. It then asks for the citizen's texture.
    /// </summary>
    void InitUI()
    {
        m_CitizenContent.gameObject.SetActive(false);
        m_GiftBoxContent.gameObject.SetActive(false);

        m_StatusContent.gameObject.SetActive(false);
        m_AgainButtonContent.gameObject.SetActive(false);

        m_LockButtonIcon.SetSprite("Icon_Lock");
        m_LockSprite.gameObject.SetActive(false);

        // 外表變數初始化
        m_IconSpriteColor.color = new Color(0, 0, 0);
        S_CitizenData citizenData = null;
        // A missing entry leaves citizenData null, which is logged below and leaves the icon
        // texture unchanged.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);
        if (citizenData != null)
        {
            S_Citizen_Tmp cs_Tmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
            if (cs_Tmp != null)
            {
                // The texture loads through the texture manager, which passes it to
                // SetCitizenTexture; the sprites are built from it there.
                string sprite_name = SpriteHelper.GetCitizenWholeSpriteName(cs_Tmp.ResID, cs_Tmp.StarLV);
                // 外表圖示
                Project2App.instance.m_TextureManager.DoPreLoadTexture(sprite_name, SetCitizenTexture);
            }
            else
            {
                UnityEngine.Debug.LogError("取居民樣板錯誤, GUID:" + citizenData.tmpID);
            }
        }
        else
        {
            UnityEngine.Debug.LogError("取居民資料錯誤, m_SummonGUID:" + m_SummonGUID);
        }
    }

    public override void Open()
    {
        // Puts the buttons in their animation state before opening: skip on, return off.
        SetButtonEnable(false);
        base.Open();
    }

    public override void Close()
    {
        base.Close();
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    public void SetButtonEnable(bool bEnable)
    {
        // The two buttons always have opposite states: during the animation only skip responds,
        // and afterwards only return does.
        m_SkipButton.enabled = !bEnable;
        m_ReturnButton.enabled = bEnable;
    }

    /// <summary>
    /// 設定召喚次數資訊
    /// </summary>
    public void SetSummonTimesData(S_ItemMall_Tmp itemMallTemplate, int remainTimes, bool bContinuous)
    {
        // Only stores the values; this screen's own flow does not depend on them.
        m_NowSummonTimesData.m_SummonItem = itemMallTemplate;
        m_NowSummonTimesData.m_RemainTimes = remainTimes;
        m_NowSummonTimesData.m_Continuous = bContinuous;
    }

    public void UpdateCountdown(float Value)
    {
    }

    public void PlaySummonAni(ENUM_GachaType gachaType, int GUID)
    {
        // Type and GUID must be stored before InitUI, because InitUI and every later phase read
        // them.
        m_GachaType = gachaType;
        m_SummonGUID = GUID;

        InitUI();
        if (m_GachaType == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
        {
            // 外表圖示
            SetCitizenStatus(GUID);
            // 把星星外表跟特效變數準備好
            SetCitizenSummonEffect();
            // The dialogue is queued only the first time a GUID is summoned; AddSummonedCitizen
            // marks it so repeat summons skip it.
            if (!Project2App.instance.m_GameDataManager.m_GameSystemData.IsInSummonedCitizen(GUID))
            {
                Singleton<GUIDialogue>.instance.AddCitizenDialogue(GUID);
                Project2App.instance.m_GameDataManager.m_GameSystemData.AddSummonedCitizen(GUID);
            }
        }
        else
        {
            SetGiftBoxSummonEffect();
        }
    }

    void StopLoopSoundEffect()
    {
        // Turns off looping on the shared audio source so the current loop ends after its pass
        // instead of being cut off.
        SoundEffect.GetAudioSource().loop = false;
    }

    void WaterDropToGroundSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20114);
    }

    void LightBallHitCenter()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20116);
    }

    void AbilitySSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20116);
    }

    void StopAllAbilityEffect()
    {
        foreach (GameObject obj in m_IncomStarEffectList)
        {
            // Hides the star-accumulation effects that the ShowAbilityEffect methods turn on.
            obj.SetActive(false);
        }
    }

    void ShowAbilityEffect1()
    {
        // Toggling off then on restarts the effect even if it is still active from an earlier
        // summon.
        m_IncomStarEffectList[0].gameObject.SetActive(false);
        m_IncomStarEffectList[0].gameObject.SetActive(true);
        // Each of the three effects gets a random angle in its own third of the circle: 0–119,
        // 120–239 and 240–359 degrees.
        m_IncomStarEffectList[0].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 119f));
        // The sound is delayed 0.2 seconds after the effect appears.
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    void ShowAbilityEffect2()
    {
        m_IncomStarEffectList[1].gameObject.SetActive(false);
        m_IncomStarEffectList[1].gameObject.SetActive(true);
        m_IncomStarEffectList[1].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(120f, 239f));
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    void ShowAbilityEffect3()
    {
        m_IncomStarEffectList[2].gameObject.SetActive(false);
        m_IncomStarEffectList[2].gameObject.SetActive(true);
        m_IncomStarEffectList[2].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(240f, 359f));
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    /// <summary>
    /// Undoes everything SetCitizenSummonEffect scheduled: hides the effects, cancels each pending
    /// timed call and stops playback. The skip path uses it.
    /// </summary>
    void CancelAbilityEffect()
    {
        StopAllAbilityEffect();

        CancelInvoke("ShowAbilityEffect1");
        CancelInvoke("ShowAbilityEffect2");
        CancelInvoke("ShowAbilityEffect3");
        StopLoopSoundEffect();
        CancelInvoke("StopLoopSoundEffect");
        CancelInvoke("WaterDropToGroundSoundEffect");
        CancelInvoke("LightBallHitCenter");
        CancelInvoke("AbilitySSoundEffect");
        SoundEffect.Stop();
    }

    void SetCitizenSummonEffect()
    {
        // 特效
        S_CitizenData citizenData = null;
        // No null check here, so this relies on PlaySummonAni being given a GUID that is present
        // in citizenData.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);
        S_Citizen_Tmp cs_Tmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        // The effect lists are indexed by star level minus one. For example, StarLV 3 selects
        // element 2 of each list.
        m_SummonEffect = m_SummonEffectList[cs_Tmp.StarLV - 1];
        m_SummonEffect.SetActive(true);
        m_StarEffect = m_StarEffectList[cs_Tmp.StarLV - 1];
        m_StarEffect.SetActive(true);
        // 外圖隱藏
        m_IconSpriteShadow.gameObject.SetActive(false);
        // 動畫時間倒數
        float from = m_PlaySummonAniTime;
        float to = 0;
        float time = from - to;
        // Stopping any running iTween first keeps an earlier countdown's oncomplete from firing in
        // the middle of this one.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time, "onupdate", "UpdateCountdown", "oncomplete", "OnSummonAniComplete"));
        UpdateCountdown(from);
        // The loop started at the end of this method stops at 6 seconds, just after the 5.5-second
        // countdown hands over to the reveal.
        Invoke("StopLoopSoundEffect", 6f);
        Invoke("WaterDropToGroundSoundEffect", 1.5f);
        Invoke("LightBallHitCenter", 3.5f);
        // Five one-shot sounds clustered between 3.5 and 4.25 seconds, before the summon phase
        // ends at 5.5.
        Invoke("LightBallHitCenter", 4f);
        Invoke("LightBallHitCenter", 4.1f);
        Invoke("LightBallHitCenter", 4.18f);
        Invoke("LightBallHitCenter", 4.25f);
        if (cs_Tmp.Type != ENUM_CitizenType.ENUM_CitizenType_STUFF) // 物資不應該有這些動作
        {
            // Each star effect is scheduled only when CalCitizenQuility returns 0 for that stat.
            // The times are 2.3, 2.9 and 3.5 seconds for HP, attack and defense.
            if (C_RoleDataEx.CalCitizenQuility(citizenData.quility_MaxHP) == 0)
            {
                Invoke("ShowAbilityEffect1", 2.3f);
            }
            if (C_RoleDataEx.CalCitizenQuility(citizenData.quility_Attack) == 0)
            {
                Invoke("ShowAbilityEffect2", 2.9f);
            }
            if (C_RoleDataEx.CalCitizenQuility(citizenData.quility_Defense) == 0)
            {
                Invoke("ShowAbilityEffect3", 3.5f);
            }
        }
        // The loop starts after all timed calls are scheduled, so the 6-second stop is measured
        // from the same moment.
        Project2App.PlaySoundEffectLoopByGUID(20115);
    }

    /// <summary>
    /// Second citizen phase: a 4-second countdown whose completion calls OnCitizenAniComplete. It
    /// stops any running iTween first for the same reason as the summon phase.
    /// </summary>
    public void PlayCitizenAni()
    {
        // 不管播什麼動畫，都要確保把 “時間倒數” 的部分設定完成
        float from = m_PlayCitizenAniTime;
        float to = 0;
        float time = from - to;
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time, "onupdate", "UpdateCountdown", "oncomplete", "OnCitizenAniComplete"));
        UpdateCountdown(from);
    }

    /// <summary>
    /// Shows the citizen's name, type and icon. With showEffect the icon pops in and brightens, and
    /// the star badge stays hidden. Without it the final look is set at once, the star badge
    /// appears and the first citizen dialogue is shown.
    /// </summary>
    public void ShowSummonCitizen(bool showEffect)
    {
        // 市民內容顯示
        m_CitizenContent.gameObject.SetActive(true);
        m_StatusContent.gameObject.SetActive(true);
        m_AgainButtonContent.gameObject.SetActive(true);
        // Starts with the short status panel and no follow-up buttons; OnCitizenAniComplete
        // switches to the long panel.
        ShowStatusUI(false);

        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);
        if (citizenData != null)
        {
            S_Citizen_Tmp cs_Tmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
            if (cs_Tmp != null)
            {
                // 角色名稱
                m_NameText.text = String.Format("{0}", GUICitizenListNew_Full.GetCitizenName(citizenData.nameID));
                m_NameText.GetComponent<MitOutlineText>().UpdateFont();

                // 種類名稱
                m_TypeNameText.text = String.Format("{0}", cs_Tmp.VocName_CH);
                m_TypeNameText.GetComponent<MitOutlineText>().UpdateFont();

                string starFullName = SpriteHelper.GetCitizenWholeSpriteName(cs_Tmp.ResID, cs_Tmp.StarLV);
                string starLV = "Big_Icon_Star" + cs_Tmp.StarLV;
                m_starLevel.SetSprite(starLV);
                m_starLevel.gameObject.SetActive(false);

                Vector3 pos = m_LockSprite.transform.localPosition;
                // Puts the lock badge just right of the type name: name x plus rendered name width
                // plus half the badge width, so the badge's center sits half its width past the
                // text.
                pos.x = m_TypeNameText.transform.localPosition.x + m_TypeNameText.GetComponent<Renderer>().bounds.size.x + (m_LockSprite.GetBounds().size.x / 2f);

                m_LockSprite.transform.localPosition = pos;

                // Kills any running reveal tweens without completing them, so two tweens never
                // write the same icon color or scale.
                if (m_EffectSequence1 != null)
                {
                    m_EffectSequence1.Kill(false);
                    m_EffectSequence2.Kill(false);
                    m_EffectSequence1 = m_EffectSequence2 = null;
                }

                if (showEffect)
                {
                    m_IconSpriteColor.color = new Color(0, 0, 0);
                    m_IconSprite.transform.localScale = new Vector3(0, 0, 1);
                    // The icon grows from 0 to 2 in 0.1 seconds and settles at 1.13 in another
                    // 0.1. It then fades from black to white over 1.8 seconds, 2 seconds in all.
                    m_EffectSequence1 = DOTween.Sequence().Append(m_IconSprite.transform.DOScale(new Vector3(2f, 2f, 1), 0.1f).SetEase(Ease.Linear))
                                                              .Append(m_IconSprite.transform.DOScale(new Vector3(1.13f, 1.13f, 1), 0.1f).SetEase(Ease.Linear))
                                                              .Append(DOTween.To(() => m_IconSpriteColor.color, x => m_IconSpriteColor.color = x, new Color(1, 1, 1, 1), 1.8f).SetEase(Ease.Linear));

                    m_IconSpriteShadowColor.color = new Color(1, 1, 1, 1);
                    m_IconSpriteShadow.transform.localScale = new Vector3(1.13f, 1.13f, 1);

                    m_IconSpriteShadow.gameObject.SetActive(true);

                    // At the same time, the shadow copy grows from 1.13 to 1.33 while its alpha
                    // goes from 1 to 0 over 1 second, giving an expanding glow.
                    m_EffectSequence2 = DOTween.Sequence().Append(m_IconSpriteShadow.transform.DOScale(new Vector3(1.33f, 1.33f, 1), 1f).SetEase(Ease.Linear))
                                                              .Join(DOTween.To(() => m_IconSpriteShadowColor.color, x => m_IconSpriteShadowColor.color = x, new Color(1, 1, 1, 0), 1f).SetEase(Ease.Linear));

                    Invoke("CitizenShowUpSoundEffect", 0.2f);
                    Invoke("StarShowUpSoundEffect", 0.2f);
                }
                else
                {
                    // 外表圖示
                    m_IconSpriteColor.color = new Color(1, 1, 1);
                    // 1.13 matches the scale the animated path ends on, so skipping leaves the
                    // icon at the same size.
                    m_IconSprite.transform.localScale = new Vector3(1.13f, 1.13f, 1);
                    m_IconSpriteShadow.gameObject.SetActive(false);
                    m_starLevel.gameObject.SetActive(true);

                    // Only the non-animated display opens the first citizen dialogue, so it
                    // appears once the reveal is finished or skipped.
                    Singleton<GUIDialogue>.instance.ShowFirstCitizenDialogue();
                }
            }
        }
    }

    void SetCitizenTexture(UnityEngine.Texture texture)
    {
        // Both sprites are built from the same texture, centered, so the shadow lies exactly under
        // the icon before its tween scales it.
        m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_IconSpriteShadow.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    void SetCitizenStatus(int GUID)
    {
        S_CitizenData citizenData = null;
        // With no entry for the GUID the method returns and leaves the stat rows as they were.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out citizenData);
        if (citizenData == null)
        {
            return;
        }

        // HP
        int nHP = Mathf.FloorToInt(citizenData.maxHP);
        // Any value of 0 or below shows "--" and hides the quality sprite; positive values are
        // shown with their quality grade.
        if (nHP <= 0)
        {
            m_Status[0].m_Text.text = "--";
            m_Status[0].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            // Floored, then grouped with N0. For example, maxHP 1234.7 becomes 1234 and displays
            // as "1,234" under a culture that groups with commas.
            m_Status[0].m_Text.text = string.Format("{0:N0}", nHP);
            m_Status[0].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_MaxHP));
            m_Status[0].m_QuilitySprite.gameObject.SetActive(true);
        }

        // DPS
        int nAS = GUICitizenListNew_Full.GetCitizenAttackDPS(citizenData.guid);
        if (nAS <= 0)
        {
            m_Status[1].m_Text.text = "--";
            m_Status[1].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            // DPS comes from GUICitizenListNew_Full rather than citizenData and is shown per
            // second. For example, 56 displays as "56/s".
            m_Status[1].m_Text.text = string.Format("{0:N0}/s", nAS);
            m_Status[1].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_Attack));
            m_Status[1].m_QuilitySprite.gameObject.SetActive(true);
        }

        // Defence
        int nDefence = Mathf.FloorToInt(citizenData.defense);
        if (nDefence <= 0)
        {
            m_Status[2].m_Text.text = "--";
            m_Status[2].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[2].m_Text.text = string.Format("{0:N0}", nDefence);
            m_Status[2].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_Defense));
            m_Status[2].m_QuilitySprite.gameObject.SetActive(true);
        }

        // 物資
        int nGold = citizenData.gold;
        // Gold and sp have no zero case here; ConvertProduceAbility formats whatever value they
        // hold.
        m_Status[3].m_Text.text = WelriNia.ConvertProduceAbility(nGold);
        // 食物
        int nSP = citizenData.sp;
        m_Status[4].m_Text.text = WelriNia.ConvertProduceAbility(nSP);
    }

    /// <summary>
    /// Gift box path: starts both box effects and a 7-second countdown that ends in
    /// OnCitizenAniComplete. The box itself appears at 4.1 seconds, just after the loop sound is
    /// set to stop at 4.
    /// </summary>
    void SetGiftBoxSummonEffect()
    {
        // 特效
        m_GiftBoxSummonEffect.SetActive(true);
        m_GiftBoxAmountEffect.SetActive(true);
        // 外圖隱藏
        m_IconSpriteShadow.gameObject.SetActive(false);
        // 動畫時間倒數
        float from = m_PlayGiftBoxSummonAniTime;
        float to = 0;
        float time = from - to;
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time, "onupdate", "UpdateCountdown", "oncomplete", "OnCitizenAniComplete"));

        // The amount label stays hidden until the reveal turns it on.
        m_GiftBoxAmountText.gameObject.SetActive(false);
        Invoke("WaterDropToGroundSoundEffect", 1.5f);
        Invoke("StopLoopSoundEffect", 4f);
        Invoke("SetGiftBoxEffect", 4.1f);

        Project2App.PlaySoundEffectLoopByGUID(20115);
    }

    void SetGiftBoxEffect()
    {
        // A parameterless wrapper so the reveal can be scheduled by Invoke, which cannot pass the
        // showEffect argument.
        ShowGiftBoxEffect(true);
    }

    void ShowGiftBoxEffect(bool showEffect)
    {
        m_GiftBoxContent.gameObject.SetActive(true);

        // A null template leaves the content shown but with its fields unchanged.
        S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(m_SummonGUID);
        if (giftBox != null)
        {
            m_GiftboxNameText.text = giftBox.Name_CH;
            m_GiftboxNameText.GetComponent<MitOutlineText>().UpdateFont();

            // Only the first entry in Gifts is displayed.
            S_GiftData giftData = giftBox.Gifts[0];
            // The icon number is offset from 13006 by the gift type's value minus 7. For example,
            // a Type value of 9 gives 13008 and the sprite name "I_Icon13008".
            int icon_num = 13006 + ((int)giftData.Type - 7);
            string sprite_name = String.Format("I_Icon{0}", icon_num);
            Project2App.instance.m_TextureManager.DoPreLoadTexture(sprite_name, SetGiftTexture);
            // The amount text stays hidden until ShowGiftBoxAmount runs, 0.4 seconds into the
            // reveal; a reveal without the effect shows it at once.
            m_GiftBoxAmountText.text = String.Format("X{0}", giftData.Count);

            if (m_EffectSequence1 != null)
            {
                m_EffectSequence1.Kill(false);
                m_EffectSequence2.Kill(false);
                m_EffectSequence1 = m_EffectSequence2 = null;
            }

            if (showEffect)
            {
                m_GiftBoxIconSpriteColor.color = new Color(0, 0, 0);
                m_GiftBoxIconSprite.transform.localScale = new Vector3(0, 0, 1);
                // Same pop-in as the citizen icon, but it settles at scale 1 instead of 1.13, then
                // fades from black to white over 1.8 seconds.
                m_EffectSequence1 = DOTween.Sequence().Append(m_GiftBoxIconSprite.transform.DOScale(new Vector3(2f, 2f, 1), 0.1f).SetEase(Ease.Linear))
                                                          .Append(m_GiftBoxIconSprite.transform.DOScale(new Vector3(1f, 1f, 1), 0.1f).SetEase(Ease.Linear))
                                                          .Append(DOTween.To(() => m_GiftBoxIconSpriteColor.color, x => m_GiftBoxIconSpriteColor.color = x, new Color(1, 1, 1, 1), 1.8f).SetEase(Ease.Linear));

                m_GiftBoxIconSpriteShadowColor.color = new Color(1, 1, 1, 1);
                m_GiftBoxIconSpriteShadow.transform.localScale = new Vector3(1f, 1f, 1);

                m_GiftBoxIconSpriteShadow.gameObject.SetActive(true);

                // The shadow grows from 1 to 1.2 while its alpha goes from 1 to 0 over 1 second.
                m_EffectSequence2 = DOTween.Sequence().Append(m_GiftBoxIconSpriteShadow.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 1f).SetEase(Ease.Linear))
                                                          .Join(DOTween.To(() => m_GiftBoxIconSpriteShadowColor.color, x => m_GiftBoxIconSpriteShadowColor.color = x, new Color(1, 1, 1, 0), 1f).SetEase(Ease.Linear));

                Invoke("CitizenShowUpSoundEffect", 0.2f);
                Invoke("ShowGiftBoxAmount", 0.4f);
            }
            else
            {
                // 外表圖示
                m_GiftBoxIconSpriteColor.color = new Color(1, 1, 1);
                m_GiftBoxIconSprite.transform.localScale = new Vector3(1f, 1f, 1);
                m_GiftBoxIconSpriteShadow.gameObject.SetActive(false);
                // The skip path shows the amount at once, because ShowGiftBoxAmount has been
                // cancelled.
                m_GiftBoxAmountText.gameObject.SetActive(true);
            }
        }
    }

    void SetGiftTexture(UnityEngine.Texture texture)
    {
        // The gift box icon and its shadow share one texture, anchored at the center like the
        // citizen sprites.
        m_GiftBoxIconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_GiftBoxIconSpriteShadow.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    void ShowGiftBoxAmount()
    {
        // Plays the star sound and reveals the amount together, 0.4 seconds into the animated gift
        // box reveal.
        StarShowUpSoundEffect();
        m_GiftBoxAmountText.gameObject.SetActive(true);
    }

    void CancelGiftBoxEffectInvoke()
    {
        // Cancels the gift box's pending reveal and amount display. CancelAbilityEffect already
        // cancels the shared sounds for the skip path.
        StopLoopSoundEffect();
        CancelInvoke("SetGiftBoxEffect");
        CancelInvoke("ShowGiftBoxAmount");
    }

    void CitizenShowUpSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20118);
    }

    void StarShowUpSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20122);
    }

    void CancelAllCitizenSoundEffect()
    {
        // Cancels the show-up sound scheduled by either reveal, in case skip is pressed during its
        // 0.2-second delay.
        CancelInvoke("CitizenShowUpSoundEffect");
    }

    /// <summary>
    /// 當前召喚動畫播完
    /// </summary>
    public void OnSummonAniComplete()
    {
        // 顯示市民
        ShowSummonCitizen(true);
        // Reached through the summon countdown's oncomplete. It starts the animated reveal and the
        // 4-second countdown that leads to OnCitizenAniComplete.
        PlayCitizenAni();
    }

    /// <summary>
    /// 當前市民動畫播完
    /// </summary>
    public void OnCitizenAniComplete()
    {
        // The finished state for both paths, reached from the countdown or from skip. It clears
        // effects, redraws the citizen without animation, hands control to the return button and
        // shows the full status panel.
        StopAllEffectObject();
        StopAllAbilityEffect();

        if (m_GachaType == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
        {
            // Redrawing without the effect resets icon scale and color and shows the star badge,
            // whatever state the tweens stopped in.
            ShowSummonCitizen(false);
        }

        SetButtonEnable(true);
        ShowStatusUI(true);
    }

    void ShowStatusUI(bool isCompleted)
    {
        if (isCompleted)
        {
            m_StatusShortBG.gameObject.SetActive(false);
            m_StatusLongBG.gameObject.SetActive(true);

            m_LockButton.gameObject.SetActive(true);
            m_AgainSummonButton.gameObject.SetActive(true);
            m_CitizenListButton.gameObject.SetActive(true);

            // Again-summon stays visible but is disabled, with its disabled overlay shown, when
            // the chip amount for m_ItemmallGUID is 0 or less.
            if (WelriNia.GetCitizenChipCanChangeAmountByGUID(m_ItemmallGUID) > 0)
            {
                m_AgainSummonButton_Disable.gameObject.SetActive(false);
                m_AgainSummonButton.enabled = true;
            }
            else
            {
                m_AgainSummonButton_Disable.gameObject.SetActive(true);
                m_AgainSummonButton.enabled = false;
            }
        }
        else
        {
            // The short panel and hidden buttons are used while the reveal is still playing.
            m_StatusShortBG.gameObject.SetActive(true);
            m_StatusLongBG.gameObject.SetActive(false);

            m_LockButton.gameObject.SetActive(false);
            m_AgainSummonButton.gameObject.SetActive(false);
            m_CitizenListButton.gameObject.SetActive(false);
        }
    }

    void StopAllEffectObject()
    {
        // m_SummonEffect and m_StarEffect are set together in SetCitizenSummonEffect, so one null
        // check covers both. Clearing them makes a second call skip this block.
        if (m_SummonEffect != null)
        {
            m_SummonEffect.SetActive(false);
            m_SummonEffect = null;
            m_StarEffect.SetActive(false);
            m_StarEffect = null;
        }
        m_GiftBoxSummonEffect.SetActive(false);
        m_GiftBoxAmountEffect.SetActive(false);
    }

    void OnSkipButtonClick(tk2dUIItem uiItem)
    {
        // After a skip or at the end of the animation, SetButtonEnable(true) disables the skip
        // button, so later taps do nothing here.
        if (!m_SkipButton.enabled)
        {
            return;
        }
        StopAllEffectObject();
        CancelAbilityEffect();
        CancelAllCitizenSoundEffect();
        CancelGiftBoxEffectInvoke();

        SetButtonEnable(true);

        ShowStatusUI(true);

        // Stops the countdown so its oncomplete cannot run the completion steps a second time
        // after this handler.
        iTween.Stop(gameObject);

        // 市民內容顯示
        if (m_GachaType == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
        {
            ShowSummonCitizen(false);
        }
        else
        {
            ShowGiftBoxEffect(false);
        }
        // Runs the same completion steps as a naturally finished animation, after the content has
        // been drawn in its final state.
        OnCitizenAniComplete();
    }

    void OnReturnButtonClick(tk2dUIItem uiItem)
    {
        Close();
    }

    void OnAgainSummonButtonClick(tk2dUIItem uiItem)
    {
        // With no free citizen space, the summon is not made; one of two dialogs opens instead,
        // depending on CheckIfCanBuyMaxCitizen.
        if (Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace() <= 0)
        {
            if(!CheckIfCanBuyMaxCitizen())
                return;

            ShowOpenCitizenListOrBuyMaxCitizenMessage();
        }
        else
        {
            // With space available, the summon request goes back to the item mall screen, which
            // starts the next summon.
            if (WelriNia.GetCitizenChipCanChangeAmountByGUID(m_ItemmallGUID) > 0)
            {
                Singleton<GUIItemMall>.instance.CallCitizenSummon();
            }
            else
            {
                UnityEngine.Debug.LogError("OnAgainSummonButtonClick - 可召喚次數 <= 0");
            }
        }
    }

    bool CheckIfCanBuyMaxCitizen()
    {
        // When the result is false, this shows a dialog whose OK button opens the citizen list.
        // The caller then returns without anything further.
        bool result = WelriNia.CheckIfCanBuyMaxCitizen();
        if (!result)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3122));
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(102)); //Cancel
            Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601)); //居民列表
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnCitizenListButtonClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }

        return result;
    }

    void ShowOpenCitizenListOrBuyMaxCitizenMessage()
    {
        // Offers two ways out: cancel closes this screen and switches the item mall tab, and OK
        // opens the citizen list.
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));  //回補給商店
        Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601)); //居民列表
        Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnCitizenListButtonClick);
        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    public void SetCallStore(tk2dUIItem uiItem)
    {
        Close();
        // Closes this screen and sets the item mall's tab group to index 1.
        Singleton<GUIItemMall>.instance.m_TagToggleButtonGroup.SelectedIndex = 1;
    }

    void OnCitizenListButtonClick(tk2dUIItem uiItem)
    {
        // Closes both this screen and the item mall before opening the citizen list, so the list
        // is not layered over them.
        Close();
        Singleton<GUIItemMall>.instance.Close();
        Singleton<GUICitizenListNew_Full>.instance.OpenEX();
    }

    void OnLockButtonClick(tk2dUIItem uiItem)
    {
        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);
        if (citizenData == null)
        {
            return;
        }

        // Sends the opposite of the current lock flag as an int. For example, a locked citizen
        // sends 0 and an unlocked one sends 1. The icons are updated by RefreshLockStatus, not
        // here.
        JsonSlot_Farm.SetCitizenStaffLock(m_SummonGUID, Convert.ToInt32(!citizenData.optionFlag.StuffLock));
    }

    public void RefreshLockStatus()
    {
        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);
        if (citizenData == null)
        {
            return;
        }

        // When locked, the button shows the "Icon_Unlock" sprite and the lock badge beside the
        // type name is shown. When unlocked, the button shows "Icon_Lock" and the badge is hidden.
        if (citizenData.optionFlag.StuffLock)
        {
            m_LockButtonIcon.SetSprite("Icon_Unlock");
        }
        else
        {
            m_LockButtonIcon.SetSprite("Icon_Lock");
        }
        m_LockSprite.gameObject.SetActive(citizenData.optionFlag.StuffLock);
    }

    /// <summary>
    /// Holds the summon settings stored by SetSummonTimesData: the item, remaining count and
    /// whether summons continue automatically.
    /// </summary>
    public class S_SummonTimesData
    {
        /// <summary>
        /// 要召喚的物品
        /// </summary>
        public S_ItemMall_Tmp m_SummonItem;

        /// <summary>
        /// 剩餘召喚次數
        /// </summary>
        public int m_RemainTimes;

        /// <summary>
        /// 播放完動畫是否自動下一次
        /// </summary>
        public bool m_Continuous;

        public S_SummonTimesData()
        {
            // Starts at no remaining summons and no auto-continue; m_SummonItem stays null until
            // SetSummonTimesData assigns it.
            m_RemainTimes = 0;
            m_Continuous = false;
        }
    }
}
