/*
 * Builds and fills one row of a combat-history message list. Init binds every widget by its path
 * under the row's GameObject, wires the share and replay click handlers, and starts an endless
 * wobble tween on the treasure icon. SetData then fills the row from an S_CombatHistory entry and
 * a message type, and it stores both for the click handlers. Because Replay, ShareReplay and
 * ConfirmShareReplay read m_CombatHistory and m_MessageType, Init and then SetData must run before
 * any click. The replay cooldown is not held on the row but on the GUIMessage singleton, so every
 * row shares it.
 */
using DG.Tweening.Core;
using DG.Tweening;
using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Derives from nothing, so it gets no Unity lifecycle calls, and every widget field stays null
/// until Init binds it.
/// </summary>
public class cUI_MessageBattleSlot
{
    public tk2dUIItem m_Base;
    public tk2dSlicedSprite m_BG;
    public TextMesh m_PlayerNameText;
    public TMPro.TextMeshPro m_PlayerScoreText;
    public cUI_PvpExpIcon m_PlayerPvpExpIcon;
    public tk2dTextMesh m_DebugCombatDBIDText;
    public tk2dTextMesh m_DebugPlayerDBIDText;

    public GameObject m_GuildContent;
    public GuildFlag m_GuildFlag;
    public TextMesh m_GuildNameText;

    public GameObject m_AllCitizenContent;
    /// <summary>
    /// Init fills all six entries. SetData hides index 5 and still reads its troop ID, so the
    /// prefab needs six CitizenSlot children.
    /// </summary>
    public cUI_MessageCitizenSlot[] m_CitizenSlot = new cUI_MessageCitizenSlot[6];

    public tk2dSprite m_SuccessOrFailSprite;
    public tk2dSprite m_WinLight;
    public TextMeshPro m_PercentValue;
    public TextMeshPro m_GoldValueText;
    public TextMeshPro m_SoulValueText;
    public cUI_PvpExpIcon m_ScoreValueIcon;
    public TextMeshPro m_ScoreValueText;

    public tk2dUIItem m_ShareButton;
    public tk2dSprite m_ShareGraphic;
    public tk2dSprite m_ShareDisableGraphic;

    public GameObject m_MoodObj;

    /// <summary>
    /// Pairs with m_StarIcon_Empty by index. For each of the three positions SetData shows exactly
    /// one of the filled or empty sprite.
    /// </summary>
    public tk2dSprite[] m_StarIcon = new tk2dSprite[3];
    public tk2dSprite[] m_StarIcon_Empty = new tk2dSprite[3];

    public TextMesh m_BeforeTimeText;

    public tk2dUIItem m_ReplayButton;
    public tk2dSprite m_ReplayGraphic;
    public tk2dSprite m_ReplayDisableGraphic;
    public TextMesh m_ReplayText;
    public TextMesh m_ReplayText_Disable;

    public tk2dUIItem m_DefBonusButton;
    public tk2dSprite m_TreasureIcon;
    public tk2dSprite m_TreasureGot;

    public tk2dUIItem m_RevengeButton;
    public tk2dSprite m_RevengeGraphic;
    public tk2dSprite m_RevengeDisableGraphic;
    public TextMesh m_RevengeText;
    public TextMesh m_RevengeText_Disable;

    public tk2dSlicedSprite m_BeRevengedFrame;
    public TextMesh m_BeRevengedText;

    public tk2dSlicedSprite m_PracticeFrame;
    public TextMesh m_PracticeText;

    public tk2dSprite m_NewIcon;

    public PlayerSimpleInfo m_playerSimpleInfo;

    /// <summary>
    /// Target position for the replay button on Attack rows. m_ReplayButton_OriLocalPos keeps the
    /// prefab position, which is restored on Defense rows.
    /// </summary>
    public GameObject m_ReplayButton_AttackRefPos;
	public Vector3 m_ReplayButton_OriLocalPos;

    /// <summary>
    /// Set by SetData and cleared by SetEmpty. Replay, ShareReplay and ConfirmShareReplay all read
    /// it when clicked.
    /// </summary>
    public S_CombatHistory m_CombatHistory;
    public int m_SlotGUID;
    /// <summary>
    /// Recorded by SetData. ConfirmShareReplay uses it to choose the share kind, and ShareReplay
    /// uses it to choose the expiry message.
    /// </summary>
    ENUM_MessageType m_MessageType;

