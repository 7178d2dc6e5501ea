/*
 * Builds and populates the isometric tile map for the current scene. Start hands the cameras to
 * mit2DSystem and launches a chain of coroutines, each starting the next without waiting for it:
 * CreateMap, then Initialize, then AllocateMap, then LayoutMap. CreateMap picks theme resources
 * from the game mode and account type. AllocateMap creates a 64 by 64 grid of Tile objects and
 * sizes the A* path map. LayoutMap places roads, buildings and, in combat, traps from the role
 * data that m_GameMode selects. The tile arrays, m_pAStar and m_GameMode are the state these steps
 * share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Robot;

public partial class MapManager : MonoBehaviour
{
    /// <summary>
    /// The bit and tile limits describe the same bounds: 1 &lt;&lt; 2 = 4 and 1 &lt;&lt; 10 = 1024.
    /// AllocateMap checks requested sizes against the tile values.
    /// </summary>
    public const byte MIN_MAP_SIZE_BITS = 2;

    public const byte MAX_MAP_SIZE_BITS = 10;

    public const uint MIN_MAP_SIZE = 4U;

    public const uint MAX_MAP_SIZE = 1024U;

    /// <summary>
    /// Set in the inspector, but CreateMap forces it to Visit when the visit system reports a
    /// visit. LayoutMap reads it to choose whose role data to lay out.
    /// </summary>
    public ENUM_GameMode m_GameMode;

    private uint m_MapLogX;

    private uint m_MapLogY;

    /// <summary>
    /// AllocateMap sets the per-axis sizes, and m_MapSize holds their product, for example 64 * 64
    /// = 4096 tiles.
    /// </summary>
    private uint m_MapSizeX;

    private uint m_MapSizeY;

    private uint m_MapSize;

    private RoleSystem roleSystem;

    public GameObject m_tilesParent;

    /// <summary>
    /// Parallel arrays of length m_MapSize: each slot holds the same tile's GameObject and its Tile
    /// component.
    /// </summary>
    private GameObject[] m_TilesObject;

    private Tile[] m_Tiles;

    private bool m_MapInitialed;

    /// <summary>
    /// LayoutMap fills the road, trap, building and temp-building tables from the role data for the
    /// current mode. In Visit mode the trap table is not assigned and stays null.
    /// </summary>
    private Dictionary<int, S_RoadData> m_RoadData;

    private Dictionary<int, S_TrapData> m_TrapData;

    private Dictionary<int, S_BuildingData> m_BuildingData;

    private Dictionary<int, S_TempBuildingData> m_TempBuildingData;

    private float m_SelectingStartTime;

    private float m_SelectingColor;

    private float m_SelectingSize;

    private Unit m_OnSelectUnit;

    private bool m_IsMovingTrap;

    private int m_MovingBuildingGUID;

    private int m_MovingBuildingTempleteID;

    private uint m_BeginMoveTileIndex;

    private uint m_MovingTileIndex;

    private int m_NewUnitGUID;

    private int m_NewUnitTempleteID;

    private bool m_MoveLock;

    private bool m_RoadEditMode;

    private bool m_IsRoadEditModeDetermine;

    private bool m_BuildRoadMode;

    private bool m_ClearRoadMode;

    private Dictionary<int, S_RoadData> m_RoadDataCopy;

    private Dictionary<int, S_TrapData> m_TrapDataCopy;

    private Dictionary<int, S_BuildingData> m_BuildingDataCopy;

    private List<S_RoadData> m_TempRoads;

    private List<uint> m_RoadLocatingMarkerIndices;

    private List<S_RoadData> m_NewRoads;

    private int m_NoneDecoCountBefore;

    public bool m_BeforeRoadEditFlag;

    public bool m_RoadEditingFlag;

    public bool m_RoadToturialFlag;

    private int m_MapExpandLv;

    private GameObject[] m_MapExpandGraphics;

    public MapExpandDeco[] m_MapExpandDeco;

    public tk2dSprite m_SceneFade;

    private bool m_IsTeleportSelecting;

    private bool m_MapRebuilding;

    private int m_MapRebuildingCount;

    /// <summary>
    /// Created once in Initialize and kept if it already exists. AllocateMap sizes its path map,
    /// and LayoutMap writes road cells into it.
    /// </summary>
    private AStar m_pAStar;

    public List<S_Coor<int>> m_AStarPath;

    private int m_iAStarInputState;

    public bool m_IsAStarStartReady;

    public bool m_IsAStarTargetReady;

    private List<S_PathNode> m_PathNodes;

    public GameObject m_MainCamera;

    public GameObject m_GUICamera;

    public GameObject m_TileSelector;

    private GameObject m_LocatingMark;

    private string m_MarkSpriteName;

    public GameObject m_MapGrid;

    public GameObject m_TempContainer;

    public GameObject m_BuildingDestructionContainer;

    public GameObject m_UnitEditorPanel;

    public tk2dUIItem m_btnUnitEditorCancel;

    public tk2dUIItem m_btnUnitEditorOK;

    private bool m_DeployMode;

    private bool m_DragingBunkerCitizen;

    private GameObject tempGuardObject;

    private GameObject radiusIndicatorForCD;

    private bool m_HoldDeployMode;

    private float m_CameraZoomFactorBeforeDeploy;

    private int m_LastOperateTileNo;

    private GameObject[] m_ArenaTileObjects;

    private Tile[] m_ArenaTiles;

    private Dictionary<int, S_RoadData> m_ArenaRoadData;

    private Building m_Teleport;

    private UnitManager m_UnitManager;

    private AgentManager m_AgentManager;

    private CombatManager m_CombatManager;

    private int m_UpgradeingBuildingGUID;

    private List<Tile> m_CastleDoor;

    private List<Tile> m_CastleEntry;

    private GameObject m_Background;

    public ENUM_GameMode GameMode
    {
        get
        {
            return this.m_GameMode;
        }
    }

    public bool IsMapInitialed
    {
        get
        {
            return this.m_MapInitialed;
        }
        set
        {
            this.m_MapInitialed = value;
        }
    }

    public GameObject m_MovingBuilding
    {
        get;
        private set;
    }

    public uint m_SelectingToMainPartOffset
    {
        get;
        set;
    }

    public float buildingZ
    {
        get;
        private set;
    }

    public GameObject m_ClearTilePrefab
    {
        get;
        private set;
    }

    public GameObject m_BuildingTileResObj
    {
        get;
        private set;
    }

    public GameObject m_RoadTileResObj
    {
        get;
        private set;
    }

    public GameObject m_RadiusIndicatorPrefab
    {
        get;
        private set;
    }

    public GameObject m_RoadOccupiedEffect
    {
        get;
        private set;
    }

    public GameObject m_TilePrefab
    {
        get;
        private set;
    }

    public tk2dSprite m_RoadOccupied
    {
        get;
        private set;
    }

    public tk2dSpriteAnimation m_DestructionUnitAnimationLibrary
    {
        get;
        private set;
    }

    public GameObject m_RadiusIndicator
    {
        get;
        set;
    }

    public GameObject m_tk2dCamera
    {
        get;
        private set;
    }

    public int tempTileX
    {
        get;
        set;
    }

    public int tempTileY
    {
        get;
        set;
    }

    public tk2dUIItem mouseDownCitizenButton
    {
        get;
        set;
    }

    public GameObject mouseDownCitizenSprite
    {
        get;
        set;
    }

    public float mouseDownTime
    {
        get;
        set;
    }

    public bool DragingBunkerCitizen
    {
        get
        {
            return this.m_DragingBunkerCitizen;
        }
        set
        {
            this.m_DragingBunkerCitizen = value;
        }
    }

    public GameObject dragedCitizen
    {
        get;
        private set;
    }

    public GameObject newGuardObject
    {
        get;
        set;
    }

    public int operateBunkerGUID
    {
        get;
        private set;
    }

    public int operateBunkerSlot
    {
        get;
        set;
    }

    public bool HoldDeployMode
    {
        get
        {
            return this.m_HoldDeployMode;
        }
        set
        {
            this.m_HoldDeployMode = value;
        }
    }

    public Building Teleport
    {
        get
        {
            return this.m_Teleport;
        }
        set
        {
            this.m_Teleport = value;
        }
    }

    public UnitManager UnitManager
    {
        get
        {
            return this.m_UnitManager;
        }
    }

    public AgentManager AgentManager
    {
        get
        {
            return this.m_AgentManager;
        }
    }

    public CombatManager CombatManager
    {
        get
        {
            return this.m_CombatManager;
        }
    }

    /// <summary>
    /// The setter accepts only values from 1 to 6. Any other value, for example 0 or 7, is ignored
    /// and the previous level stays.
    /// </summary>
    public int MapExpandLv
    {
        get
        {
            return this.m_MapExpandLv;
        }
        set
        {
            if (value > 0 && value <= 6)
            {
                this.m_MapExpandLv = value;
            }
        }
    }

    public bool RoadEditMode
    {
        get
        {
            return this.m_RoadEditMode;
        }
    }

    public bool IsRoadEditModeDetermine
    {
        get
        {
            return this.m_IsRoadEditModeDetermine;
        }
        set
        {
            this.m_IsRoadEditModeDetermine = value;
        }
    }

    public bool BuildRoadMode
    {
        get
        {
            return this.m_BuildRoadMode;
        }
        set
        {
            this.m_BuildRoadMode = value;
        }
    }

    public bool ClearRoadMode
    {
        get
        {
            return this.m_ClearRoadMode;
        }
        set
        {
            this.m_ClearRoadMode = value;
        }
    }

    public List<Tile> CastleDoors
    {
        get
        {
            return this.m_CastleDoor;
        }
    }

    public List<Tile> CastleEntrys
    {
        get
        {
            return this.m_CastleEntry;
        }
    }

    public bool IsTeleportSelecting
    {
        get
        {
            return this.m_IsTeleportSelecting;
        }
        set
        {
            this.m_IsTeleportSelecting = value;
        }
    }
    public bool IsMapRebuilding
    {
        get
        {
            return this.m_MapRebuilding;
        }
        set
        {
            this.m_MapRebuilding = value;
        }
    }

    public int MapRebuildingCount
    {
        get
        {
            return this.m_MapRebuildingCount;
        }
        set
        {
            this.m_MapRebuildingCount = value;
        }
    }

    public Dictionary<int, S_RoadData> ArenaRoadData
    {
        get
        {
            return this.m_ArenaRoadData;
        }
    }

    public int MovingBuildingGUID
    {
        get { return m_MovingBuildingGUID; }
        set { m_MovingBuildingGUID = value; }
    }

    public bool IsMovingTrap
    {
        get { return m_IsMovingTrap; }
    }

    public GameObject TempContainer
    {
        get { return m_TempContainer; }
    }

    /// <summary>
    /// Registers this instance on Project2App in Awake, so other components can reach the map
    /// manager before Start runs.
    /// </summary>
    private void Awake()
    {
        Project2App.instance.mapManager = this;
    }

    private void Start()
    {
        // Writes the elapsed time since a timer label into the TimeManager log.
        Singleton<TimeManager>.instance.ShowPassTime("按下戰鬥到戰鬥場景出現");
        GameDataDB.TrapDB.GetData(10100);

        // Resets the time scale to normal speed so the map and its coroutines run at full rate on
        // entry.
        Time.timeScale = 1.0f;

        // The cameras are handed to mit2DSystem and then deactivated. LayoutMap later passes
        // mit2DSystem's main camera object to SetCamera once the map exists.
        Project2App.instance.mit2DSystem.SetMainCamera(m_MainCamera);
        Project2App.instance.mit2DSystem.SetGUICamera(m_GUICamera);

        m_MainCamera.SetActive(false);
        m_GUICamera.SetActive(false);

        roleSystem = Project2App.instance.roleSystem;

        // Loads the map over several frames instead of blocking Start.
        StartCoroutine(CreateMap());
    }

    /// <summary>
    /// Loads the shared tile prefabs, then chooses the theme, road tile and destruction animation
    /// names. Manage and Visit take them from the role's account type, and Combat takes them from
    /// the defending side. It then starts Initialize and loads the themed background and road
    /// prefab.
    /// </summary>
    private IEnumerator CreateMap()
    {
        if (GUILogin.instance != null) GUILogin.instance.ShowMessage(GameDataDB.StrID(63), 0.01f);

        string themeName = "";
        string roadTileResName = "";

        string destructionResourcePath = "";

        m_ClearTilePrefab = Resources.Load("Prefabs/Tiles/NewBaseTile") as GameObject;

        m_BuildingTileResObj = Resources.Load("Prefabs/Tiles/BuildingSprite") as GameObject;
        m_RadiusIndicatorPrefab = Resources.Load("Prefabs/Selector/RadiusIndicator") as GameObject;
        m_TilePrefab = Resources.Load("Prefabs/Mit2D/Tile") as GameObject;

        // Each yield return 1 gives up control for one frame, spreading the loading work over
        // several frames.
        yield return 1;

        if (Project2App.instance.m_VisitSystem.Visiting == true) m_GameMode = ENUM_GameMode.ENUM_GameMode_Visit;

        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage || m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
        {
            ENUM_AccountType tempAccountType;

            // Manage uses the player's own account, while Visit uses the host being visited.
            if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
            {
                tempAccountType = roleSystem.GetRoleData().accountData.accountType;
            }
            else
            {
                tempAccountType = Project2App.instance.m_VisitSystem.HostRoleData.accountData.accountType;
            }

            if (tempAccountType == ENUM_AccountType.ENUM_AccountType_Event)
            {
                S_Event_Tmp tempEvent = null;

                if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
                {
                    tempEvent = roleSystem.GetRoleData().GetEventTmp();
                }
                else
                {
                    tempEvent = Project2App.instance.m_VisitSystem.HostRoleData.GetEventTmp();
                }

                // Event accounts with no event template fall back to the default resource names.
                if (tempEvent == null)
                {
                    themeName = "Default";
                    roadTileResName = "RoadTile";
                    destructionResourcePath = "Tilesets/Destruction";
                }
                else
                {
                    // For a theme named T, the road prefab is "TRoadTile" and the destruction
                    // library is "Tilesets/S_TAnimation".
                    themeName = tempEvent.Theme;
                    roadTileResName = tempEvent.Theme + "RoadTile";
                    destructionResourcePath = "Tilesets/S_" + tempEvent.Theme + "Animation";
                }
            }
            else
            {
                themeName = "Default";
                roadTileResName = "RoadTile";
                destructionResourcePath = "Tilesets/Destruction";
            }

            // Creates a building sprite under the temp container at local z 10. Its animator gets
            // the destruction animation library chosen above.
            GameObject obj = Instantiate(m_BuildingTileResObj);
            obj.transform.parent = m_TempContainer.transform;
            obj.transform.localPosition = new Vector3(0, 0, 10);

            m_DestructionUnitAnimationLibrary = Resources.Load(destructionResourcePath, typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
            obj.GetComponent<tk2dSpriteAnimator>().Library = m_DestructionUnitAnimationLibrary;
        }
        else
        {
            // Combat themes come from the defending side. A non-event defender gets the "Combat"
            // theme, and no destruction path is chosen on this branch.
            if (Project2App.instance.combatManager.DefenseSideRoleData.accountData.accountType == ENUM_AccountType.ENUM_AccountType_Event)
            {
                S_Event_Tmp tempEvent = Project2App.instance.combatManager.DefenseSideRoleData.GetEventTmp();

                if (tempEvent == null)
                {
                    themeName = "Default";
                    roadTileResName = "RoadTile";
                }
                else
                {
                    themeName = tempEvent.Theme;
                    roadTileResName = tempEvent.Theme + "RoadTile";
                }
            }
            else
            {
                themeName = "Combat";
                roadTileResName = "RoadTile";
            }

            PreloadCombatGameObject();
        }

        yield return 1;

        // Initialize is started, not awaited. CreateMap resumes a frame later and loads the
        // background while the Initialize, AllocateMap and LayoutMap chain goes on in parallel.
        StartCoroutine(Initialize());

        yield return 1;

        // For the "Default" theme this loads "Prefabs/Theme/DefaultBackground" and records the
        // texture base name "S_DefaultBackground".
        m_Background = Instantiate(Resources.Load("Prefabs/Theme/" + themeName + "Background") as GameObject);
        Project2App.instance.BackgroundTextureName = "S_" + themeName + "Background";

        // Requests the back, front and space background textures from the texture manager, with
        // the three Set…BackgroundTexture methods as callbacks.
        StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture(Project2App.instance.BackgroundTextureName + "_back", this.SetBackBackgroundTexture));
        StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture(Project2App.instance.BackgroundTextureName + "_front", this.SetFrontBackgroundTexture));
        StartCoroutine(Project2App.instance.m_TextureManager.PreLoadTexture("S_SpaceBackground", this.SetSpaceBackgroundTexture));

        // m_RoadTileResObj is assigned only here, after Initialize has been started, so it depends
        // on the theme chosen above.
        m_RoadTileResObj = Resources.Load("Prefabs/Tiles/" + roadTileResName) as GameObject;

        GetComponent<SceneEffect>().StartShowEffect(GameObject.Find("SceneEffect"), themeName);

        yield return 1;
    }

    /// <summary>
    /// Resets the selection, movement, A* input and rebuild state to starting values, then starts
    /// AllocateMap with a fixed 64 by 64 size.
    /// </summary>
    private IEnumerator Initialize()
    {
        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage && GUILogin.instance != null) GUILogin.instance.DynamicUpdateLoadingProgressBar(0.60f, 0);


        // A value of -1 marks "no unit" for the GUID fields, and 0 marks no template.
        m_MovingBuildingGUID = -1;
        m_MovingBuildingTempleteID = 0;
        m_OnSelectUnit = null;
        m_NewUnitGUID = -1;
        m_NewUnitTempleteID = 0;
        m_SelectingColor = 1.0f;
        m_SelectingSize = 1.0f;
        m_MoveLock = true;

        m_CastleDoor = new List<Tile>();
        m_CastleEntry = new List<Tile>();

        m_AStarPath = new List<S_Coor<int>>();
        m_iAStarInputState = 0;
        m_IsAStarStartReady = false;
        m_IsAStarTargetReady = false;

        if (m_pAStar == null) m_pAStar = new AStar();

        m_PathNodes = new List<S_PathNode>();

        // The temp tile coordinates, bunker GUID, bunker slot and last operated tile all start at
        // -1, meaning none.
        tempTileX = -1;
        tempTileY = -1;
        operateBunkerGUID = -1;
        operateBunkerSlot = -1;
        m_LastOperateTileNo = -1;

        m_MapRebuilding = false;
        m_MapRebuildingCount = 0;

        yield return 1;

        // The map size is fixed here at 64 by 64, which is 4096 tiles.
        StartCoroutine(AllocateMap(64, 64));

        yield return 1;
    }
    /// <summary>
    /// Checks the size, records the map dimensions, instantiates one Tile per cell and initialises
    /// it with its index and coordinates. It then builds the A* arrays, wires the unit editor
    /// buttons in Manage mode and starts LayoutMap.
    /// </summary>
    public IEnumerator AllocateMap(uint sizeX, uint sizeY)
    {
        Singleton<TimeManager>.instance.SetTimerStart("AllocateMap");

        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage && GUILogin.instance != null) GUILogin.instance.DynamicUpdateLoadingProgressBar(0.8f, 0);

        // Sizes must lie within the min and max bounds checked by IsInsideMM and must be powers of
        // two. x & (x - 1) is zero only for powers of two, so 64 & 63 = 0 passes, while 48 & 47 =
        // 32 fails.
        if (!IsInsideMM(sizeX, MIN_MAP_SIZE, MAX_MAP_SIZE + 1) || !IsInsideMM(sizeY, MIN_MAP_SIZE, MAX_MAP_SIZE + 1) ||
       ((sizeX & (sizeX - 1)) != 0) || ((sizeY & (sizeY - 1)) != 0))
        {
            // This only logs an error, and allocation goes on with the sizes given.
            Debug.LogError("Invalid map size");
        }

        ZalleNo.Log(MsgLv.ENUM_Combat, "Allocating map of size " + sizeX + "x" + sizeY, new object[0]);

        m_MapLogX = MathUtility.FindFirstBit(sizeX);
        m_MapLogY = MathUtility.FindFirstBit(sizeY);

        m_MapSizeX = sizeX;
        m_MapSizeY = sizeY;

        // The tile arrays are laid out row by row, with index = y * sizeX + x. The loops below
        // fill them in that order, so tileIndex always equals the tile's own index.
        m_MapSize = sizeX * sizeY;

        // The tile selector and locating mark exist only in Manage mode. In other modes each
        // Tile.Init receives the fields as they stand.
        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            m_TileSelector = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/TileSelector");
            m_TileSelector.SetActive(false);

            m_LocatingMark = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/LocatingMark");
            m_LocatingMark.SetActive(false);
        }

        // The radius indicator is instantiated from the prefab loaded in CreateMap, so CreateMap
        // must have run first.
        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            m_RadiusIndicator = Instantiate(m_RadiusIndicatorPrefab);
            m_RadiusIndicator.SetActive(false);
        }

        m_TilesObject = new GameObject[m_MapSize];
        m_Tiles = new Tile[m_MapSize];

        int tileIndex = 0;


        uint tileCount = 0;


        // The outer loop runs over y and the inner loop over x, matching the row-by-row index. The
        // tile name "tile" + tileCount therefore carries the same number: on a 64-wide map, x = 1,
        // y = 1 gives "tile65".
        for (int y = 0; y < m_MapSizeY; y++)
        {
            for (int x = 0; x < m_MapSizeX; x++)
            {
                // Isometric placement: each step in x moves 35 units left and 24 down, and each
                // step in y moves 35 right and 24 down. On a 64 by 64 map, tile (0,0) is at (512,
                // 1896) and tile (63,63) is at (512, -1128).
                int posX = 512 + y * 35 - x * 35;
                int posY = (int)(384 + ((m_MapSizeY - 1) - (y + x)) * 24);

                // Z falls as y + x grows. Tile (0,0) gets (1896 + 24 - 10000) * 0.00001 = -0.0808,
                // and tile (63,63) gets -0.11104, so tiles lower on screen sit at smaller z.
                float posZ = (float)(posY + 24 - 10000) * 0.00001f;

                m_TilesObject[tileIndex] = Instantiate(m_TilePrefab, new Vector3(posX, posY, posZ), Quaternion.identity) as GameObject;
                m_TilesObject[tileIndex].transform.parent = m_tilesParent.transform;

                StringBuilder strTemp = new StringBuilder();
                strTemp.Append("tile");
                strTemp.Append(tileCount);

                m_TilesObject[tileIndex].name = strTemp.ToString();

                m_Tiles[tileIndex] = m_TilesObject[tileIndex].GetComponent("Tile") as Tile;
                m_Tiles[tileIndex].Init((uint)tileIndex, (uint)x, (uint)y, this, m_TileSelector, m_LocatingMark);
                // Each tile's on-top z is set 0.2 below its own z.
                m_Tiles[tileIndex].SetOnTopZ(posZ - 0.2f);

                ++tileCount;
                ++tileIndex;
            }
        }

        yield return 1;

        // buildingZ scales with the value MapSize() returns, multiplied by -0.001.
        buildingZ = MapSize() * -0.001f;

        // The path map takes the same dimensions as the tile grid, and the arrays are created on a
        // later frame.
        m_pAStar.CreatePathMap((int)m_MapSizeX, (int)m_MapSizeY);

        yield return 1;

        m_pAStar.CreateArray();

        yield return 1;

        // Takes the unit editor panel and buttons from GUIHUD and subscribes this manager's OK and
        // Cancel handlers to their clicks. This happens only in Manage mode.
        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            m_UnitEditorPanel = GUIHUD.instance.m_UnitEditorPanel;
            m_UnitEditorPanel.SetActive(false);

            m_btnUnitEditorCancel = GUIHUD.instance.m_UnitEditorCancelButton;
            m_btnUnitEditorOK = GUIHUD.instance.m_UnitEditorOKButton;

            m_btnUnitEditorCancel.OnClickUIItem += this.UnitEditorCancelButtonPressed;
            m_btnUnitEditorOK.OnClickUIItem += this.UnitEditorOKButtonPressed;
        }

        yield return 1;

        Singleton<TimeManager>.instance.ShowPassTime("AllocateMap");

        // LayoutMap is started, not awaited, so AllocateMap ends on the next frame while the
        // layout runs on.
        StartCoroutine(LayoutMap());

        yield return 1;

    }

    /// <summary>
    /// Builds the tile grid from a template kept across scene loads. The first call creates the
    /// tiles under a persistent, inactive object named m_MapBaseName. Each call then clones that
    /// template under m_tilesParent and looks up every clone by its "tile" + index name to
    /// initialise its Tile component.
    /// </summary>
    private IEnumerator CreatAllTile()
    {
        m_TilesObject = new GameObject[m_MapSize];
        m_Tiles = new Tile[m_MapSize];

        uint tileCount = 0;

        GameObject tilesBase = GameObject.Find(m_MapBaseName);

        // The template is built only when no object named m_MapBaseName exists. Later calls reuse
        // the one found.
        if (tilesBase == null)
        {
            tilesBase = Instantiate(m_tilesParent);
            tilesBase.name = m_MapBaseName;

            // DontDestroyOnLoad keeps the template alive across scene changes. It stays inactive
            // so only the clone is visible.
            DontDestroyOnLoad(tilesBase);
            tilesBase.SetActive(false);

            for (int h = 0; h < m_MapSizeY; h++)
            {
                for (int d = 0; d < m_MapSizeX; d++)
                {
                    int posX = 512 + h * 35 - d * 35;
                    int posY = (int)(384 + ((m_MapSizeY - 1) - (h + d)) * 24);

                    float posZ = (float)(posY + 24 - 10000) * 0.00001f;

                    StringBuilder strTemp = new StringBuilder();
                    strTemp.Append("tile");
                    strTemp.Append(tileCount);

                    m_TilesObject[tileCount] = Instantiate(m_TilePrefab, new Vector3(posX, posY, posZ), Quaternion.identity) as GameObject;
                    m_TilesObject[tileCount].transform.parent = tilesBase.transform;
                    m_TilesObject[tileCount].name = strTemp.ToString();

                    ++tileCount;
                }
            }
        }

        yield return 1;

        GameObject allTiles = Instantiate(tilesBase);

        allTiles.transform.parent = m_tilesParent.transform;
        allTiles.name = m_TilesName;

        allTiles.SetActive(true);
        yield return 1;

        tileCount = 0;

        // The lookup depends on the clone keeping the names given when the template was built.
        // Both use the same y-then-x order, so tileCount matches each tile's index.
        for (int h = 0; h < m_MapSizeY; h++)
        {
            for (int d = 0; d < m_MapSizeX; d++)
            {
                int posY = (int)(384 + ((m_MapSizeY - 1) - (h + d)) * 24);

                float posZ = (float)(posY + 24 - 10000) * 0.00001f;

                StringBuilder strTemp = new StringBuilder();
                strTemp.Append("tile");
                strTemp.Append(tileCount);

                Transform tempTransform = allTiles.transform.Find(strTemp.ToString());

                m_Tiles[tileCount] = tempTransform.GetComponent("Tile") as Tile;
                m_Tiles[tileCount].Init(tileCount, (uint)d, (uint)h, this, m_TileSelector, m_LocatingMark);
                m_Tiles[tileCount].SetOnTopZ(posZ - 0.2f);

                ++tileCount;
            }
        }

        yield return 1;
    }

    /// <summary>
    /// In Manage and Visit modes it first resets the worker count and preloads all agents, waiting
    /// for that to finish. It then places every road and placed building from the mode's role data,
    /// and traps in Combat. It finishes by setting up camera, input and post-creation hooks.
    /// </summary>
    public IEnumerator LayoutMap()
    {
        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage || m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
        {
            if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
            {
                if (GUILogin.instance != null)
                {
                    GUILogin.instance.ShowMessage(GameDataDB.StrID(64), 0.01f);
                    GUILogin.instance.DynamicUpdateLoadingProgressBar(1, 0);

                }

                // Sets the free worker count to the current maximum. The building loop below then
                // subtracts the workers that are busy.
                Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
            }

            m_AgentManager = this.gameObject.GetComponent<AgentManager>();

            Singleton<TimeManager>.instance.SetTimerStart("PreLoadAllAgent");
            // Unlike the other coroutine starts here, this one is awaited, so agents are loaded
            // before any unit is placed.
            yield return StartCoroutine(m_AgentManager.PreLoadAllAgent());
            Singleton<TimeManager>.instance.ShowPassTime("PreLoadAllAgent");
        }

        Singleton<TimeManager>.instance.SetTimerStart("開始布置地圖");


        // The tables are dropped before being reassigned, so a mode with no case below leaves them
        // null.
        if (m_RoadData != null) m_RoadData = null;
        if (m_TrapData != null) m_TrapData = null;
        if (m_BuildingData != null) m_BuildingData = null;
        if (m_TempBuildingData != null) m_TempBuildingData = null;

        switch (m_GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                m_RoadData = roleSystem.GetRoleData().roadData;
                m_TrapData = roleSystem.GetRoleData().trapData;
                m_BuildingData = roleSystem.GetRoleData().buildingData;
                m_TempBuildingData = roleSystem.GetRoleData().tempBuildingData;

                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                m_RoadData = Project2App.instance.combatManager.DefenseSideRoleData.roadData;
                m_TrapData = Project2App.instance.combatManager.DefenseSideRoleData.trapData;
                m_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData;
                m_TempBuildingData = Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData;
                break;
            case ENUM_GameMode.ENUM_GameMode_Visit:
                m_RoadData = Project2App.instance.m_VisitSystem.HostRoleData.roadData;
                m_BuildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData;
                m_TempBuildingData = Project2App.instance.m_VisitSystem.HostRoleData.tempBuildingData;
                break;
        }

        // Places each road only where IsClear allows it and logs an error otherwise.
        foreach (KeyValuePair<int, S_RoadData> pair in m_RoadData)
        {
            if (IsClear(pair.Value.tmpID, (uint)pair.Value.x, (uint)pair.Value.y) == true)
            {
                PlaceUnit(pair.Value.guid, pair.Value.tmpID, (uint)pair.Value.x, (uint)pair.Value.y);
                // A placed road at (x, y) also writes 0 into the 2 by 2 block of path cells (x,
                // y), (x - 1, y), (x, y - 1) and (x - 1, y - 1).
                m_pAStar.SetPathMap(pair.Value.x, pair.Value.y, 0);
                m_pAStar.SetPathMap(pair.Value.x - 1, pair.Value.y, 0);
                m_pAStar.SetPathMap(pair.Value.x, pair.Value.y - 1, 0);
                m_pAStar.SetPathMap(pair.Value.x - 1, pair.Value.y - 1, 0);
            }
            else
            {
                Debug.LogError("道路編號: " + pair.Value.guid + "在座標(" + pair.Value.x + ", " + pair.Value.y + ")放置失敗, 可能指定位置已有建物或超出範圍!");
            }
        }

        Singleton<TimeManager>.instance.ShowPassTime("開始布置地圖");
        Singleton<TimeManager>.instance.SetTimerStart("建物生成時間");

        foreach (S_BuildingData data in m_BuildingData.Values)
        {
            // A coordinate of -1 marks a building with no map position. Such buildings are not
            // placed and do not count against workers.
            if (data.x != -1 && data.y != -1)
            {
                S_Unit_Tmp tempData = GameDataDB.UnitDB.GetData(data.tmpID);


                // Placement needs a clear area and a unit type that is either a building type or a
                // decoration. Any other type is logged as a failed placement.
                if (IsClear(data.tmpID, (uint)data.x, (uint)data.y) == true
                && (C_RoleDataEx.IsBuildingUnit(tempData.Type) == true
                    || tempData.Type == ENUM_UnitType.ENUM_UnitType_Deco)
                )
                {
                    PlaceUnit(data.guid, data.tmpID, (uint)data.x, (uint)data.y);
                }
                else
                {
                    Debug.LogError("建築物編號: " + data.guid + "在座標(" + data.x + ", " + data.y + ")放置失敗, 可能指定位置已有建物或超出範圍!");
                }

                // Every building being built or upgraded takes one worker from the count set to
                // the maximum in LayoutMap. This happens even when placement above failed. The
                // count can go negative if more buildings are counted than the maximum allows.
                if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
                {
                    if (data.state == ENUM_BuildingState.ENUM_BuildingState_Build || data.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
                    {
                        Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount--;

                    }
                }
            }
        }


        Singleton<TimeManager>.instance.ShowPassTime("建物生成時間");
        Singleton<TimeManager>.instance.SetTimerStart("陷阱到最後");



        // Traps are placed only in Combat. In Manage and Visit, trap data is not laid out here.
        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            PlaceAllTrap();
        }

        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            // Shows the worker count left after the busy buildings were subtracted.
            GUIHUD.instance.UpdateWorkerNumber(Project2App.instance.roleSystem.m_PlayerRoleData.tempRoleData.leftWorkerCount);
        }

        yield return 1;

        if (m_GameMode == ENUM_GameMode.ENUM_GameMode_Manage || m_GameMode == ENUM_GameMode.ENUM_GameMode_Visit)
        {
            // Business location levels are set up only for the non-combat modes.
            SetupAllBizLocationLv();
        }

        // The camera is set only after every unit is placed. Input menu locks are then cleared and
        // OnMapCreated runs.
        SetCamera(Project2App.instance.mit2DSystem.GetMainCameraObject());

        ClearLockInputMenuList();

        OnMapCreated();

        Singleton<TimeManager>.instance.ShowPassTime("陷阱到最後");

        // Clears PrefabManager's prefabs once the layout is done.
        Singleton<PrefabManager>.instance.ClearAllPrefab();
    }

}
