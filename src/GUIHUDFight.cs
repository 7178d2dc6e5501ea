/*
 * Holds the scene references and per-battle state for the fight HUD, and publishes the active
 * component through a static singleton. Unity fills the public GameObject, text, sprite and button
 * fields from the Inspector, while the private fields hold runtime values that start at their
 * defaults. Awake stores the component in the static field and builds the combat summary's sand
 * troop list graphics. Start, which Unity runs after Awake, then calls Initialize. Other scripts
 * reach these members through instance, so they should do so only after this Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class GUIHUDFight : MonoBehaviour
{
    /// <summary>
    /// Static, so one value is shared by every GUIHUDFight. It stays null until an Awake runs and
    /// is overwritten by each later Awake, so with two components the last one to wake wins.
    /// </summary>
    protected static GUIHUDFight _instance = null;
    /// <summary>
    /// Read-only outside the class. Callers get null if they read it before Awake, for example from
    /// their own Awake when script execution order puts them first.
    /// </summary>
    public static GUIHUDFight instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Compile-time constants are inlined at each use and, unlike the public fields, cannot be set
    /// from the Inspector. m_BarrackRowSize below is a separate runtime value and can differ from
    /// this one.
    /// </summary>
    const int BARRACK_COL_SIZE = 8;
    const int BARRACK_ROW_SIZE = 1;

    // Current Combat Data
    S_CombatData m_CombatData;

    /// <summary>
    /// Private and not serialized, so these start at their type defaults each time the component
    /// loads and must be set in code before use.
    /// </summary>
    S_Pve_Tmp m_PVETemplete;
    S_Event_Tmp m_EventTemplete;
    int m_StarFliedIn;

    // God Power
    ENUM_GodPowerID m_CancelGodPowerID = ENUM_GodPowerID.NONE;

    // Item Mall
    int m_ItemMallPoint;
    int m_ItemMallPointUsed;
    int m_FillUpTotalCost;

    /// <summary>
    /// Runtime flags and counters like these start at false and zero on every load, because Unity
    /// does not save private fields with the scene.
    /// </summary>
    bool m_IsWaitForBoxOpen;
    int m_GotedBonusGold;
    int m_GotedBonusSP;

    float m_LastReplaySpeed;
    
    bool m_HaveMercenary;

    int m_NewPvpLv;
    int m_NewPvpPoint;

    int m_BarrackRowSize;

    /// <summary>
    /// Exposes the spent count without a setter, so only this class can change it.
    /// </summary>
    public int ItemMallPointUsed
    {
        get { return m_ItemMallPointUsed; }
    }

    /// <summary>
    /// Returns the list itself, not a copy, so callers that add or remove entries change the HUD's
    /// own list. It is null until code in this class assigns it, because Unity does not serialize
    /// private fields.
    /// </summary>
    public List<UIItemBarrackSubMenu> BarrackSubMenus
    {
        get { return m_BarrackSubMenus; }
    }
    public GameObject m_MiddleCenterAnchor;

    // Battle Confirm - Attack Menu
    public GameObject m_BattleConfirmMenu;
    public tk2dUIItem m_FightButton;
    public TMPro.TextMeshPro m_FightCostText;
    public TextMesh m_FightButtonText;
    public tk2dSprite m_FightCostIcon;
    public tk2dUIItem m_BackToMapMenuButton;
    public TextMesh m_BackToMapMenuButtonText;
    public GameObject m_BattleConfirmTimerPanel;
    public TMPro.TextMeshPro m_BattleConfirmTimerText;
    public TextMesh m_BattleConfirmTimerCaption;

    // Practisee Ticket
    public GameObject m_PractiseTicketPanel;
    public TMPro.TextMeshPro m_PractiseTicketNumberText;

    // Opponent Base Data
    public tk2dSlicedSprite m_OpponentBaseDataMenu;
    public TextMesh m_OpponentNameText;
    public UserHeadPicture m_OpponentPhoto;
    public TMPro.TextMeshPro m_OpponentLVText;
    public GuildFlag m_OpponentGuildFlag;
    public TextMesh m_OpponentGuildNameText;
    public TMPro.TextMeshPro m_OpponentPVPPointText;
    public cUI_PvpExpIcon m_OpponentPVPPointIcon;

    // Opponent Base Data (PVE)
    public tk2dSlicedSprite m_PVEOpponentBaseDataMenu;
    public TextMesh m_PVEOpponentNameText;
    public tk2dSprite m_PVEOpponentPhoto;

    // Opponent Base Data (Event)
    public tk2dSlicedSprite m_EventOpponentBaseDataMenu;
    public TextMesh m_EventOpponentNameText;
    public tk2dSprite m_EventOpponentPhoto;

    // Opponent Resource Data
    public GameObject m_OpponentResourceDataMenu;
    public TMPro.TextMeshPro m_OpponentGoldNumberText;
    public tk2dUIProgressBar m_OpponentGoldProgressBar;
    public TMPro.TextMeshPro m_OpponentSPNumberText;
    public tk2dUIProgressBar m_OpponentSPProgressBar;

    // Treasure Box
    public GameObject m_TreasureBoxPanel;
    public tk2dSprite m_TreasureBoxIcon;
    public TMPro.TextMeshPro m_TreasureBoxNumberText;
    public GameObject m_AnimateTreasureBoxIcon;    

    // PVP Exp Panel
    public GameObject m_PVPPointInfoPanel;
    public cUI_PvpExpIcon m_PVPPointIcon;
    public TMPro.TextMeshPro m_WinPointText;    

    public tk2dSprite m_PlayerItemMallIcon;
    public TMPro.TextMeshPro m_PlayerItemMallNumberText;

    // Star Menu
    public GameObject m_StarMenu;

    public TMPro.TextMeshPro m_GotedPercentText;    

    // Star Menu
    public GameObject m_ReplayStarMenu;

    public TMPro.TextMeshPro m_ReplayGotedPercentText;
    /// <summary>
    /// Starts false on every load, since the field is private and not serialized.
    /// </summary>
    bool m_PlayingPercentTextEffect = false;

    // Battle Timer
    public GameObject m_CountDownTimerMenu;
    public TMPro.TextMeshPro m_TimerText;    
    public tk2dUIItem m_EndBattleButton;
    public TextMesh m_EndBattleText;    

    // Barrack
    public GameObject m_BarrackMenu;    
    public GameObject m_BarrackSubMenuRefObj;
    private List<UIItemBarrackSubMenu> m_BarrackSubMenus;

    public GameObject m_BarrackTabRefObj;
    private List<UIItemBarrackTab> m_BarrackTabs;

    // Energy
    public tk2dUIProgressBar m_EnergyBar;
    public TMPro.TextMeshPro m_EnergyText;    

    public GameObject m_BattleMessageMenu;
    public TextMesh m_BattleMessageText;    

    // God Power
    public GameObject m_GodPowerButtonRefObj;
    public tk2dUIItem m_GodPowerFillUpButton;
    public TextMesh m_GodPowerFillUPText;
    public TMPro.TextMeshPro m_GodPowerFillUPCostText;
    public BoxCollider2D m_GodPowerCancelArea;
    public TextMesh m_GodPowerCancelAreaText;
    public GameObject m_GodPowerCancelAreaMask;

    // OneBattle GodPower
    public UIItemGodPower m_OBGodPowerButton;

    // Tactical Button
    public GameObject m_TacticalButtonMenu;
    public UIItemTacticalButton m_TargetingTacticalButton;
    public UIItemTacticalButton m_AdvanceTacticalButton;

    // Traning Mode
    public TextMesh m_TraningModeText;
    public GameObject m_TraningModeEffect;

    // Combat Sumary
    public GameObject m_CombatSummaryMenu;    
    public tk2dSprite m_CSMLoseWinPic;    
    
    public TMPro.TextMeshPro m_CSMPercentText;

    public tk2dSlicedSprite m_CSMPVPPointPanel;
    public cUI_PvpExpIcon m_CSMPVPPointIcon;
    public TMPro.TextMeshPro m_CSMPVPPointText;    
    public TMPro.TextMeshPro m_CSMGetPVPPointText;    

    // Reward
    public GameObject m_CSMResourceSummaryPanel;    
    public TextMesh m_CSMResourceSummaryCaption;
    public TMPro.TextMeshPro m_CSMGotGoldNumberText;    
    public tk2dUIProgressBar m_CSMGotGoldProgressBar;    
    public TMPro.TextMeshPro m_CSMGotBonusGoldNumberText;    
    public tk2dSprite m_CSMGotGoldIcon;    
    public TMPro.TextMeshPro m_CSMGotSPNumberText;    
    public tk2dUIProgressBar m_CSMGotSPProgressBar;    
    public TMPro.TextMeshPro m_CSMGotBonusSPNumberText;    
    public tk2dSprite m_CSMGotSPIcon;

    public GameObject m_CSMTreasureBoxEffect;
    public GameObject m_CSMTreasureBoxOpenEffect;
    
    // Sand Troops
    public GameObject m_CSMSandTroopsPanel;
    public TextMesh m_CSMSandTroopsCaption;    
    public SandTroopsDynamicListController m_CSMSandTroopsList;
    public TextMesh m_CSMTotalSandTroopsText;

    // Combat Result Button
    public GameObject m_CSMButtonPanel;    
    public tk2dUIItem m_CSMReplayButton;
    public TextMesh m_CSMReplayButtonText;
    public tk2dUIItem m_CSMBackToMapMenuButton;
    public TextMesh m_CSMBackToMapMenuButtonText;

    public GameObject m_RankUpgradePanel;
    public cUI_PvpExpIcon m_RankUpgradePVPIcon;
    public TMPro.TextMeshPro m_RankUpgradeText;
    public TMPro.TextMeshPro m_RankUpgradeRankText;
    public GameObject m_RankUpgradeEffect;

    // Replay Summary
    public GameObject m_ReplaySummaryMenu;    
    public TMPro.TextMeshPro m_RSMPercentText;
    // Reward
    public GameObject m_RSMResourceSummaryPanel;    
    public TMPro.TextMeshPro m_RSMGotGoldNumberText;    
    public tk2dUIProgressBar m_RSMGotGoldProgressBar;    
    public TMPro.TextMeshPro m_RSMGotBonusGoldNumberText;        
    public TMPro.TextMeshPro m_RSMGotSPNumberText;    
    public tk2dUIProgressBar m_RSMGotSPProgressBar;    
    public TMPro.TextMeshPro m_RSMGotBonusSPNumberText;    
    // Sand Troops
    public GameObject m_RSMSandTroopsPanel;
    public TextMesh m_RSMSandTroopsCaption;
    public SandTroopsDynamicListController m_RSMSandTroopsList;
    public TextMesh m_RSMTotalSandTroopsText;
    // Combat Result Button
    public GameObject m_RSMButtonPanel;    
    public tk2dUIItem m_RSMReplayButton;
    public TextMesh m_RSMReplayButtonText;
    public tk2dUIItem m_RSMBackToMapMenuButton;
    public TextMesh m_RSMBackToMapMenuButtonText;

    // God Power Effect
    public GameObject[] m_GodPowerUIEffectLeft = new GameObject[(int)ENUM_GodPowerID.MAX_GOD_POWER_NUM];
    public GameObject[] m_GodPowerUIEffectRight = new GameObject[(int)ENUM_GodPowerID.MAX_GOD_POWER_NUM];

    // Replay Menu
    public TextMesh m_ReplayTimerText;
    public tk2dUIItem m_ExitReplayButton;    
    public TextMesh m_ExitReplayButtonText;    
    public tk2dUIItem m_ReplaySpeedUpButton;    
    public TextMesh m_ReplaySpeedUpButtonText;    
    int m_ReplayTotalTime;

    // Player Mercenary
    public GameObject m_ReplayMercenaryPanel;
    public TextMesh m_ReplayMercenaryCaption;
    private List<UIItemBarrackCitizen> m_ReplayMercenaryIcons;

    // Coin Flip
    public tk2dUIItem m_GetSaveBackButton;
    public TextMesh m_GetSaveBackText;    

    public tk2dUIItem m_SkipOpenningBattleButton;
    public TextMesh m_SkipOpenningBattleText;    
    /// <summary>
    /// Public, so Unity saves its Inspector value with the scene and other scripts can read or
    /// write it directly.
    /// </summary>
    public int m_OpenningBattleStep;

    public GameObject m_OpenningBattleStory;
    public TextMesh[] m_OpenningBattleStoryText;    

    public GameObject m_TransferMask;
    public GameObject m_MapMask;
    public GameObject m_InputMaskCollider;
	
	public GameObject m_BuildingHPBarRefObj;

    /// <summary>
    /// Public lists are serialized, so the colliders listed here come from the Inspector rather
    /// than being found at runtime. An empty list in the Inspector gives an empty list, not null.
    /// </summary>
    public List<BoxCollider> m_EatInputColliders;
    public List<BoxCollider2D> m_EatInputCollider2Ds;

    float m_GUIMessageBoxZ;

    // Barrack Prompt
    public GameObject m_BarrackPrompt;
    public GameObject m_PowerPrompt;
    public GameObject m_MercenaryPrompt;
    public GameObject m_ExitGamePrompt;
    public GameObject m_MoodMenu;

    /// <summary>
    /// Protected virtual so a subclass can extend it. An override that skips base.Awake leaves
    /// instance unset and the sand troop list graphics unbuilt. For objects present when the scene
    /// loads, Unity runs every Awake before any Start, so instance is ready before other scripts'
    /// Start methods.
    /// </summary>
    protected virtual void Awake()
    {
        _instance = this;

        // Needs m_CSMSandTroopsList assigned in the Inspector, or this call throws and the rest of
        // setup stops. Building the list here, before Start, means its graphics exist before
        // Initialize runs.
        m_CSMSandTroopsList.CreateListGraphics();
    }

	// Use this for initialization
	void Start ()
    {
        // Unity calls Start once, after Awake and before the first Update. So Initialize runs with
        // instance already set and the summary list already built.
        Initialize();
    }
}