    public void Init(GameObject GameObjectParent)
    {
        // Every lookup below assumes the prefab hierarchy matches these paths exactly.
        // Transform.Find returns null for a missing child, so a renamed node fails here with a
        // NullReferenceException.
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
        
        m_BG = GameObjectParent.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>();

        m_PlayerNameText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/PlayerNameText").GetComponent<TextMesh>();
        m_PlayerScoreText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/ScoreContent/ScoreText").GetComponent<TMPro.TextMeshPro>();
        m_PlayerPvpExpIcon = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/ScoreContent/PvpExpIcon").GetComponent<cUI_PvpExpIcon>();
        m_DebugCombatDBIDText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/DebugCombatDBIDText").GetComponent<tk2dTextMesh>();
        m_DebugPlayerDBIDText = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/DebugPlayerDBIDText").GetComponent<tk2dTextMesh>();

        m_playerSimpleInfo = GameObjectParent.transform.Find("ButtonGraphic/PlayerContent/PlayerSimpleInfo").GetComponent<PlayerSimpleInfo>();

        m_NewIcon = GameObjectParent.transform.Find("ButtonGraphic/NewIcon").GetComponent<tk2dSprite>();

        m_GuildContent = GameObjectParent.transform.Find("ButtonGraphic/GuildContent").gameObject;
        m_GuildFlag = GameObjectParent.transform.Find("ButtonGraphic/GuildContent/GuildFlag").GetComponent<GuildFlag>();
        m_GuildNameText = GameObjectParent.transform.Find("ButtonGraphic/GuildContent/GuildNameText").GetComponent<TextMesh>();

        m_AllCitizenContent = GameObjectParent.transform.Find("ButtonGraphic/AllCitizenContent").gameObject;
        // Children are named CitizenSlot0 to CitizenSlot5, which matches the six-entry array. Each
        // one gets its own cUI_MessageCitizenSlot, bound to that child.
        for (int i = 0; i < 6; i++)
        {
            GameObject GO = GameObjectParent.transform.Find("ButtonGraphic/AllCitizenContent/CitizenSlot"+i).gameObject;
            m_CitizenSlot[i] = new cUI_MessageCitizenSlot();
            m_CitizenSlot[i].Init(GO);
        }

        m_ScoreValueIcon = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/ScoreSprite").GetComponent<cUI_PvpExpIcon>();
        m_ScoreValueText = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/ScoreSprite/ScoreValueText").GetComponent<TMPro.TextMeshPro>();
        m_SuccessOrFailSprite = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/SuccessOrFailSprite").GetComponent<tk2dSprite>();
        m_PercentValue = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/StarIcon/PercentValue").GetComponent<TMPro.TextMeshPro>();
        m_WinLight = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/Light").GetComponent<tk2dSprite>();
        // Starts with filled stars shown and empty ones hidden. SetData resets both sets before it
        // shows the real score.
        for(int i = 0; i < m_StarIcon.Length; ++i)
        {
            m_StarIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/StarIcon/StarIcon" + i).GetComponent<tk2dSprite>();
            m_StarIcon[i].gameObject.SetActive(true);
            m_StarIcon_Empty[i] = GameObjectParent.transform.Find("ButtonGraphic/SuccessOrFailContent/StarIcon_Empty/StarIcon" + i).GetComponent<tk2dSprite>();
            m_StarIcon_Empty[i].gameObject.SetActive(false);
        }

        m_GoldValueText = GameObjectParent.transform.Find("ButtonGraphic/TrophyContent/GoldSprite/GoldValueText").GetComponent<TMPro.TextMeshPro>();
        m_SoulValueText = GameObjectParent.transform.Find("ButtonGraphic/TrophyContent/SoulSprite/SoulValueText").GetComponent<TMPro.TextMeshPro>();

        m_ShareButton = GameObjectParent.transform.Find("ButtonGraphic/TrophyContent/ShareButton").GetComponent<tk2dUIItem>();
        m_ShareGraphic = m_ShareButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
        m_ShareDisableGraphic = m_ShareButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSprite>();
        m_ShareDisableGraphic.gameObject.SetActive(false);
        // Each Init call adds another subscription. Calling Init twice on the same slot would make
        // one click run ShareReplay twice, and the same holds for Replay below.
        m_ShareButton.OnClickUIItem += ShareReplay;

        m_MoodObj = GameObjectParent.transform.Find("ButtonGraphic/TrophyContent/Mood").gameObject;

        m_BeforeTimeText = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/BeforeTimeText").GetComponent<TextMesh>();

        m_ReplayButton = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/ReplayButton").GetComponent<tk2dUIItem>();
        m_ReplayButton.OnClickUIItem += Replay;
        m_ReplayGraphic = m_ReplayButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
        m_ReplayDisableGraphic = m_ReplayButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSprite>();
        m_ReplayDisableGraphic.gameObject.SetActive(false);
        m_ReplayText = m_ReplayButton.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
        m_ReplayText_Disable = m_ReplayButton.transform.Find("ButtonGraphic_Disable/Text").GetComponent<TextMesh>();
        // The enabled and disabled labels get the same string, so swapping graphics never changes
        // the visible text.
        m_ReplayText.text = m_ReplayText_Disable.text = GameDataDB.StrID(2104);

        m_DefBonusButton = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/DefBonusButton").GetComponent<tk2dUIItem>();
        m_TreasureIcon = m_DefBonusButton.transform.Find("Icon").GetComponent<tk2dSprite>();
        m_TreasureGot = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/TreasureGot").GetComponent<tk2dSprite>();

        var tsf = m_TreasureIcon.transform;

        // The four LocalAxisAdd rotations add relative angles of -13, +13, -13 and +13 degrees,
        // which is 1.6 s of wobble with a net turn of zero, so restarts never drift. A 5 s pause
        // follows, giving a 6.6 s cycle, and SetLoops(-1) repeats it without end.
        Sequence seq = DOTween.Sequence();
        seq.Append(tsf.DOLocalRotate(new Vector3(0, 0, -13f), 0.4f, RotateMode.LocalAxisAdd))
            .Append(tsf.DOLocalRotate(new Vector3(0, 0, 13f), 0.4f, RotateMode.LocalAxisAdd))
            .Append(tsf.DOLocalRotate(new Vector3(0, 0, -13f), 0.4f, RotateMode.LocalAxisAdd))
            .Append(tsf.DOLocalRotate(new Vector3(0, 0, 13f), 0.4f, RotateMode.LocalAxisAdd))
            .AppendInterval(5f).SetLoops(-1, LoopType.Restart);
        
        m_RevengeButton = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/RevengeButton").GetComponent<tk2dUIItem>();
        m_RevengeGraphic = m_RevengeButton.transform.Find("ButtonGraphic").GetComponent<tk2dSprite>();
        m_RevengeDisableGraphic = m_RevengeButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSprite>();
        m_RevengeDisableGraphic.gameObject.SetActive(false);
        m_RevengeText = m_RevengeButton.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
        m_RevengeText_Disable = m_RevengeButton.transform.Find("ButtonGraphic_Disable/Text").GetComponent<TextMesh>();
        m_RevengeText.text = m_RevengeText_Disable.text = GameDataDB.StrID(2105);

        m_BeRevengedFrame = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/BeRevengedFrame").GetComponent<tk2dSlicedSprite>();
        m_BeRevengedText = m_BeRevengedFrame.transform.Find("Text").GetComponent<TextMesh>();
        m_BeRevengedText.text = GameDataDB.StrID(1717);

        m_PracticeFrame = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/PracticeFrame").GetComponent<tk2dSlicedSprite>();
        m_PracticeText = m_PracticeFrame.transform.Find("Text").GetComponent<TextMesh>();
        m_PracticeText.text = GameDataDB.StrID(1028);

        m_ReplayButton_AttackRefPos = GameObjectParent.transform.Find("ButtonGraphic/ContentBG/ReplayButton_AttackRefPos").gameObject;

		// Captured after the layout is bound. SetData moves the button to the attack position for
		// Attack rows and writes this value back for Defense rows, so a reused slot never keeps
		// the wrong position.
		m_ReplayButton_OriLocalPos = m_ReplayButton.transform.localPosition;
    }

