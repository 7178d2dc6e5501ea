/*
 * Plays the reveal animation for one summon result inside the summon menu, driven by iTween
 * countdowns and timed `Invoke` calls rather than by `Update`. `Open` hides every panel and
 * snapshots the player's gold, SP and item-mall points. `PlaySummonAni` then picks one of two
 * paths. For the Test gacha type it fills the citizen's stat rows and runs a 5.5 s summon effect
 * whose completion reveals the citizen and starts a 4 s countdown. For any other type it runs a 7
 * s gift-box effect that reveals the first gift at 4.1 s and adds its count to the snapshot once,
 * guarded by `m_DoUpdateProperty`. Both paths end in `OnCitizenAniComplete`, which hands control
 * back to `GUISummon`; the skip, skip-all and break handlers cancel the pending timers and jump to
 * that end state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TMPro;
using DG.Tweening;

[PrefabAttribute("Prefabs/HUD/Menu/SummonAniMenu")]
public class GUISummonAni : Singleton<GUISummonAni>
{
    /// <summary>
    /// Countdown lengths in seconds. Each becomes both the `from` value and the duration of an
    /// iTween `ValueTo`, so it is the delay before that tween's `oncomplete` callback fires.
    /// </summary>
    public const float m_PlaySummonAniTime = 5.5f;
    public const float m_PlayCitizenAniTime = 4;
    public const float m_PlayGiftBoxSummonAniTime = 7;

    public tk2dUIItem m_BreakButton;
    public TextMesh m_BreakButtonText;

    public tk2dUIItem m_SkipAllButton;
    public TextMesh m_SkipAllButtonText;

    public tk2dUIItem m_SkipButton;
    public TextMesh m_SkipButtonText;

    public GameObject m_CitizenContent;
    public TextMesh m_NameText;
    public TextMesh m_TypeText;
    public tk2dSprite m_TypeArrow;
    public TextMesh m_TypeNameText;
    public tk2dSpriteFromTexture m_IconSprite;
    public tk2dSpriteFromTexture m_IconSpriteShadow;
    public tk2dSprite m_IconSpriteColor;
    public tk2dSprite m_IconSpriteShadowColor;
    public tk2dSprite m_starLevel;

    public GameObject m_GiftBoxContent;
    public tk2dSpriteFromTexture m_GiftBoxIconSprite;
    public tk2dSpriteFromTexture m_GiftBoxIconSpriteShadow;
    public tk2dSprite m_GiftBoxIconSpriteColor;
    public tk2dSprite m_GiftBoxIconSpriteShadowColor;
    public TextMesh m_GiftboxNameText;
    public TextMeshPro m_GiftBoxAmountText;

    /// <summary>
    /// Set from the star-level lists in `SetCitizenSummonEffect` and always assigned together, so
    /// `StopAllEffectObject` checks only `m_SummonEffect` before clearing both.
    /// </summary>
    GameObject m_SummonEffect;
    GameObject m_StarEffect;
    public GameObject m_GiftBoxSummonEffect;
    public GameObject m_GiftBoxAmountEffect;

    /// <summary>
    /// Indexed by `StarLV - 1`, so a 1-star citizen uses element 0; each list needs an entry for
    /// the highest star level that can be summoned.
    /// </summary>
    public List<GameObject> m_SummonEffectList = new List<GameObject>();
    public List<GameObject> m_StarEffectList = new List<GameObject>();
    /// <summary>
    /// Elements 0, 1 and 2 are the HP, attack and defence stars used by `ShowAbilityEffect1` to
    /// `ShowAbilityEffect3`.
    /// </summary>
    public List<GameObject> m_IncomStarEffectList = new List<GameObject>();

    public tk2dSlicedSprite m_StatusContent;
    /// <summary>
    /// `SetCitizenStatus` fills the rows in this order: 0 HP, 1 attack per second, 2 defence, 3
    /// gold, 4 SP.
    /// </summary>
    public S_Status[] m_Status = new S_Status[5];

    /// <summary>
    /// First gift of the current gift box, captured in `PlaySummonAni`. If that lookup fails, the
    /// value from an earlier summon is kept.
    /// </summary>
    private S_GiftData m_GiftData;
    /// <summary>
    /// Balances captured in `Open`. `UpdatePropertyValue` keeps adding gift counts to them, so the
    /// header shows a running total across consecutive summons until the menu is opened again.
    /// </summary>
    private int m_OriginalGold = 0;
    private int m_OriginalSp = 0;
    private int m_OriginalItemmallPoint = 0;
    /// <summary>
    /// Reset to false at the start of each gift-box summon and set by `UpdatePropertyValue`. This
    /// lets both the reveal path and skip-all call it while the gift count is added at most once.
    /// </summary>
    private bool m_DoUpdateProperty = false;

    /// <summary>
    /// Icon pop-in tween and shadow fade tween. They are created and killed as a pair, which is why
    /// only the first is null-checked before both are killed.
    /// </summary>
    Sequence m_EffectSequence1;
    Sequence m_EffectSequence2;

    public ENUM_GachaType m_GachaType { get; private set; }

    public int m_SummonGUID { get; private set; }

    /// <summary>
    /// `m_SummonItem.GUID` is passed to `GUISummon.SetSelectSlotIDByGUID` when the animation ends,
    /// is broken off, or is skipped, so it must be set before any of those run.
    /// </summary>
    public GUISummonAni.S_SummonTimesData m_NowSummonTimesData = new GUISummonAni.S_SummonTimesData();

    public class S_SummonTimesData
    {
        public S_ItemMall_Tmp m_SummonItem;
        public int m_RemainTimes; //-1是無限次
        public bool m_Continuous; //是否連抽

        public S_SummonTimesData()
        {
            m_RemainTimes = 0;
            m_Continuous = false;
        }
    }

    /// <summary>
    /// Lays out the type row from left to right. The arrow goes 10 units past the rendered width of
    /// the type label, and the type name goes 5 units past the arrow's half-width. For example, a
    /// label at x=0 that renders 40 wide puts the arrow at x=50.
    /// </summary>
    protected virtual void Awake()
    {
        m_TypeText.text = string.Format("│ {0}",GameDataDB.StrID(119));
        Bounds tempBounds = m_TypeText.GetComponent<Renderer>().bounds;
        Vector3 tempVec = m_TypeArrow.transform.localPosition;
        tempVec.x = m_TypeText.transform.localPosition.x + tempBounds.size.x + 10;
        m_TypeArrow.transform.localPosition = tempVec;

        tempBounds = m_TypeArrow.GetComponent<Renderer>().bounds;
        tempVec = m_TypeNameText.transform.localPosition;
        tempVec.x = m_TypeArrow.transform.localPosition.x + tempBounds.extents.x + 5;
        m_TypeNameText.transform.localPosition = tempVec;
    }

    // Use this for initialization
    void Start()
    {
        // Parents the menu under the summon menu's reference point and takes the prefab's x and y
        // but forces z to 0.
        SetParent(Singleton<GUISummon>.instance.m_SummonAniMenu_RefPos);
        if (m_Prefab != null)
        {
            transform.localPosition = Singleton<GUISummonAni>.m_Prefab.transform.localPosition;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        }

        m_BreakButton.OnClickUIItem += OnBreakButtonClick;

        m_SkipAllButton.OnClickUIItem += OnSkipAllButtonClick;
        
        m_SkipButton.OnClickUIItem += OnSkipButtonClick;

        m_BreakButtonText.text = string.Format(GameDataDB.StrID(3111));
        m_SkipAllButtonText.text = string.Format(GameDataDB.StrID(3112));
        m_SkipButtonText.text = string.Format(GameDataDB.StrID(3113));
        // The skip button's collider covers the whole screen, so a tap anywhere during the
        // animation counts as a skip.
        m_SkipButton.GetComponent<BoxCollider>().size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);
    }

    void Update()
    {
    }


    #region public functions
    /// <summary>
    /// Panels start hidden because `PlaySummonAni` and the reveal steps turn them on. The snapshot
    /// is taken here, before any gift is counted, so `UpdatePropertyValue` can add to it locally.
    /// </summary>
    public override void Open()
    {
        m_CitizenContent.gameObject.SetActive(false);
        m_GiftBoxContent.gameObject.SetActive(false);
        m_StatusContent.gameObject.SetActive(false);

        Singleton<GUISummon>.instance.SetButtonEnable(false);

        Singleton<GUISummon>.instance.m_CloseButton.gameObject.SetActive(false);
        Singleton<GUISummon>.instance.m_ReturnButton.gameObject.SetActive(true);

        m_OriginalGold = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.gold;
        m_OriginalSp = Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.sp;
        m_OriginalItemmallPoint = Project2App.instance.roleSystem.m_PlayerRoleData.GetItemMallPoint();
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

    /// <summary>
    /// Toggles the `enabled` flag only. The skip handlers test that flag themselves and return
    /// early, so clearing it is what blocks a second click.
    /// </summary>
    public void SetButtonEnable(bool bEnable)
    {
        m_SkipAllButton.enabled = bEnable;
        m_SkipButton.enabled = bEnable;
    }

    public void SetSummonTimesData(S_ItemMall_Tmp itemMallTemplate, int remainTimes, bool bContinuous)
    {
        m_NowSummonTimesData.m_SummonItem = itemMallTemplate;
        m_NowSummonTimesData.m_RemainTimes = remainTimes;
        m_NowSummonTimesData.m_Continuous = bContinuous;
    }

    /// <summary>
    /// `onupdate` target of every countdown tween, which passes the current value between `from`
    /// and 0. The body is empty, so the tweens act only as timers for their `oncomplete` callbacks.
    /// </summary>
    public void UpdateCountdown(float Value)
    {
    }

    #endregion

    #region 召喚動畫
    /// <summary>
    /// Starts one result's animation. All three panels are hidden first so a previous result does
    /// not stay visible while the new effect plays.
    /// </summary>
    public void PlaySummonAni(ENUM_GachaType gachaType, int GUID)
    {
        m_CitizenContent.gameObject.SetActive(false);
        m_GiftBoxContent.gameObject.SetActive(false);
        m_StatusContent.gameObject.SetActive(false);

        m_GachaType = gachaType;
        m_SummonGUID = GUID;

        // The Test gacha type is the only citizen path; every other type is treated as a gift box
        // whose ID is `GUID`.
        if(m_GachaType == ENUM_GachaType.ENUM_GachaType_Test)
        {
            SetCitizenStatus(GUID);

            SetCitizenSummonEffect();
        }
        else
        {
            SetGiftBoxSummonEffect();
            m_DoUpdateProperty = false;
            S_GiftBox_Tmp giftBoxTmp = GameDataDB.GiftBoxDB.GetData(m_SummonGUID);
            if(giftBoxTmp != null)
            {
                // Only the first gift of a box is used for the balance update, matching
                // `ShowGiftBoxEffect`, which also shows only `Gifts[0]`.
                S_GiftData tempGiftData = giftBoxTmp.Gifts[0];
                if(tempGiftData != null)
                    m_GiftData = tempGiftData;
            }
        }
    }

    /// <summary>
    /// Turns off looping on the shared audio source, so the clip started by
    /// `PlaySoundEffectLoopByGUID` ends at the end of its current pass instead of repeating.
    /// </summary>
    void StopLoopSoundEffect()
    {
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

    /// <summary>
    /// Hides every attribute star; it is used both when the animation finishes and when it is
    /// skipped.
    /// </summary>
    void StopAllAbilityEffect()
    {
        foreach (GameObject star in m_IncomStarEffectList)
        {
            star.SetActive(false);
        }
    }

    //顯示【體力】屬性的旋轉七星星星特效
    void ShowAbilityEffect1()
    {
        // Switching the star off and on again restarts its effect even if it is already active.
        // Each star's random angle comes from its own third of the circle (0–119, 120–239 or
        // 240–359), so the three stars never share a range.
        m_IncomStarEffectList[0].gameObject.SetActive(false);
        m_IncomStarEffectList[0].gameObject.SetActive(true);
        m_IncomStarEffectList[0].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0.0f, 119.0f));
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    //顯示【攻擊】屬性的旋轉七星星星特效
    void ShowAbilityEffect2()
    {
        m_IncomStarEffectList[1].gameObject.SetActive(false);
        m_IncomStarEffectList[1].gameObject.SetActive(true);
        m_IncomStarEffectList[1].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(120.0f, 239.0f));
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    //顯示【防禦】屬性的旋轉七星星星特效
    void ShowAbilityEffect3()
    {
        m_IncomStarEffectList[2].gameObject.SetActive(false);
        m_IncomStarEffectList[2].gameObject.SetActive(true);
        m_IncomStarEffectList[2].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(240.0f, 359.0f));
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    //取消屬性特效的相關Invoke与音效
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

    /// <summary>
    /// Builds the citizen summon timeline, measured from this call. The drop sound plays at 1.5 s
    /// and the attribute stars at 2.3, 2.9 and 3.5 s. Five hit sounds play between 3.5 and 4.25 s,
    /// and `OnSummonAniComplete` runs at 5.5 s. The loop sound is released at 6 s, after the
    /// citizen reveal has begun.
    /// </summary>
    void SetCitizenSummonEffect()
    {
        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);

        S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

        // The effect prefab is chosen by star level; for example, `StarLV` 3 uses element 2 of
        // each list.
        m_SummonEffect = m_SummonEffectList[citizenTmp.StarLV - 1];
        m_SummonEffect.SetActive(true);

        m_StarEffect = m_StarEffectList[citizenTmp.StarLV - 1];
        m_StarEffect.SetActive(true);

        m_IconSpriteShadow.gameObject.SetActive(false);

        {
            float fromValue = m_PlaySummonAniTime;
            float toValue = 0;
            float time = fromValue - toValue;
            // Stopping any running tween first keeps an earlier countdown's `oncomplete` from
            // firing on top of the new one.
            iTween.Stop(this.gameObject);
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", fromValue,
                "to", toValue,
                "time", time,
                "onupdate", "UpdateCountdown",
                "oncomplete", "OnSummonAniComplete"));
        }
        // Pushes the starting value immediately, because the tween's first `onupdate` only arrives
        // on a later frame.
        UpdateCountdown(m_PlaySummonAniTime);

        Invoke("StopLoopSoundEffect", 6);
        Invoke("WaterDropToGroundSoundEffect", 1.5f);
        Invoke("LightBallHitCenter", 3.5f);
        Invoke("LightBallHitCenter", 4.0f);
        Invoke("LightBallHitCenter", 4.1f);
        Invoke("LightBallHitCenter", 4.18f);
        Invoke("LightBallHitCenter", 4.25f);

        //如果是【集合稀有度】則不顯示屬性特效
        if (citizenTmp.Type != ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            if (C_RoleDataEx.CalCitizenQuility(citizenData.quility_MaxHP) == 0)
                Invoke("ShowAbilityEffect1", 2.3f);
            if (C_RoleDataEx.CalCitizenQuility(citizenData.quility_Attack) == 0)
                Invoke("ShowAbilityEffect2", 2.9f);
            if (C_RoleDataEx.CalCitizenQuility(citizenData.quility_Defense) == 0)
                Invoke("ShowAbilityEffect3", 3.5f);
        }

        Project2App.PlaySoundEffectLoopByGUID(20115);
    }

    /// <summary>
    /// Second phase of the citizen path. It restarts the countdown for 4 s and ends in
    /// `OnCitizenAniComplete`.
    /// </summary>
    public void PlayCitizenAni()
    {
        {
            float fromValue = m_PlayCitizenAniTime;
            float toValue = 0;
            float time = fromValue - toValue;
            iTween.Stop(this.gameObject);
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", fromValue,
                "to", toValue,
                "time", time,
                "onupdate", "UpdateCountdown",
                "oncomplete", "OnCitizenAniComplete"));
        }
        UpdateCountdown(m_PlayCitizenAniTime);
    }

    /// <summary>
    /// Fills the citizen panel. With `showEffect` set, the icon pops from scale 0 to 2 to 1.13 over
    /// 0.2 s, then fades from black to white over 1.8 s. At the same time a white copy grows from
    /// 1.13 to 1.33 while fading out over 1 s. Without the effect, the icon is set straight to its
    /// final look and the star badge is shown.
    /// </summary>
    public void ShowSummonCitizen(bool showEffect)
    {
        m_CitizenContent.gameObject.SetActive(true);
        m_StatusContent.gameObject.SetActive(true);

        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);
        if (citizenData != null)
        {
            S_Citizen_Tmp citizenTmp = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
            if (citizenTmp != null)
            {
                m_NameText.text = string.Format("{0}",GUICitizenListNew_Full.GetCitizenName(citizenData.nameID));
                m_NameText.GetComponent<DalvitixOutlineText>().UpdateFont();

                m_TypeNameText.text = string.Format("{0}", citizenTmp.VocName_CH);
                m_TypeNameText.GetComponent<DalvitixOutlineText>().UpdateFont();

                string iconSpriteName = SpriteHelper.GetCitizenWholeSpriteName(citizenTmp.ResID, citizenTmp.StarLV);
                Project2App.instance.m_TextureManager.DoPreLoadTexture(iconSpriteName, SetCitizenTexture);

                // The badge sprite name comes from the star level; for example, `StarLV` 4 gives
                // "Big_Icon_Star4".
                string starIconSpriteName = "Big_Icon_Star" + citizenTmp.StarLV.ToString();
                m_starLevel.SetSprite(starIconSpriteName);
                m_starLevel.gameObject.SetActive(false);

                // Kills any pair still running so two tweens never drive the same sprite.
                // `Kill(false)` leaves values where they are instead of jumping to the end.
                if(m_EffectSequence1 != null)
                {
                    m_EffectSequence1.Kill(false);
                    m_EffectSequence2.Kill(false);
                    m_EffectSequence1 = m_EffectSequence2 = null;
                }
                if(showEffect)
                {
                    m_IconSpriteColor.color = new Color(0, 0, 0);
                    m_IconSprite.transform.localScale = new Vector3(0, 0, 1);
                    m_EffectSequence1 = DOTween.Sequence()
                        .Append(m_IconSprite.transform.DOScale(new Vector3(2, 2, 1), 0.1f).SetEase(Ease.Linear))
                        .Append(m_IconSprite.transform.DOScale(new Vector3(1.13f, 1.13f, 1), 0.1f).SetEase(Ease.Linear))
                        .Append(DOTween.To(() => { return m_IconSpriteColor.color; }, x => m_IconSpriteColor.color = x, new Color(1, 1, 1, 1), 1.8f).SetOptions(false).SetEase(Ease.Linear))
                        ;

                    m_IconSpriteShadowColor.color = new Color(1, 1, 1, 1);
                    m_IconSpriteShadow.transform.localScale = new Vector3(1.13f, 1.13f, 1);
                    m_IconSpriteShadow.gameObject.SetActive(true);
                    m_EffectSequence2 = DOTween.Sequence()
                        .Append(m_IconSpriteShadow.transform.DOScale(new Vector3(1.33f, 1.33f, 1), 1f).SetEase(Ease.Linear))
                        .Join(DOTween.To(() => { return m_IconSpriteShadowColor.color; }, x => m_IconSpriteShadowColor.color = x, new Color(1, 1, 1, 0), 1f).SetOptions(false).SetEase(Ease.Linear))
                        ;

                    Invoke("CitizenShowUpSoundEffect", 0.2f);
                    Invoke("StarShowUpSoundEffect", 0.2f);
                }
                else
                {
                    m_IconSpriteColor.color = new Color(1, 1, 1);
                    m_IconSprite.transform.localScale = new Vector3(1.13f, 1.13f, 1);

                    m_IconSpriteShadow.gameObject.SetActive(false);

                    m_starLevel.gameObject.SetActive(true);
                }
            }
        }
    }

    void SetCitizenTexture(Texture texture)
    {
        // The shadow is built from the same texture as the icon, so the outline effect matches the
        // citizen art exactly.
        m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_IconSpriteShadow.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    /// <summary>
    /// Fills the five stat rows. HP, attack and defence show "--" and hide their quality badge when
    /// the value is 0 or less. Otherwise they are floored and formatted with group separators; for
    /// example, `maxHP` 1234.9 shows as 1,234 in an invariant culture.
    /// </summary>
    void SetCitizenStatus(int GUID)
    {
        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out citizenData);

        if (citizenData == null)
            return;

        int hp = Mathf.FloorToInt(citizenData.maxHP);
        if (hp <= 0)
        {
            m_Status[0].m_Text.text = "--";
            m_Status[0].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[0].m_Text.text = string.Format("{0:N0}", hp);
            m_Status[0].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_MaxHP));
            m_Status[0].m_QuilitySprite.gameObject.SetActive(true);
        }

		int attack = GUICitizenListNew_Full.GetCitizenAttackDPS(citizenData.guid);
        if (attack <= 0)
        {
            m_Status[1].m_Text.text = "--";
            m_Status[1].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            // Attack comes from a per-second damage figure rather than a stored field, so it
            // carries the "/s" suffix.
            m_Status[1].m_Text.text = string.Format("{0:N0}/s", attack);
            m_Status[1].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_Attack));
            m_Status[1].m_QuilitySprite.gameObject.SetActive(true);
        }

        int defence = Mathf.FloorToInt(citizenData.defense);
        if (defence <= 0)
        {
            m_Status[2].m_Text.text = "--";
            m_Status[2].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[2].m_Text.text = string.Format("{0:N0}", defence);
            m_Status[2].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_Defense));
            m_Status[2].m_QuilitySprite.gameObject.SetActive(true);
        }
        // Gold and SP have no zero check and always go through `ConvertProduceAbility`.
        int gold = citizenData.gold;
        m_Status[3].m_Text.text = WelriNia.ConvertProduceAbility(gold);


        int sp = citizenData.sp;
        m_Status[4].m_Text.text = WelriNia.ConvertProduceAbility(sp);

    }

    /// <summary>
    /// Builds the gift-box timeline. The drop sound plays at 1.5 s, the loop sound is released at 4
    /// s, and the gift is revealed at 4.1 s. The 7 s countdown goes straight to
    /// `OnCitizenAniComplete`, so gift boxes have no second phase.
    /// </summary>
    void SetGiftBoxSummonEffect()
    {
        m_GiftBoxSummonEffect.SetActive(true);
        m_GiftBoxAmountEffect.SetActive(true);
        m_IconSpriteShadow.gameObject.SetActive(false);

        {
            float fromValue = m_PlayGiftBoxSummonAniTime;
            float toValue = 0;
            float time = fromValue - toValue;
            iTween.Stop(this.gameObject);
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", fromValue,
                "to", toValue,
                "time", time,
                "onupdate", "UpdateCountdown",
                "oncomplete", "OnCitizenAniComplete"));
        }

        // The amount text stays hidden until `ShowGiftBoxAmount` runs 0.4 s after the reveal.
        m_GiftBoxAmountText.gameObject.SetActive(false);

        Invoke("WaterDropToGroundSoundEffect", 1.5f);
        Invoke("StopLoopSoundEffect", 4);
        Invoke("SetGiftBoxEffect", 4.1f);

        Project2App.PlaySoundEffectLoopByGUID(20115);
    }

    /// <summary>
    /// Parameterless wrapper so the reveal can be scheduled by name with `Invoke`.
    /// </summary>
    void SetGiftBoxEffect()
    {
        ShowGiftBoxEffect(true);
    }

    /// <summary>
    /// Fills the gift panel from the box's first gift and either animates the icon or sets it
    /// directly. The balance update at the end runs on both paths unless skip-all has already done
    /// it.
    /// </summary>
    void ShowGiftBoxEffect(bool showEffect)
    {
        m_GiftBoxContent.gameObject.SetActive(true);

        S_GiftBox_Tmp giftBox = GameDataDB.GiftBoxDB.GetData(m_SummonGUID);
        if (giftBox != null)
        {
            m_GiftboxNameText.text = giftBox.Name_CH;
            m_GiftboxNameText.GetComponent<DalvitixOutlineText>().UpdateFont();

            S_GiftData giftData = giftBox.Gifts[0];

            int iconResID = 0;
            string iconSpriteName = "";
            switch (giftData.Type)
            {
                case ENUM_GiftType.ENUM_GiftType_ItemmallPoint:
                case ENUM_GiftType.ENUM_GiftType_Gold:
                case ENUM_GiftType.ENUM_GiftType_SP:
                    {
                        // Currency icons are numbered by enum value minus one; for example, a type
                        // whose value is 2 yields "I_IconRes1".
                        iconResID = (int)giftData.Type-1;
                        iconSpriteName = string.Format("I_IconRes{0}", iconResID);
                    }
                    break;
                case ENUM_GiftType.ENUM_GiftType_Item:
                    // Item gifts take their icon name from the item-mall table entry of the gift's
                    // ID.
                    iconSpriteName = GameDataDB.ItemMallDB.GetData(giftData.ID).IconResID;
                    break;
                case ENUM_GiftType.ENUM_GiftType_EP_STR:
                case ENUM_GiftType.ENUM_GiftType_EP_AGI:
                case ENUM_GiftType.ENUM_GiftType_EP_INT:
                case ENUM_GiftType.ENUM_GiftType_EP_ETC:
                    {
                        // The four EP types map to consecutive icons counted from the enum value
                        // 7; for example, value 9 gives "I_Icon13008".
                        iconResID = 13006 + ((int)giftData.Type - 7);
                        iconSpriteName = string.Format("I_Icon{0}", iconResID);
                    }
                    break;
                default:
                    // Returning here skips the texture load, the amount text and the balance
                    // update for this gift.
                    Debug.LogError("gift type is wrong!!");
                    return;
            }

            Project2App.instance.m_TextureManager.DoPreLoadTexture(iconSpriteName, SetGiftTexture);
            m_GiftBoxAmountText.text = string.Format("x{0}", giftData.Count);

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
                // Same pop-in as the citizen icon, but it settles at scale 1 and the shadow grows
                // only to 1.2.
                m_EffectSequence1 = DOTween.Sequence()
                    .Append(m_GiftBoxIconSprite.transform.DOScale(new Vector3(2, 2, 1), 0.1f).SetEase(Ease.Linear))
                    .Append(m_GiftBoxIconSprite.transform.DOScale(new Vector3(1, 1, 1), 0.1f).SetEase(Ease.Linear))
                    .Append(DOTween.To(() => { return m_GiftBoxIconSpriteColor.color; }, x => m_GiftBoxIconSpriteColor.color = x, new Color(1, 1, 1, 1), 1.8f).SetOptions(false).SetEase(Ease.Linear))
                    ;

                m_GiftBoxIconSpriteShadowColor.color = new Color(1, 1, 1, 1);
                m_GiftBoxIconSpriteShadow.transform.localScale = new Vector3(1, 1, 1);
                m_GiftBoxIconSpriteShadow.gameObject.SetActive(true);
                m_EffectSequence2 = DOTween.Sequence()
                    .Append(m_GiftBoxIconSpriteShadow.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 1f).SetEase(Ease.Linear))
                    .Join(DOTween.To(() => { return m_GiftBoxIconSpriteShadowColor.color; }, x => m_GiftBoxIconSpriteShadowColor.color = x, new Color(1, 1, 1, 0), 1f).SetOptions(false).SetEase(Ease.Linear))
                    ;

                Invoke("CitizenShowUpSoundEffect", 0.2f);
                Invoke("ShowGiftBoxAmount", 0.4f);
            }
            else
            {
                m_GiftBoxIconSpriteColor.color = new Color(1, 1, 1);
                m_GiftBoxIconSprite.transform.localScale = new Vector3(1, 1, 1);

                m_GiftBoxIconSpriteShadow.gameObject.SetActive(false);
            }
            if (m_DoUpdateProperty == false)
                UpdatePropertyValue();
        }
    }

    void SetGiftTexture(Texture texture)
    {
        m_GiftBoxIconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_GiftBoxIconSpriteShadow.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    /// <summary>
    /// Adds the gift count to the matching snapshot and pushes it to the summon menu header. For
    /// example, a snapshot of 1000 gold plus a 500-gold gift shows 1500, and a later 200-gold gift
    /// shows 1700. Other gift types change nothing, but the flag is still set.
    /// </summary>
    void UpdatePropertyValue()
    {
        if (m_GiftData != null)
        {
            if (m_GiftData.Type == ENUM_GiftType.ENUM_GiftType_Gold)
            {
                m_OriginalGold += m_GiftData.Count;
                Singleton<GUISummon>.instance.UpdateGoldNumber(m_OriginalGold);
            }
            else if (m_GiftData.Type == ENUM_GiftType.ENUM_GiftType_SP)
            {
                m_OriginalSp += m_GiftData.Count;
                Singleton<GUISummon>.instance.UpdateSPNumber(m_OriginalSp);
            }
            else if (m_GiftData.Type == ENUM_GiftType.ENUM_GiftType_ItemmallPoint)
            {
                m_OriginalItemmallPoint += m_GiftData.Count;
                Singleton<GUISummon>.instance.UpdateItemMallPointNumber(m_OriginalItemmallPoint);
            }
        }
        m_DoUpdateProperty = true;
    }

    /// <summary>
    /// Plays the star sound together with the amount so both appear at the same moment.
    /// </summary>
    void ShowGiftBoxAmount()
    {
		StarShowUpSoundEffect();
        m_GiftBoxAmountText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops the gift-box timed calls that are still pending after the 4 s mark. The 1.5 s drop
    /// sound is cancelled separately by `CancelAbilityEffect`.
    /// </summary>
    void CancelGiftBoxEffectInvoke()
    {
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

    /// <summary>
    /// Only the citizen show-up sound is cancelled here; the other citizen timers are cleared by
    /// `CancelAbilityEffect`.
    /// </summary>
    void CancelAllCitizenSoundEffect()
    {
        CancelInvoke("CitizenShowUpSoundEffect");
    }

    //召喚動畫結束 至 市民動畫開始
    public void OnSummonAniComplete()
    {
        ShowSummonCitizen(true);
        PlayCitizenAni();
    }
    //市民動畫結束
    public void OnCitizenAniComplete()
    {
        m_CitizenContent.gameObject.SetActive(false);

        StopAllEffectObject();
        StopAllAbilityEffect();
        Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowSummonTimesData.m_SummonItem.GUID);
        Singleton<GUISummon>.instance.ShowNextSummonResult();
    }
    #endregion

    /// <summary>
    /// Aborts the run. Remaining times are zeroed, the countdown is stopped so no completion
    /// callback fires, and this menu closes. Control then passes to the result menu with the summon
    /// buttons enabled again.
    /// </summary>
    void BreakSummon()
    {
        iTween.Stop(this.gameObject);
        int RemainTimesNew = 0;
        m_NowSummonTimesData.m_RemainTimes = RemainTimesNew;
        Close();
        SetButtonEnable(false);
        Singleton<GUISummon>.instance.SetButtonEnable(true);
        Singleton<GUISummonResult>.instance.Open();
        Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowSummonTimesData.m_SummonItem.GUID);
    }

    void OnBreakButtonClick(tk2dUIItem uiItem)
    {
        BreakSummon();
        Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowSummonTimesData.m_SummonItem.GUID);
    }

    /// <summary>
    /// Deactivates the effect objects of both paths, whichever was used, so it can be called
    /// without knowing the gacha type.
    /// </summary>
    void StopAllEffectObject()
    {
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

    /// <summary>
    /// Skips the rest of the run. The button is disabled before handing off to `GUISummon` so a
    /// repeated tap returns early. If the current gift was not yet counted, it is added here so the
    /// header total stays correct.
    /// </summary>
    void OnSkipAllButtonClick(tk2dUIItem uiItem)
    {
        if (!m_SkipAllButton.enabled)
            return;

        StopAllEffectObject();
        CancelAbilityEffect();
        CancelAllCitizenSoundEffect();
        CancelGiftBoxEffectInvoke();

        m_SkipAllButton.enabled = false;
        iTween.Stop(this.gameObject);
        Singleton<GUISummonResult>.instance.SetButtonEnable(false);
        Singleton<GUISummon>.instance.SkipAllSummon();
        Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowSummonTimesData.m_SummonItem.GUID);

        if (m_DoUpdateProperty == false)
            UpdatePropertyValue();
    }

    /// <summary>
    /// Skips only the current result. Timers and the countdown are cancelled, the final still frame
    /// of the citizen or gift is shown without tweens, and `OnCitizenAniComplete` advances to the
    /// next result after 1 s.
    /// </summary>
    void OnSkipButtonClick(tk2dUIItem uiItem)
    {
        if (!m_SkipButton.enabled)
            return;

        StopAllEffectObject();
        CancelAbilityEffect();
        CancelAllCitizenSoundEffect();
        CancelGiftBoxEffectInvoke();

        m_SkipButton.enabled = false;
        iTween.Stop(this.gameObject);
        if (m_GachaType == ENUM_GachaType.ENUM_GachaType_Test)
        {
            ShowSummonCitizen(false);
        }
        else
        {
            ShowGiftBoxEffect(false);
            m_GiftBoxAmountText.gameObject.SetActive(true);
        }

        Invoke("OnCitizenAniComplete", 1.0f);
    }
}
