/*
 * Holds the colosseum state that the bunker menus, the HUD and AIPKTroops read through its
 * properties and find methods. Awake registers the manager on Project2App, and Init must run
 * before either mode, because both modes read BuildingArena. In attack mode, GetPKRival drops the
 * old rival, AddPKOpponentCitizenData fills in each defender and OnGetPKRivalDone keeps the rival
 * ID. StartPK then spawns both sides, Update counts the time down, and each death ends in
 * CheckPKEnd. Squad positions are the arena GUID x 10 + slot, kept per account and saved after
 * every deploy. A path search stores its path in a shared field, which CalcuDirection then turns
 * into GetPathNodes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Robot;

/// <summary>
/// PK in the colosseum, made from the prefab "Prefabs/PK/PKManager" when the colosseum is used.
/// Defence mode edits the player's defenders; attack mode edits the attack squad, looks up a
/// rival (whose defenders the server sends through RoleSystem) and fights it on the arena grid
/// (CombatTile's PK tiles) until one side is down or the time runs out.
/// </summary>
public class PKManager : MonoBehaviour
{
    /// <summary>
    /// Slots of a squad, as the bunker screen shows them.
    /// </summary>
    public const int PK_SLOT_COUNT = 3;
    /// <summary>
    /// The arena is PK_MAP_SIZE x PK_MAP_SIZE cells, the rows CombatTile lays its PK tiles out for.
    /// </summary>
    const int PK_MAP_SIZE = 32;
    /// <summary>
    /// Seconds of a fight, as the count-down menu starts it.
    /// </summary>
    const float PK_TIME = 60f;

    /// <summary>
    /// Set only by Init; its m_GUID picks out which positions (GUID x 10 + slot) belong to this
    /// arena.
    /// </summary>
    public Building BuildingArena { get; private set; }
    public C_RoleDataEx DefenseSideRoleData { get; private set; }
    /// <summary>
    /// Keyed by citizen GUID, so a defender sent twice replaces its earlier entry.
    /// </summary>
    public Dictionary<int, S_PKDefCitizen> DefenseSideCitizenData { get; private set; }
    public List<Troops> OffenseTroops { get; private set; }
    public List<Troops> DefenseTroops { get; private set; }
    public ENUM_PKState m_PKState { get; private set; }
    public ENUM_PKResult PKResult { get; private set; }

    /// <summary>
    /// Stays 0 until the first rival result arrives; only OnGetPKRivalDone changes it.
    /// </summary>
    int m_RivalRoleDBID = 0;
    /// <summary>
    /// Seconds still left in the fight. StartPKRoutine sets it to PK_TIME once every unit has
    /// spawned, and Update lowers it.
    /// </summary>
    float m_LeftTime;
    /// <summary>
    /// Handed to each new AIPKTroops in spawn order, squad first and then defenders. ClearTroops
    /// sets it back to 0.
    /// </summary>
    int m_TroopsCounter;

    AStar m_AStar;
    /// <summary>
    /// Replaced only when a search succeeds, so after a failed search it still holds the last path
    /// found.
    /// </summary>
    List<S_Coor<int>> m_AStarPath = new List<S_Coor<int>>();
    /// <summary>
    /// A single list that every CalcuDirection call clears and refills, so callers should read it
    /// before the next search.
    /// </summary>
    List<S_PathNode> m_PathNodes = new List<S_PathNode>();
    /// <summary>
    /// Keyed by x + PK_MAP_SIZE x y; cell (3, 2) is key 3 + 32 x 2 = 67.
    /// </summary>
    Dictionary<int, GameObject> m_CombatTile = new Dictionary<int, GameObject>();

    void Awake()
    {
        // OnDestroy clears this reference only while it still points here, so destroying an older
        // manager leaves a newer one registered.
        Project2App.instance.pkManager = this;
        DefenseSideRoleData = new C_RoleDataEx();
        DefenseSideCitizenData = new Dictionary<int, S_PKDefCitizen>();
        OffenseTroops = new List<Troops>();
        DefenseTroops = new List<Troops>();
        m_PKState = ENUM_PKState.ENUM_PKState_None;
    }

    void OnDestroy()
    {
        if (Project2App.instance != null && Project2App.instance.pkManager == this)
            Project2App.instance.pkManager = null;
    }

    public void Init(Building arena)
    {
        BuildingArena = arena;
        InitCombatTile();
    }

    void InitCombatTile()
    {
        m_AStar = new AStar();
        // The path map is sized 32 x 32 before any cell is set in the loop below.
        m_AStar.CreatePathMap(PK_MAP_SIZE, PK_MAP_SIZE);
        m_AStar.CreateArray();

        GameObject tilePrefab = Singleton<PrefabManager>.instance.Load("Prefabs/Tiles/CombatTile");
        for (int y = 0; y < PK_MAP_SIZE; y++)
        {
            for (int x = 0; x < PK_MAP_SIZE; x++)
            {
                // The whole arena is open ground.
                m_AStar.SetPathMap(x, y, 0);
                int index = x + PK_MAP_SIZE * y;
                GameObject tile = Instantiate(tilePrefab);
                tile.transform.parent = transform;
                tile.name = "PKCombatTile" + index;
                tile.GetComponent<CombatTile>().Init(index, x, y, true);
                // The tiles stay hidden and serve as positions; StartPKRoutine reads the centre
                // tile's position to move the camera.
                tile.GetComponent<Renderer>().enabled = false;
                m_CombatTile.Add(index, tile);
            }
        }
    }

    //-----
    // 防守: the player's own defenders
    //-----
    public void EnterDefenseMode()
    {
        GUIHUD.instance.OpenPKDefenseMenu();
        Singleton<GUIPKBunker>.instance.Open(0, BuildingArena.m_GUID);
    }

    public void ExitDefenseMode()
    {
        Singleton<GUIPKBunker>.instance.Close();
        GUIHUD.instance.ClosePKDefenseMenu();
        // Destroying the object ends this manager; OnDestroy then removes it from Project2App.
        Destroy(gameObject);
    }

    public bool IsDefenseCitizenReachMax()
    {
        int count = 0;
        foreach (S_PKDefCitizen citizen in Project2App.instance.roleSystem.GetRoleData().pkDefCitizen.Values)
        {
            // -1 marks an empty slot. defPos / 10 is the arena GUID, so defPos 52 counts for arena
            // 5 (slot 2) and for no other arena.
            if (citizen.citizenGUID != -1 && citizen.defPos / 10 == BuildingArena.m_GUID)
                count++;
        }
        // With PK_SLOT_COUNT at 3, three filled slots on this arena already count as full.
        return count >= PK_SLOT_COUNT;
    }

    //-----
    // 攻擊: the attack squad, kept per account in the local game data
    //-----
    public void EnterAttackMode()
    {
        GUIHUD.instance.OpenPKAttackMenu();
        Singleton<GUIPKBunker>.instance.Open(1, BuildingArena.m_GUID);
    }

    List<S_PKAtkCitizen> GetAttackCitizens()
    {
        string accountName = Project2App.instance.roleSystem.GetRoleData().accountData.accountName;
        List<S_PKAtkCitizen> citizens = null;
        // The first time an account is seen, an empty list is added to the shared game data, so
        // later changes to it are kept and saved by SaveData.
        if (!Project2App.GetGameSystemData().PKAttackCitizens.TryGetValue(accountName, out citizens))
        {
            citizens = new List<S_PKAtkCitizen>();
            Project2App.GetGameSystemData().PKAttackCitizens.Add(accountName, citizens);
        }
        return citizens;
    }

    public bool IsAttackCitizenReachMax()
    {
        List<S_PKAtkCitizen> citizens = GetAttackCitizens();
        int count = 0;
        for (int i = 0; i < citizens.Count; i++)
        {
            if (citizens[i].citizenGUID != -1 && citizens[i].atkPos / 10 == BuildingArena.m_GUID)
                count++;
        }
        return count >= PK_SLOT_COUNT;
    }

    /// <summary>
    /// Puts the citizen on the position (arena GUID x 10 + slot); a GUID of -1 empties it. A
    /// citizen already on another position swaps with the one here.
    /// </summary>
    public void PKAtkCitizenDeploy(int pos, int citizenGUID)
    {
        List<S_PKAtkCitizen> citizens = GetAttackCitizens();
        // Index of the entry that already sits on the target position, or -1 if none does.
        int index = citizens.FindIndex(c => c.atkPos == pos);
        // Any negative GUID clears the position; if the position is already empty, nothing
        // changes.
        if (citizenGUID < 0)
        {
            if (index >= 0)
                citizens.RemoveAt(index);
        }
        else
        {
            int oldIndex = citizens.FindIndex(c => c.citizenGUID == citizenGUID);
            // Swap example: A is on 51 and B on 52; deploying A to 52 puts B on 51 and A on 52.
            // Deploying a citizen to the position it already holds changes nothing.
            if (oldIndex >= 0 && index >= 0)
            {
                citizens[index].atkPos = citizens[oldIndex].atkPos;
                citizens[oldIndex].atkPos = pos;
            }
            else if (oldIndex >= 0)
            {
                // The citizen moves here and its old position is left empty.
                citizens[oldIndex].atkPos = pos;
            }
            else if (index >= 0)
            {
                // The new citizen takes the place of the one on this position, which drops out of
                // the squad.
                citizens[index].citizenGUID = citizenGUID;
            }
            else
            {
                S_PKAtkCitizen citizen = new S_PKAtkCitizen();
                citizen.citizenGUID = citizenGUID;
                citizen.atkPos = pos;
                citizens.Add(citizen);
            }
        }
        // Saves after every call, even when nothing changed.
        Project2App.instance.m_GameDataManager.SaveData();
    }

    /// <summary>
    /// Asks for a new rival, passing the last one. The rival's defenders arrive before the result
    /// (AddPKOpponentCitizenData), so the old ones are dropped here.
    /// </summary>
    public void GetPKRival()
    {
        // Cleared before the request, so defenders of the previous rival do not mix with those of
        // the new one.
        DefenseSideCitizenData.Clear();
        DefenseSideRoleData = new C_RoleDataEx();
        JsonSlot_PK.GetPKRival(m_RivalRoleDBID);
    }

    public void AddPKOpponentCitizenData(S_PKDefCitizen pkDefCitizen)
    {
        DefenseSideCitizenData[pkDefCitizen.citizenGUID] = pkDefCitizen;

        S_CitizenData citizenData = new S_CitizenData();
        citizenData.guid = pkDefCitizen.citizenGUID;
        citizenData.tmpID = pkDefCitizen.tmpID;
        citizenData.normalLV = pkDefCitizen.normalLV;
        citizenData.maxHP = pkDefCitizen.maxHP;
        citizenData.attack = pkDefCitizen.attack;
        citizenData.defense = pkDefCitizen.defense;
        DefenseSideRoleData.citizenData[pkDefCitizen.citizenGUID] = citizenData;

        // Each defender also gets a temp entry with new, empty attribute objects, so a lookup by
        // its GUID in tempCitizenData finds an entry.
        S_TempCitizenData temp = new S_TempCitizenData();
        temp.citizenAttr = new S_CharAttr();
        temp.citizenAttr.table = new S_CharAttr_Table();
        temp.citizenAttr.final = new S_CharAttr_Final();
        DefenseSideRoleData.tempCitizenData[pkDefCitizen.citizenGUID] = temp;
    }

    public void OnGetPKRivalDone(JSONPG_StoC_GetPKRivalResult result)
    {
        m_RivalRoleDBID = result.iRoleDBID;
        GUIHUD.instance.RefreshPKDefenseSidePanel(result);
    }

    //-----
    // 戰鬥
    //-----
    public void StartPK()
    {
        if (m_PKState == ENUM_PKState.ENUM_PKState_Fight)
            return;
        StartCoroutine(StartPKRoutine());
    }

    IEnumerator StartPKRoutine()
    {
        // Removes any units left from an earlier fight before the new lists are built.
        ClearTroops();

        // Squad members on this arena's slots; defenders stand at the top of the arena, the squad
        // at the bottom, one slot every four cells.
        List<int> offenseGUIDs = new List<int>();
        List<int> offenseSlots = new List<int>();
        foreach (S_PKAtkCitizen citizen in GetAttackCitizens())
        {
            if (citizen.citizenGUID == -1 || citizen.atkPos / 10 != BuildingArena.m_GUID)
                continue;
            // Skips squad entries whose citizen is no longer in the player's role data.
            if (!Project2App.instance.roleSystem.GetRoleData().citizenData.ContainsKey(citizen.citizenGUID))
                continue;
            offenseGUIDs.Add(citizen.citizenGUID);
            offenseSlots.Add(citizen.atkPos % 10);
        }
        // With no squad member or no known defender, no fight starts: the state is unchanged and
        // the bunker menu stays open.
        if (offenseGUIDs.Count == 0 || DefenseSideCitizenData.Count == 0)
            yield break;

        m_PKState = ENUM_PKState.ENUM_PKState_Fight;
        Singleton<GUIPKBunker>.instance.Close();

        for (int i = 0; i < offenseGUIDs.Count; i++)
        {
            S_CitizenData data = Project2App.instance.roleSystem.GetRoleData().citizenData[offenseGUIDs[i]];
            // Slots 0, 1 and 2 give x = 12, 16 and 20. The squad stands on row 24 and the
            // defenders on row 8. Units spawn one after another, because each may first wait for
            // its character resource to load.
            yield return StartCoroutine(CreateTroops(ENUM_SIDE.ENUM_SIDE_OFFENSE, data, 12 + offenseSlots[i] * 4, 24));
        }
        foreach (S_PKDefCitizen citizen in DefenseSideCitizenData.Values)
        {
            yield return StartCoroutine(CreateTroops(ENUM_SIDE.ENUM_SIDE_DEFENSE, DefenseSideRoleData.citizenData[citizen.citizenGUID], 12 + (citizen.defPos % 10) * 4, 8));
        }

        // With PK_MAP_SIZE at 32, this is cell (16, 16).
        GameObject center = GetCombatTile(PK_MAP_SIZE / 2, PK_MAP_SIZE / 2);
        Mit2DCamera.MoveTo(center.transform.position.x, center.transform.position.y, 0.5f);
        GUIHUD.instance.OpenPKCountDownTimerMenu();
        m_LeftTime = PK_TIME;

        foreach (Troops troops in OffenseTroops)
            troops.gameObject.GetComponent<AIPKTroops>().BeginCombat();
        foreach (Troops troops in DefenseTroops)
            troops.gameObject.GetComponent<AIPKTroops>().BeginCombat();
        // Checked at once, since units that failed to spawn are not in the lists: if no defender
        // could be placed, the fight is won at once.
        CheckPKEnd();
    }

    IEnumerator CreateTroops(ENUM_SIDE side, S_CitizenData citizenData, int x, int y)
    {
        S_Citizen_Tmp citizenTemplete = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        if (citizenTemplete == null)
            yield break;

        // If the character is not cached yet, it waits for the preload. The load callback does
        // nothing, so the prefab is looked up again afterwards.
        string resourceName = "A_" + citizenTemplete.ResID;
        if (CharacterGenerator.GetCharacter(resourceName) == null)
            yield return StartCoroutine(Project2App.instance.WaitTimePreLoadCharacter(resourceName, OnCharacterLoaded));
        GameObject troopPrefab = CharacterGenerator.GetCharacter(resourceName);
        if (troopPrefab == null)
        {
            Debug.LogError("角色資源載入錯誤: " + resourceName);
            yield break;
        }

        Troops troops = new Troops();
        troops.guid = citizenData.guid;
        troops.gameObject = Instantiate(troopPrefab);
        troops.gameObject.name = (side == ENUM_SIDE.ENUM_SIDE_OFFENSE ? "PKOffenseTroops" : "PKDefenseTroops") + citizenData.guid;
        AIPKTroops ai = troops.gameObject.AddComponent<AIPKTroops>();
        ai.Init(side, citizenData.guid, troops, m_TroopsCounter++);
        // A unit that cannot be placed is destroyed and never joins its side's list, so it plays
        // no part in the fight.
        if (!ai.InitPosition(x, y))
        {
            Destroy(troops.gameObject);
            yield break;
        }
        if (side == ENUM_SIDE.ENUM_SIDE_OFFENSE)
            OffenseTroops.Add(troops);
        else
            DefenseTroops.Add(troops);
    }

    /// <summary>
    /// An empty callback, needed only because the preload call asks for one.
    /// </summary>
    IEnumerator OnCharacterLoaded(string characterResourceName, GameObject characterResource, int guid, int param)
    {
        yield break;
    }

    void Update()
    {
        if (m_PKState != ENUM_PKState.ENUM_PKState_Fight)
            return;
        m_LeftTime -= Time.deltaTime;
        if (m_LeftTime <= 0f)
        {
            // When time runs out with both sides still standing, the fight ends in a draw.
            EndPK(ENUM_PKResult.ENUM_PKResult_Draw);
            return;
        }
        // The time shown is rounded up to whole seconds, so 59.2 seconds left shows as 60.
        GUIHUD.instance.m_PKTimerText.text = WelriNia.TimeSpanToString(new System.TimeSpan(0, 0, Mathf.CeilToInt(m_LeftTime)));
    }

    /// <summary>
    /// A unit counts as alive only if its object still exists, it has an AIPKTroops, that AI is not
    /// in the dead state and its hp is above 0.
    /// </summary>
    static int CountAlive(List<Troops> troopsList)
    {
        int count = 0;
        foreach (Troops troops in troopsList)
        {
            if (troops.gameObject == null)
                continue;
            AIPKTroops ai = troops.gameObject.GetComponent<AIPKTroops>();
            if (ai != null && ai.m_State != ENUM_PKTroopsState.ENUM_PKTroopsState_Dead && ai.m_TempCitizenData.hp > 0)
                count++;
        }
        return count;
    }

    void CheckPKEnd()
    {
        if (m_PKState != ENUM_PKState.ENUM_PKState_Fight)
            return;
        int offense = CountAlive(OffenseTroops);
        int defense = CountAlive(DefenseTroops);
        if (offense > 0 && defense > 0)
            return;
        // Both sides down gives a draw, only the defenders down a win, and only the squad down a
        // loss.
        if (offense == 0 && defense == 0)
            EndPK(ENUM_PKResult.ENUM_PKResult_Draw);
        else if (defense == 0)
            EndPK(ENUM_PKResult.ENUM_PKResult_Win);
        else
            EndPK(ENUM_PKResult.ENUM_PKResult_Lose);
    }

    void EndPK(ENUM_PKResult result)
    {
        // The End state stops the countdown in Update and makes any later CheckPKEnd call return
        // without changing the result.
        m_PKState = ENUM_PKState.ENUM_PKState_End;
        PKResult = result;
        GUIHUD.instance.ClosePKCountDownTimerMenu();
        GUIHUD.instance.OpenPKSummaryMenu();
    }

    /// <summary>
    /// The same squad fights the same rival again.
    /// </summary>
    public void PKAgain()
    {
        ClearTroops();
        // Resetting the state lets StartPK's guard pass. The rival data is kept, so the same
        // defenders are spawned again.
        m_PKState = ENUM_PKState.ENUM_PKState_None;
        StartPK();
    }

    public void ExitPK()
    {
        // Stops any spawn still in progress before the units are destroyed, so no unit appears
        // after the exit.
        StopAllCoroutines();
        ClearTroops();
        m_PKState = ENUM_PKState.ENUM_PKState_None;
        Singleton<GUIPKBunker>.instance.Close();
        GUIHUD.instance.ClosePKAttackMenu();
        Mit2DCamera.MoveToBuilding(BuildingArena.m_GUID);
        Destroy(gameObject);
    }

    void ClearTroops()
    {
        foreach (Troops troops in OffenseTroops)
        {
            if (troops.gameObject != null)
                Destroy(troops.gameObject);
        }
        foreach (Troops troops in DefenseTroops)
        {
            if (troops.gameObject != null)
                Destroy(troops.gameObject);
        }
        OffenseTroops.Clear();
        DefenseTroops.Clear();
        m_TroopsCounter = 0;
    }

    public Troops FindOffenseTroops(int guid)
    {
        // Returns null when no unit of the squad has that GUID.
        return OffenseTroops.Find(t => t.guid == guid);
    }

    public Troops FindDefenseTroops(int guid)
    {
        return DefenseTroops.Find(t => t.guid == guid);
    }

    /// <summary>
    /// A unit died: the units of the other side that were after it look for a new target.
    /// </summary>
    public void OnOffenseTroopsDead(int guid)
    {
        NotifyEnemyDead(DefenseTroops, ENUM_SIDE.ENUM_SIDE_OFFENSE, guid);
        CheckPKEnd();
    }

    public void OnDefenseTroopsDead(int guid)
    {
        NotifyEnemyDead(OffenseTroops, ENUM_SIDE.ENUM_SIDE_DEFENSE, guid);
        CheckPKEnd();
    }

    static void NotifyEnemyDead(List<Troops> troopsList, ENUM_SIDE deadSide, int guid)
    {
        foreach (Troops troops in troopsList)
        {
            if (troops.gameObject == null)
                continue;
            AIPKTroops ai = troops.gameObject.GetComponent<AIPKTroops>();
            // A target must match both the side and the GUID, so a defender that shares a GUID
            // number with a dead attacker is not taken for it.
            if (ai != null && ai.m_TargetTroops != null && ai.m_TargetTroops.m_Side == deadSide && ai.m_TargetTroops.m_GUID == guid)
                ai.OnEnemyTroopsDead();
        }
    }

    //-----
    // 地格與尋路
    //-----
    public GameObject GetCombatTile(int x, int y)
    {
        GameObject tile = null;
        // Returns null for coordinates that give no key in the grid.
        m_CombatTile.TryGetValue(x + PK_MAP_SIZE * y, out tile);
        return tile;
    }

    public bool AStarFindPath(int StartX, int StartY, int TargetX, int TargetY)
    {
        // The direction setting is switched on only for this search and switched back off
        // afterwards, whether a path was found or not.
        m_AStar.SetDirection(true);
        m_AStar.SetStart(StartX, StartY);
        m_AStar.SetTarget(TargetX, TargetY);
        bool found = m_AStar.FindPath() == AStar.PATH_FOUND;
        if (found)
            m_AStarPath = m_AStar.GetPath();
        m_AStar.SetDirection(false);
        return found;
    }

    public List<S_Coor<int>> GetAStarPath()
    {
        return m_AStarPath;
    }

    public List<S_PathNode> GetPathNodes()
    {
        return m_PathNodes;
    }

    /// <summary>
    /// Turns the last path found into path nodes, each with the direction of its next step; the
    /// last node has none.
    /// </summary>
    public void CalcuDirection()
    {
        m_PathNodes.Clear();
        if (m_AStarPath == null || m_AStarPath.Count == 0)
            return;
        S_PathNode node = new S_PathNode();
        for (int i = 0; i < m_AStarPath.Count - 1; i++)
        {
            node.x = m_AStarPath[i].x;
            // A path point's z becomes the node's y.
            node.y = m_AStarPath[i].z;
            // The direction comes from the step to the next point: going from (3, 5) to (4, 5)
            // gives the vector (1, 0).
            node.dir = Project2App.instance.mapManager.Vector2toDirection(new Vector2(m_AStarPath[i + 1].x - m_AStarPath[i].x, m_AStarPath[i + 1].z - m_AStarPath[i].z));
            m_PathNodes.Add(node);
        }
        node.x = m_AStarPath[m_AStarPath.Count - 1].x;
        node.y = m_AStarPath[m_AStarPath.Count - 1].z;
        // The last point has no next step, so its direction is INVALID_DIR.
        node.dir = eDirection.INVALID_DIR;
        m_PathNodes.Add(node);
    }
}