    public void SetData(S_CombatHistory sData, ENUM_MessageType emType, Boolean ifIsNew)
    {
        // A null entry leaves every widget and m_CombatHistory showing whatever the previous call
        // set.
        if (sData == null)
            return ;

        m_CombatHistory = sData;

        // Practice entries get a different background sprite. The score, gold and soul texts below
        // also switch to a fixed string for them.
        if (m_CombatHistory.flag.Practice == true)
            m_BG.SetSprite("SortListBG_2");
        else
            m_BG.SetSprite("SortListBG");

        m_PlayerNameText.text = sData.rivalRoleName;
        m_PlayerScoreText.text = string.Format("{0}", sData.rivalPvpExp);
        m_PlayerPvpExpIcon.SetSpriteByExp(sData.rivalPvpExp);

        m_playerSimpleInfo.SetData(sData.rivalGameLv, sData.rivalOpenID, sData.RivalCountry);

        // Both debug labels are emptied and hidden on every fill, so SetData never shows them.
        m_DebugCombatDBIDText.text = "";
        m_DebugPlayerDBIDText.text = "";
        
        m_DebugCombatDBIDText.gameObject.SetActive(false);
        m_DebugPlayerDBIDText.gameObject.SetActive(false);

        // The guild block appears only for a non-empty rival guild name. With a null or empty name
        // the flag and name keep stale values but stay hidden.
        if (!string.IsNullOrEmpty(sData.rivalGuildName))
        {
            m_GuildNameText.text = sData.rivalGuildName;
            m_GuildFlag.SetFlag(sData.rivalGuildIcon1, sData.rivalGuildIcon2, sData.rivalGuildIcon3);
            m_GuildContent.SetActive(true);
        }
        else
        {
            m_GuildContent.SetActive(false);
        }

        S_Citizen_Tmp sCitizenTmp;
        int iCitizenTmpID;
        // Slots 0 to 4 are shown and slot 5 is hidden. atkTroopTmpID[5] is still read, so the
        // array must have at least six elements or this loop throws IndexOutOfRangeException.
        for (int i = 0; i < 6; i++)
        {
            if (i == 5)
                m_CitizenSlot[i].SetParentActive(false);
            else
                m_CitizenSlot[i].SetParentActive(true);

            iCitizenTmpID = sData.atkTroopTmpID[i];

            // Cleared first, so an ID of zero or less, or a failed lookup, never leaves the
            // previous entry's troop in the slot.
            m_CitizenSlot[i].SetEmpty();
            // IDs of 1000 or more are looked up in CitizenDB. IDs from 1 to 999 are split into
            // hundreds and remainder: for example 512 gives iGodBorn 5 and iGodPowerID 12.
            if (iCitizenTmpID > 0)
            {
                if (iCitizenTmpID >= 1000)
                {
                    sCitizenTmp = GameDataDB.CitizenDB.GetData(iCitizenTmpID);
                    if (sCitizenTmp == null)
                        m_CitizenSlot[i].SetEmpty();
                    else
                        m_CitizenSlot[i].SetData(sCitizenTmp);
                }
                else
                {
                    int iGodBorn = iCitizenTmpID / 100;
                    int iGodPowerID = (iCitizenTmpID % 100);
                    m_CitizenSlot[i].SetGodPowerData(iGodBorn, iGodPowerID);
                }
            }
        }

        // This icon uses the local player's own pvpExp, not the rival's. The rival's value drives
        // m_PlayerPvpExpIcon above.
        m_ScoreValueIcon.SetSpriteByExp(Project2App.instance.roleSystem.GetRoleData().baseRoleData.pvpExp);

        // The gradient is copied into a local struct and edited. It only takes effect when it is
        // assigned back to colorGradient after the branches.
        TMPro.VertexGradient gradient = m_ScoreValueText.colorGradient;
        if (m_CombatHistory.flag.Practice == true)
        {
            // Practice puts the same string in the score and soul texts. The soul text is set
            // again to that string further down.
            m_ScoreValueText.text = m_SoulValueText.text = GameDataDB.StrID(184);
            gradient.topLeft = new Color32(234, 234, 234, 255);
            gradient.topRight = new Color32(255, 255, 255, 255);
            gradient.bottomLeft = new Color32(157, 157, 157, 255);
            gradient.bottomRight = new Color32(158, 158, 158, 255);
        }
        else
        {
            // The sign of gotPvpExp picks the colour: for example +15 is green, -8 is red, and 0
            // uses the same grey as practice.
            m_ScoreValueText.text = string.Format("{0}", sData.gotPvpExp);
            if (sData.gotPvpExp > 0)
            {
                gradient.topLeft = new Color32(51, 216, 0, 255);
                gradient.topRight = new Color32(51, 216, 0, 255);
                gradient.bottomLeft = new Color32(0, 144, 7, 255);
                gradient.bottomRight = new Color32(0, 144, 7, 255);
            }
            else if (sData.gotPvpExp < 0)
            {
                gradient.topLeft = new Color32(255, 29, 29, 255);
                gradient.topRight = new Color32(255, 29, 29, 255);
                gradient.bottomLeft = new Color32(195, 55, 0, 255);
                gradient.bottomRight = new Color32(195, 55, 0, 255);
            }
            else
            {
                gradient.topLeft = new Color32(234, 234, 234, 255);
                gradient.topRight = new Color32(255, 255, 255, 255);
                gradient.bottomLeft = new Color32(157, 157, 157, 255);
                gradient.bottomRight = new Color32(158, 158, 158, 255);
            }
        }
        m_ScoreValueText.colorGradient = gradient;

        // If emType is neither Defense nor Attack, this stays empty, the sprite is set to "", and
        // m_WinLight keeps its previous state.
        string strWinOrLoseSprite = "";
        // All three Defense-only widgets are hidden first. The Defense branch then shows at most
        // one of them, and Attack rows show none.
        m_RevengeButton.gameObject.SetActive(false);
        m_BeRevengedFrame.gameObject.SetActive(false);
        m_PracticeFrame.gameObject.SetActive(false);

        this.m_MessageType = emType;

        switch (emType)
        {
            case ENUM_MessageType.Defense:
                m_ReplayButton.gameObject.transform.localPosition = m_ReplayButton_OriLocalPos;
                // Priority order: an entry from a revenge shows the be-revenged frame, otherwise
                // practice shows the practice frame, and only then does the revenge button appear.
                if (sData.flag.FromRevenge)
                {
                    m_BeRevengedFrame.gameObject.SetActive(true);
                }
                else if (sData.flag.Practice == true)
                {
                    m_PracticeFrame.gameObject.SetActive(true);
                }
                else
                {
                    m_RevengeButton.gameObject.SetActive(true);
                    // Revenge is offered only when this entry has not already been revenged and
                    // has a score of at least one star. Otherwise the component is disabled and
                    // the disabled graphic is shown.
                    if (!sData.flag.Revenge && sData.score > 0)
                    {
                        m_RevengeButton.enabled = true;
                        m_RevengeGraphic.gameObject.SetActive(true);
                        m_RevengeDisableGraphic.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_RevengeButton.enabled = false;
                        m_RevengeGraphic.gameObject.SetActive(false);
                        m_RevengeDisableGraphic.gameObject.SetActive(true);
                    }
                }

                // The threshold reads in opposite directions by type. A damagePercent of 49 shows
                // a win on a Defense row and a loss on an Attack row, while 50 shows the reverse.
                if (sData.damagePercent < 50)
                {
                    strWinOrLoseSprite = "Pic_Win_Small";
                    m_WinLight.gameObject.SetActive(true);
                }
                else
                {
                    strWinOrLoseSprite = "Pic_Lose_Small";
                    m_WinLight.gameObject.SetActive(false);
                }
                
                break;

            case ENUM_MessageType.Attack:
                m_ReplayButton.gameObject.transform.localPosition = m_ReplayButton_AttackRefPos.transform.localPosition;
                if (sData.damagePercent >= 50)
                {
                    strWinOrLoseSprite = "Pic_Win_Small";
                    m_WinLight.gameObject.SetActive(true);
                }
                else
                {
                    strWinOrLoseSprite = "Pic_Lose_Small";
                    m_WinLight.gameObject.SetActive(false);
                }
                break;
        }

        if(ifIsNew == true)
        {
            m_NewIcon.gameObject.SetActive(true);
        }
        else
        {
            m_NewIcon.gameObject.SetActive(false);
        }

        // TreasureGot is hidden for every entry. Only bonusTmpID == -1 shows it again. Other
        // negative values show just the replay button, and zero or above shows the bonus button
        // instead of the replay button.
        m_TreasureGot.gameObject.SetActive(false);
        if (sData.bonusTmpID < 0)
        {
            m_ReplayButton.gameObject.SetActive(true);
            m_DefBonusButton.gameObject.SetActive(false);
            if(sData.bonusTmpID == -1)
            {
                m_TreasureGot.gameObject.SetActive(true);
            }
            // The replay button's enabled state and graphic follow flag.Replay only in this
            // branch. When the bonus button is shown, the replay button is simply hidden.
            if (sData.flag.Replay)
            {
                m_ReplayButton.enabled = true;
                m_ReplayGraphic.gameObject.SetActive(true);
                m_ReplayDisableGraphic.gameObject.SetActive(false);
            }
            else
            {
                m_ReplayButton.enabled = false;
                m_ReplayGraphic.gameObject.SetActive(false);
                m_ReplayDisableGraphic.gameObject.SetActive(true);
            }
        }
        else
        {
            m_ReplayButton.gameObject.SetActive(false);
            m_DefBonusButton.gameObject.SetActive(true);

            // Bonus IDs map to the icon by range: 110005 gives DefendTreasure_0, 110025 gives
            // DefendTreasure_1, and anything else, including 0 or 120000, gives DefendTreasure_2.
            // TreasureGot gets the same sprite but stays hidden in this branch.
            if (sData.bonusTmpID >= 110000 && sData.bonusTmpID <= 110019)
            {
                m_TreasureIcon.SetSprite("DefendTreasure_0");
                m_TreasureGot.SetSprite("DefendTreasure_0");
            }
            else if (sData.bonusTmpID >= 110020 && sData.bonusTmpID <= 110039)
            {
                m_TreasureIcon.SetSprite("DefendTreasure_1");
                m_TreasureGot.SetSprite("DefendTreasure_1");
            }
            else
            {
                m_TreasureIcon.SetSprite("DefendTreasure_2");
                m_TreasureGot.SetSprite("DefendTreasure_2");
            }

        }
        // Sharing needs a replay, an entry not yet shared, and iGameLv above zero. This does not
        // depend on which of the replay or bonus buttons is visible.
        if (sData.flag.Replay == true
            && sData.flag.SharedReplay == false
            && sData.iGameLv > 0)
        {
            m_ShareButton.enabled = true;
            m_ShareGraphic.gameObject.SetActive(true);
            m_ShareDisableGraphic.gameObject.SetActive(false);
        }
        else
        {
            m_ShareButton.enabled = false;
            m_ShareGraphic.gameObject.SetActive(false);
            m_ShareDisableGraphic.gameObject.SetActive(true);
        }
        //Mood
        if (sData.RivalMood == 0)
        {
            m_MoodObj.SetActive(false);
        }
        else
        {
            string _moodSpName = string.Format("Icon_emotions_{0}", sData.RivalMood);
            Transform _icon = m_MoodObj.transform.Find("Icon");
            _icon.GetComponent<tk2dSprite>().SetSprite(_moodSpName);
            m_MoodObj.SetActive(true);
        }

        m_SuccessOrFailSprite.SetSprite(strWinOrLoseSprite);
        m_PercentValue.text = sData.damagePercent + "%";
        // Every star is hidden first, then the first score positions get filled stars and the rest
        // get empty ones. For example, a score of 2 fills positions 0 and 1 and leaves position 2
        // empty. Both loops index the three-element arrays directly, so score must be between 0
        // and 3.
        for(int i = 0; i < m_StarIcon.Length; ++i)
        {
            m_StarIcon[i].gameObject.SetActive(false);
            m_StarIcon_Empty[i].gameObject.SetActive(false);
        }
        for(int i = 0; i<sData.score;++i)
        {
            m_StarIcon[i].gameObject.SetActive(true);
        }
        for(int i = sData.score; i<m_StarIcon.Length;++i)
        {
            m_StarIcon_Empty[i].gameObject.SetActive(true);
        }
        if (m_CombatHistory.flag.Practice == true)
        {
            m_GoldValueText.text = m_SoulValueText.text = GameDataDB.StrID(184);
        }
        else
        {
            // N0 adds group separators and drops decimals using the current culture, so 12345
            // appears as "12,345" under an English culture.
            m_GoldValueText.text = string.Format("{0:N0}", sData.gotGold);
            m_SoulValueText.text = string.Format("{0:N0}", sData.gotSP);
        }
        // The time since createTime, formatted by WelriNia.TimeSpanToString, is followed by a
        // localized suffix string.
        TimeSpan ts = WelriNia.ElapsedTime(sData.createTime);
        m_BeforeTimeText.text = WelriNia.TimeSpanToString(ts) + GameDataDB.StrID(2106);
    }

    public void SetEmpty()
    {
        // Only the stored entry is cleared. The widgets keep showing their last content until the
        // next SetData.
        m_CombatHistory = null;
    }

    void Replay(tk2dUIItem item)
    {
        // The cooldown lives on the GUIMessage singleton, so a replay started from any row blocks
        // every row. While the cooldown time is still in the future, a message box is shown and
        // nothing is requested.
        if (Singleton<GUIMessage>.instance.m_ReplayCDTime > DateTime.UtcNow)
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(3565), GameDataDB.StrID(3564), ENUM_MessageBoxType.OK);
            return;
        }

        // The wait overlay and cooldown are set only when GetReplay reports that the request was
        // sent. After a false result the user can retry at once. Otherwise the cooldown becomes
        // now plus 10000 ms, which is 10 s.
        if (JsonSlot_Combat.GetReplay(m_CombatHistory.combatDBID, 0, -1))
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
            Singleton<GUIMessage>.instance.m_ReplayCDTime = DateTime.UtcNow;
            Singleton<GUIMessage>.instance.m_ReplayCDTime = Singleton<GUIMessage>.instance.m_ReplayCDTime.AddMilliseconds(10000f);
        }
    }

    void ShareReplay(tk2dUIItem item)
    {
        // Sharing requires the local player to be in a guild (guildDBID above zero). Otherwise a
        // message box appears and nothing is shared.
        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.guildDBID > 0)
        {
            DateTime dtCombatData = m_CombatHistory.createTime;
            // The share window ends three days after the combat was created. For an entry created
            // two days ago about one day remains, and that time is formatted into the confirm box
            // message.
            dtCombatData = dtCombatData.AddDays(3);
            TimeSpan timeLeft = WelriNia.RemainTime(dtCombatData);
            if (timeLeft.TotalSeconds > 0)
            {
                Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7199));
                Singleton<GUIOKCancelBox>.instance.SetMessage(string.Format(GameDataDB.StrID(2108), WelriNia.TimeSpanToString(timeLeft)));
                // The confirm box calls ConfirmShareReplay on OK, which performs the actual share
                // with this slot's current entry.
                Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(ConfirmShareReplay);
                Singleton<GUIOKCancelBox>.instance.OpenEX();
            }
            else
            {
                // Once the window has expired, only the message differs between Attack rows and
                // other rows, and nothing is sent.
                if (m_MessageType == ENUM_MessageType.Attack)
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7198), GameDataDB.StrID(7199),
                    ENUM_MessageBoxType.OK);
                }
                else
                {
                    Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7197), GameDataDB.StrID(7199),
                    ENUM_MessageBoxType.OK);
                }
            }
        }
        else
        {
            Singleton<GUIMessageBox>.instance.Show(GameDataDB.StrID(7196), GameDataDB.StrID(7101),
                ENUM_MessageBoxType.OK);
        }
    }

    void ConfirmShareReplay(tk2dUIItem item)
    {
        // Attack rows share with kind 2 and every other type with kind 1. The choice uses the
        // message type from the most recent SetData, not the one in effect when the box opened.
        if (m_MessageType == ENUM_MessageType.Attack)
        {
            JsonSlot_Combat.ShareReplay(m_CombatHistory, 2);

        }
        else
        {
            JsonSlot_Combat.ShareReplay(m_CombatHistory, 1);
        }
        Singleton<GUIWaitServerResponse>.instance.Show();
    }
}
