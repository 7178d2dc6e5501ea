/*
 * Spawns and tracks the town's non-player characters: citizens who staff business buildings,
 * hammer workers who build and upgrade, pooled tourists, tourists standing for other players, and
 * a hireable ronin. PreLoadAllAgent fills a shared prefab cache keyed by resource path, and
 * CreateWorker and CreateCitizen read from it, so the preload must run before Initialize;
 * ReleaseAllAgentPrefab empties it again. Where the code branches on game mode, role data comes
 * from the player in manage mode and from the visited host otherwise, with SendCitizenToWorking
 * also handling the defending side in combat. Tourist behaviour and reward rolls use cumulative
 * tables rebuilt from the castle-level gift template, and timed spawning and ronin exits run
 * through Unity's Invoke and InvokeRepeating by method name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Robot;

public class AgentManager : MonoBehaviour
{
    /// <summary>
    /// Scene parents for spawned objects: citizens, workers and player tourists are parented under
    /// their containers when instantiated, while the tourist container is only handed out through
    /// TouristContainer and GetTouristContainer.
    /// </summary>
    public GameObject m_CitizenContainer;
    public GameObject m_WorkerContainer;
    public GameObject m_TouristContainer;
    public GameObject m_PlayerTouristContainer;
    public Building castle { get; private set; }
    public int booster { get; private set; }
    /// <summary>
    /// Set when a ronin prefab finishes loading and cleared by DestroyRonin; CallRonin only spawns
    /// while it is null.
    /// </summary>
    public Ronin m_Ronin { get; private set; }


    private List<GameObject> tourists = new List<GameObject>() { };
    private List<Citizen> m_Citizens = new List<Citizen>();
    private List<Worker> m_Workers = new List<Worker>();
    /// <summary>
    /// Active tourists taken from TouristPool; removal deactivates their objects instead of
    /// destroying them.
    /// </summary>
    private List<Tourist> m_Tourists = new List<Tourist>();
    /// <summary>
    /// Player tourists are instantiated per spawn and destroyed on removal, unlike pooled tourists.
    /// </summary>
    private List<PlayerTourist> m_PlayerTourists = new List<PlayerTourist>();

    /// <summary>
    /// GUIDs queued by SetWillDeleteCitizenList and removed together in CitizenIntensifyDone.
    /// </summary>
    private List<int> m_WillDeleteCitizenList = new List<int>();

    //觀光客
    public List<Tourist> Tourists { get { return m_Tourists; } }

    //禮物結構
    private S_VisitorGift_Tmp m_TouristGiftTemplete;

    public S_VisitorGift_Tmp TouristGiftTemplete
    {
        get
        {
            return m_TouristGiftTemplete;
        }
    }
    //行為機率表
    private int[] m_TouristBehaveRateArray = new int[4];

    /// <summary>
    /// The same array instance is refilled on each rebuild, so a reference taken earlier still sees
    /// the new values.
    /// </summary>
    public int[] TouristBehaveRateArray
    {
        get
        {
            return m_TouristBehaveRateArray;
        }
    }
    //獎勵機率表
    private List<int> m_TouristBonusRateList;

    /// <summary>
    /// CreateTouristBonusRateList assigns a new list on each rebuild, so a reference held from
    /// before a castle upgrade keeps the old sums.
    /// </summary>
    public List<int> TouristBonusRateList
    {
        get
        {
            return m_TouristBonusRateList;
        }
    }
    //NPC預先載入的資料表
    private Dictionary<string, GameObject> m_PreLoadedAgentPrefab = null;
    public Dictionary<string, GameObject> PreLoadedAgentPrefab
    {
        get
        {
            return m_PreLoadedAgentPrefab;
        }
    }
    /// <summary>
    /// Expected number of cache entries: three fixed agents plus each distinct citizen model;
    /// reaching it triggers AgentPreloadDone.
    /// </summary>
    private int m_PreLoadedAgentPrefabCount = 0;
    public GameObject TouristContainer {
        get {
            return m_TouristContainer;
        }
    }

    /***** Public function *****/
    public void Initialize()
    {
        //預備城堡生產者
        CreateCitizens();
        //初始建立工人
        CreateWorkers();

        //遊客禮物表
        int lvC = 1;
        // The gift template follows the castle level of whichever town is shown, so visiting uses
        // the host's level.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            lvC = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        }
        else
        {
            lvC = Project2App.instance.m_VisitSystem.HostRoleData.GetCastleLv();
        }

        // The template has to be set before the two table builders below, which read it.
        m_TouristGiftTemplete = GameDataDB.VisitorGiftDB.GetData(lvC);

        //建立遊客機率表
        CreateTouristBehaveRateList();
        //建立遊客獎勵表
        CreateTouristBonusRateList();


    }

    /// <summary>
    /// Each yield waits for the previous load coroutine, so the three fixed agents load one after
    /// another and the citizen models follow. The expected count is set before any load so every
    /// completion check compares against the full total; with no citizens it is 3.
    /// </summary>
    public IEnumerator PreLoadAllAgent() {
        m_PreLoadedAgentPrefab = new Dictionary<string, GameObject>();
        m_PreLoadedAgentPrefabCount = 3 + GetPreLoadCitizenCount();
        yield return StartCoroutine(Project2App.instance.WaitTimePreLoadCharacter("B_9000000_HammerTalpa", PreCreateAgentAfterPreload));
        yield return StartCoroutine(Project2App.instance.WaitTimePreLoadCharacter("B_8000000_TouristMan", PreCreateAgentAfterPreload));
        yield return StartCoroutine(Project2App.instance.WaitTimePreLoadCharacter("B_8001000_TouristWoman", PreCreateAgentAfterPreload));
        yield return StartCoroutine(PreLoadAllCitizen());
    }
    /// <summary>
    /// Shared callback for every preload. The overwrite branch replaces the null placeholders
    /// PreLoadAllCitizen inserts. Example: expected 5 with citizen models A and B, Count reaches 5
    /// only once B's placeholder is added, and the callback that then sees 5 == 5 calls
    /// AgentPreloadDone.
    /// </summary>
    private IEnumerator PreCreateAgentAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param) {
        if (characterResource == null)
        {
            Debug.LogError("角色資源載入錯誤: " + characterResourceName);
            // A citizen's placeholder is already counted, so a failed citizen load can still
            // finish the preload here.
            if (m_PreLoadedAgentPrefabCount == m_PreLoadedAgentPrefab.Count) {
                AgentPreloadDone();
            }
            yield break;
        }
        if (!m_PreLoadedAgentPrefab.ContainsKey(characterResourceName))
        {
            m_PreLoadedAgentPrefab.Add(characterResourceName, characterResource);
        }
        else {
            m_PreLoadedAgentPrefab[characterResourceName] = characterResource;
        }
        if (m_PreLoadedAgentPrefabCount == m_PreLoadedAgentPrefab.Count) {
            AgentPreloadDone();
        }
    }
    /// <summary>
    /// Called only from the two count checks above, after every expected cache key exists.
    /// </summary>
    void AgentPreloadDone() {
        TouristPool.instance.Init();
    }
    /// <summary>
    /// Prefab assets are destroyed only when the resource type is RunTime, and passing true lets
    /// DestroyImmediate remove asset objects. Other resource types only drop the references. The
    /// dictionary ends null, so PreLoadAllAgent must run again before CreateCitizen or
    /// CreateWorker.
    /// </summary>
    public void ReleaseAllAgentPrefab() {
        foreach (var agentNode in m_PreLoadedAgentPrefab) {
            if (C_ResourceControl.NowResourceType == ENUM_ResourceType.RunTime)
            {
                DestroyImmediate(agentNode.Value, true);
            }
        }
        m_PreLoadedAgentPrefab.Clear();
        m_PreLoadedAgentPrefab = null;
    }

    /// <summary>
    /// Reads the player's own castle level regardless of game mode, then rebuilds both tables from
    /// the new template.
    /// </summary>
    public void OnCastleUpgradeComplete()
    {
        m_TouristGiftTemplete = GameDataDB.VisitorGiftDB.GetData(Project2App.instance.roleSystem.GetRoleData().GetCastleLv());
        CreateTouristBehaveRateList();
        CreateTouristBonusRateList();
    }

    /// <summary>
    /// Spawns one citizen per entry in the shown town's citizen data. Prefab loading goes through
    /// coroutines, so m_Citizens fills as each load reports back rather than before this returns.
    /// </summary>
    public void CreateCitizens()
    {
        m_Citizens.Clear();

        Dictionary<int, S_CitizenData> citizenData = null;

        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData;
        }
        else
        {
            citizenData = Project2App.instance.m_VisitSystem.HostRoleData.citizenData;
        }

        foreach (KeyValuePair<int, S_CitizenData> item in citizenData)
        {
            CreateCitizen(item.Value.guid);
        }
    }

    /// <summary>
    /// Returns without spawning when the citizen data or its template is null or the template type
    /// is STUFF. A cached prefab is passed straight to the callback; otherwise the character
    /// resource manager loads it and the callback caches it.
    /// </summary>
    public void CreateCitizen(int guid)
    {
        S_CitizenData citizenData = null;
        //生產者資料
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData[guid];
        }
        else
        {
            citizenData = Project2App.instance.m_VisitSystem.HostRoleData.citizenData[guid];
        }

        if (citizenData == null) {
            return;
        }

        //生產者表單
        S_Citizen_Tmp tmpData = GameDataDB.CitizenDB.GetData(citizenData.tmpID);

        if (tmpData == null)
        {
            return;
        }
        //customfor平行世界
        if (tmpData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF) {
            return;
        }
        var creaturePath = "B_" + tmpData.ResID;
        if (m_PreLoadedAgentPrefab.ContainsKey(creaturePath))
        {
            // Going through the coroutine even for a cached prefab keeps instantiation in one
            // place, CreateCitizenAfterPreload.
            StartCoroutine(CreateCitizenAfterPreload(creaturePath, m_PreLoadedAgentPrefab[creaturePath], guid, 0));
        }
        else {
            StartCoroutine(Project2App.instance.m_CharacterResourcesManager.PreLoadCharacter(creaturePath, CreateCitizenAfterPreload, guid, 0));
        }
    }
    /// <summary>
    /// The citizen is added to m_Citizens only after a successful load and instantiation, so GUID
    /// searches elsewhere never see a citizen whose prefab failed.
    /// </summary>
    IEnumerator CreateCitizenAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param)
    {
        if (characterResource == null)
        {
            Debug.LogError("角色資源載入錯誤: " + characterResourceName);
            yield break;
        }

        if (!m_PreLoadedAgentPrefab.ContainsKey(characterResourceName))
        {
            m_PreLoadedAgentPrefab.Add(characterResourceName, characterResource);
        }

        GameObject citizenObject = Instantiate(characterResource);
        citizenObject.transform.parent = m_CitizenContainer.transform;

        Citizen citizen = citizenObject.GetComponent<Citizen>();
        citizen.Init(guid);
        m_Citizens.Add(citizen);

    }
    /// <summary>
    /// Uses the same filters as CreateCitizen and GetPreLoadCitizenCount, so each distinct model
    /// counted there gets one key here. The null placeholder goes in before the load, so a later
    /// citizen sharing the model finds the key and triggers no second load.
    /// </summary>
    public IEnumerator PreLoadAllCitizen() {
        //生產者資料
        Dictionary<int, S_CitizenData> citizenData = null;
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData;
        }
        else
        {
            citizenData = Project2App.instance.m_VisitSystem.HostRoleData.citizenData;
        }
        foreach (var item in citizenData)
        {
            //生產者表單
            S_Citizen_Tmp tmpData = GameDataDB.CitizenDB.GetData(item.Value.tmpID);
            if (tmpData == null) {
                // Skips only this entry, as GetPreLoadCitizenCount skips null templates, so the
                // dictionary can still reach the expected count.
                continue;
            }
            //customfor平行世界
            if (tmpData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
            {
                continue;
            }
            string creaturePath = "B_" + tmpData.ResID;
            if (!m_PreLoadedAgentPrefab.ContainsKey(creaturePath))
            {
                m_PreLoadedAgentPrefab.Add(creaturePath, null);
                yield return StartCoroutine(Project2App.instance.WaitTimePreLoadCharacter(creaturePath, PreCreateAgentAfterPreload));
            }
        }
    }
    /// <summary>
    /// Counts distinct ResIDs, using citizenSet as a set. Example: citizens with ResIDs A, A and B
    /// give 2; STUFF citizens and missing templates are not counted.
    /// </summary>
    private int GetPreLoadCitizenCount() {
        Dictionary<string, string> citizenSet = new Dictionary<string, string>();
        int count = 0;
        //生產者資料
        Dictionary<int, S_CitizenData> citizenData = null;
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            citizenData = Project2App.instance.roleSystem.GetRoleData().citizenData;
        }
        else
        {
            citizenData = Project2App.instance.m_VisitSystem.HostRoleData.citizenData;
        }
        foreach (var item in citizenData)
        {
            //生產者表單
            S_Citizen_Tmp tmpData = GameDataDB.CitizenDB.GetData(item.Value.tmpID);
            if (tmpData != null) {
                if (tmpData.Type == ENUM_CitizenType.ENUM_CitizenType_STUFF)
                {
                    continue;
                }
                if (!citizenSet.ContainsKey(tmpData.ResID)) {
                    citizenSet.Add(tmpData.ResID, tmpData.ResID);
                    count++;
                }
            }
        }
        return count;
    }
    /// <summary>
    /// Removes only the first citizen with this GUID. Unity defers Destroy to the end of the frame,
    /// while the list entry goes at once.
    /// </summary>
    public void DeleteCitizen(int guid)
    {
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            if (m_Citizens[i].GUID == guid)
            {
                Destroy(m_Citizens[i].gameObject);
                m_Citizens.Remove(m_Citizens[i]);
                return;
            }
        }
    }

    public void DeleteAllCitizens()
    {
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            Destroy(m_Citizens[i].gameObject);
        }
        m_Citizens.Clear();
    }
    /// <summary>
    /// Copies the GUIDs so the caller's array can change afterwards; an empty array leaves the
    /// queue empty.
    /// </summary>
    public void SetWillDeleteCitizenList(int[] sourceGUIDList)
    {
        m_WillDeleteCitizenList.Clear();
        for (int i = 0; i < sourceGUIDList.GetLength(0); i++)
        {
            m_WillDeleteCitizenList.Add(sourceGUIDList[i]);
        }
    }

    /// <summary>
    /// GUIDs with no matching citizen are passed over by DeleteCitizen; the queue is cleared
    /// afterwards so the next round starts empty.
    /// </summary>
    public void CitizenIntensifyDone()
    {
        for (int i = 0; i < m_WillDeleteCitizenList.Count; i++)
        {
            DeleteCitizen(m_WillDeleteCitizenList[i]);
        }

        m_WillDeleteCitizenList.Clear();
    }

    private void ResetCitizens()
    {
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            m_Citizens[i].Reset();
        }
    }

    /// <summary>
    /// Resets every citizen, then re-sends the assigned citizens of each business building in
    /// Normal state. Buildings come from the map manager's data here, not the role data.
    /// </summary>
    public void UpdateAllCitizens()
    {
        ResetCitizens();

        foreach (KeyValuePair<int, S_BuildingData> item in Project2App.instance.mapManager.GetBuildingData())
        {
            if (item.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
            {
                if (C_RoleDataEx.IsBizBuildingUnit(GameDataDB.UnitDB.GetData(item.Value.tmpID).Type))
                {
                    SendCitizenToWorking(Project2App.instance.mapManager.FindBuilding(item.Value.guid));
                }
            }
        }
    }

    /// <summary>
    /// A guid of -1 marks an empty slot. The building has to be in Normal state, and only the first
    /// citizen with the GUID starts working.
    /// </summary>
    public void SendCitizenToWorking(int guid, Building building)
    {
        if (guid == -1 || building == null || building.State != ENUM_BuildingState.ENUM_BuildingState_Normal)
        {
            return;
        }
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            if (m_Citizens[i].GUID == guid)
            {
                m_Citizens[i].StartWorking(building);
                return;
            }
        }
    }

    /// <summary>
    /// Reads the building's business record from the role data of the side being shown: own in
    /// manage mode, the defender in combat and the host in visit. Any other mode leaves the record
    /// null and returns.
    /// </summary>
    public void SendCitizenToWorking(Building building)
    {
        if (building == null || building.State != ENUM_BuildingState.ENUM_BuildingState_Normal)
        {
            return;
        }
        S_BuildingData buildingData = null;

        switch (Project2App.instance.mapManager.GameMode)
        {
            case ENUM_GameMode.ENUM_GameMode_Manage:
                buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData[building.m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Combat:
                buildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[building.m_GUID];
                break;
            case ENUM_GameMode.ENUM_GameMode_Visit:
                buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData[building.m_GUID];
                break;
        }

        if (buildingData == null)
        {
            return;
        }

        // Three slots are read, and slots holding -1 are skipped. Example: citizenGUID {5, -1, 8}
        // sends citizens 5 and 8 to this building.
        for (int i = 0; i < 3; i++)
        {
            if (buildingData.business.citizenGUID[i] != -1)
            {
                SendCitizenToWorking(buildingData.business.citizenGUID[i], building);
            }
        }
    }


    /// <summary>
    /// Ignores -1 and dismisses only the first matching citizen.
    /// </summary>
    public void DismissCitizen(int guid)
    {
        if (guid == -1)
        {
            return;
        }
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            if (m_Citizens[i].GUID == guid)
            {
                m_Citizens[i].BeDismiss();
                return;
            }
        }
    }

    /// <summary>
    /// Stops and hides every citizen at the building, not just the first, then clears its working
    /// flag. The building must not be null because the flag is written after the loop.
    /// WorkingBuilding references are kept.
    /// </summary>
    public void StopCitizen(Building building)
    {
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            if (m_Citizens[i].WorkingBuilding == building)
            {
                m_Citizens[i].Stop();
                m_Citizens[i].Hide();
            }
        }
        building.CitizenWorkingFlag = false;
    }

    /// <summary>
    /// Unlike StopCitizen, this also clears each citizen's WorkingBuilding and that building's
    /// working flag.
    /// </summary>
    public void StopAllCitizens()
    {
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            m_Citizens[i].Stop();
            m_Citizens[i].Hide();
            if (m_Citizens[i].WorkingBuilding != null)
            {
                m_Citizens[i].WorkingBuilding.CitizenWorkingFlag = false;
                m_Citizens[i].WorkingBuilding = null;
            }
        }
    }

    /// <summary>
    /// One worker per current worker capacity, with GUIDs 0 up to capacity minus 1. Example:
    /// capacity 3 gives workers 0, 1 and 2, none set walking here.
    /// </summary>
    public void CreateWorkers()
    {
        m_Workers.Clear();

        int workerMax = 0;

        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            workerMax = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
        }
        else
        {
            workerMax = Project2App.instance.m_VisitSystem.HostRoleData.GetResourceMaxNow(ENUM_ResourceMaxType.ENUM_ResourceMax_Worker);
        }

        for (int i = 0; i < workerMax; i++)
        {
            CreateWorker(i, false);
        }
    }

    /// <summary>
    /// Runs synchronously from the cached hammer prefab, so that key must already be in the cache
    /// or the dictionary indexer throws. startTakeWalk is turned into i, which decides whether the
    /// worker starts walking after Init.
    /// </summary>
    public void CreateWorker(int guid, bool startTakeWalk)
    {
        int i;
        if (startTakeWalk)
        {
            i = 1;
        }
        else
        {
            i = 0;
        }

        GameObject workerObject = Instantiate(m_PreLoadedAgentPrefab["B_9000000_HammerTalpa"]);
        workerObject.transform.parent = m_WorkerContainer.transform;

        Worker worker = workerObject.GetComponent<Worker>();
        worker.Init(guid);
        m_Workers.Add(worker);
        if (i == 1)
        {
            worker.StartTakeWalk();
        }
    }

    private void CreateWorkerAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param)
    {
        if (characterResource == null)
        {
            Debug.LogError("角色資源載入錯誤: " + characterResourceName);
            return;
        }

        GameObject workerObject = Instantiate(characterResource);
        workerObject.transform.parent = m_WorkerContainer.transform;

        Worker worker = workerObject.GetComponent<Worker>();
        worker.Init(guid);
        m_Workers.Add(worker);
        if (param == 1)
        {
            worker.StartTakeWalk();
        }
    }

    /// <summary>
    /// New GUIDs continue from the current worker count. Example: with workers 0 to 2, adding two
    /// creates 3 and 4, both walking at once. A count of zero or less does nothing.
    /// </summary>
    public void AddWorkers(int count)
    {
        if (count <= 0)
        {
            return;
        }

        for (int i = 0; i < count; i++)
        {
            CreateWorker(m_Workers.Count, true);
        }
    }

    /// <summary>
    /// Resets all workers, then sends one worker to each building under construction or upgrade,
    /// starting work in place rather than walking there. Buildings with x or y at -1 are skipped.
    /// Workers still idle afterwards take a walk.
    /// </summary>
    public void UpdateAllWorkers()
    {
        ResetWorkers();

        foreach (KeyValuePair<int, S_BuildingData> item in Project2App.instance.mapManager.GetBuildingData())
        {
            if (item.Value.x != -1 && item.Value.y != -1)
            {
                if (item.Value.state == ENUM_BuildingState.ENUM_BuildingState_Build || item.Value.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
                {
                    SendWorkerToWorking(Project2App.instance.mapManager.FindBuilding(item.Value.guid), false);
                }
            }
        }

        for (int i = 0; i < m_Workers.Count; i++)
        {
            if (m_Workers[i].WorkingBuilding == null)
            {
                m_Workers[i].StartTakeWalk();
            }
        }
    }

    /// <summary>
    /// Only the first worker with no building is assigned, so when none is idle the building gets
    /// no worker. isGoto chooses StartGotoWorking over StartWorking.
    /// </summary>
    public void SendWorkerToWorking(Building building, bool isGoto)
    {
        if (building == null)
        {
            return;
        }

        for (int i = 0; i < m_Workers.Count; i++)
        {
            if (m_Workers[i].WorkingBuilding == null)
            {
                if (isGoto)
                {
                    m_Workers[i].StartGotoWorking(building);
                }
                else
                {
                    m_Workers[i].StartWorking(building);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Does nothing in road edit mode; otherwise only the first worker at the building finishes.
    /// </summary>
    public void WorkerFinishWorking(Building building)
    {
        if (Project2App.instance.mapManager.RoadEditMode)
        {
            return;
        }

        for (int i = 0; i < m_Workers.Count; i++)
        {
            if (m_Workers[i].WorkingBuilding == building)
            {
                m_Workers[i].FinishWorking();
                return;
            }
        }
    }

    private void ResetWorkers()
    {
        for (int i = 0; i < m_Workers.Count; i++)
        {
            m_Workers[i].Reset();
        }
    }

    /// <summary>
    /// Workers keep their WorkingBuilding, unlike StopAllCitizens, which clears it.
    /// </summary>
    public void StopAllWorkers()
    {
        for (int i = 0; i < m_Workers.Count; i++)
        {
            m_Workers[i].Stop();
            m_Workers[i].Hide();
        }
    }

    /// <summary>
    /// Only the first worker at the building is stopped and hidden.
    /// </summary>
    public void StopWorker(Building building)
    {
        for (int i = 0; i < m_Workers.Count; i++)
        {
            if (m_Workers[i].WorkingBuilding == building)
            {
                m_Workers[i].Stop();
                m_Workers[i].Hide();
                return;
            }
        }
    }

    /// <summary>
    /// Guarded by road edit mode like WorkerFinishWorking, and it acts on the first matching worker
    /// only.
    /// </summary>
    public void NotifyWorkerReWork(Building building)
    {
        if (Project2App.instance.mapManager.RoadEditMode)
        {
            return;
        }

        for (int i = 0; i < m_Workers.Count; i++)
        {
            if (m_Workers[i].WorkingBuilding == building)
            {
                m_Workers[i].StartWorking(null);
                return;
            }
        }
    }

    /// <summary>
    /// DestroyAllTourist clears existing tourists and cancels respawn first. A third of
    /// MaxCount_Visitor is spawned on the map with integer division, so 10 gives 3 and 2 gives 0.
    /// Each CreateTourist may add nothing when no business building qualifies.
    /// </summary>
    public void InitAllTourists()
    {
        DestroyAllTourist();

        for (int i = 0; i < m_TouristGiftTemplete.MaxCount_Visitor / 3; i++)
        {
            CreateTourist(i, true);
        }

        BeginRespawnTourist();
    }

    /// <summary>
    /// VisitorRatio is both the first delay and the repeat interval, in seconds. The call goes by
    /// method name, so renaming RespawnTourist would stop the respawn.
    /// </summary>
    public void BeginRespawnTourist()
    {
        int respawnDuration = m_TouristGiftTemplete.VisitorRatio;
        InvokeRepeating("RespawnTourist", respawnDuration, respawnDuration);
    }

    public void StopRespawnTourist()
    {
        CancelInvoke("RespawnTourist");
    }

    /// <summary>
    /// Adds at most one tourist per tick, and only while fewer than MaxCount_Visitor are active.
    /// </summary>
    public void RespawnTourist()
    {
        int maxCount = m_TouristGiftTemplete.MaxCount_Visitor;

        if (m_Tourists.Count < maxCount)
        {
            CreateTourist(-1, false);
        }
    }

    /// <summary>
    /// FindBuildingByProfit is used only as a gate here: without a business building to pick,
    /// nothing spawns. Random.Range(0, 2) returns 0 or 1, choosing the man or the woman pool.
    /// </summary>
    public void CreateTourist(int guid, bool onMap)
    {
        if (FindBuildingByProfit() == null)
        {
            return;
        }

        int sex = UnityEngine.Random.Range(0, 2);

        GameObject touristObject = null;

        if (sex == 0)
        {
            touristObject = TouristPool.instance.GetPooledTouristMan();
        }
        else if (sex == 1)
        {
            touristObject = TouristPool.instance.GetPooledTouristWoman();
        }

        touristObject.SetActive(true);
        Tourist tourist = touristObject.GetComponent<Tourist>();

        if (guid == -1)
        {
            tourist.Init(GenerateTouristGUID(), onMap);
        }
        else
        {
            tourist.Init(guid, onMap);
        }

        touristObject.name = "Tourist" + tourist.GUID;
        m_Tourists.Add(tourist);
    }

    /// <summary>
    /// Returns the smallest non-negative GUID not in use, assuming distinct GUIDs. Example: GUIDs
    /// {3, 0, 1} sort to {0, 1, 3}, guid steps 0 to 1 to 2, then 2 &lt; 3 stops it, so 2 is
    /// returned; {0, 1, 2} gives 3.
    /// </summary>
    public int GenerateTouristGUID()
    {
        List<int> guidList = new List<int>();

        for (int i = 0; i < m_Tourists.Count; i++)
        {
            guidList.Add(m_Tourists[i].GUID);
        }

        guidList.Sort();

        int guid = 0;

        for (int i = 0; i < guidList.Count; i++)
        {
            if (guid < guidList[i])
            {
                break;
            }

            guid++;
        }

        return guid;
    }

    /// <summary>
    /// The tourist is deactivated rather than destroyed, and only the first match is removed.
    /// </summary>
    public void DestroyTourist(int guid)
    {
        for (int i = 0; i < m_Tourists.Count; i++)
        {
            if (m_Tourists[i].GUID == guid)
            {
                m_Tourists[i].gameObject.SetActive(false);
                m_Tourists.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Also cancels the timed respawn, so InitAllTourists or BeginRespawnTourist must run again to
    /// resume spawning.
    /// </summary>
    public void DestroyAllTourist()
    {
        for (int i = 0; i < m_Tourists.Count; i++)
        {
            m_Tourists[i].gameObject.SetActive(false);
        }
        m_Tourists.Clear();

        StopRespawnTourist();
    }

    /// <summary>
    /// Every tourist whose new shopping target has this building GUID is told to pick again;
    /// tourists with no target are skipped.
    /// </summary>
    public void NotifyShoppingTargetUpdate(int guid)
    {
        for (int i = 0; i < m_Tourists.Count; i++)
        {
            if (m_Tourists[i].NewShoppingTarget != null && m_Tourists[i].NewShoppingTarget.m_GUID == guid)
            {
                m_Tourists[i].ChangeShoppingTarget();
            }
        }
    }

    /// <summary>
    /// Stores running sums. Example: rates 400, 300, 200 and 100 give thresholds 400, 700, 900 and
    /// 1000.
    /// </summary>
    public void CreateTouristBehaveRateList()
    {
        m_TouristBehaveRateArray[0] = m_TouristGiftTemplete.Rate_Building;
        m_TouristBehaveRateArray[1] = m_TouristGiftTemplete.Rate_Talk + m_TouristBehaveRateArray[0];
        m_TouristBehaveRateArray[2] = m_TouristGiftTemplete.Rate_Gift + m_TouristBehaveRateArray[1];
        m_TouristBehaveRateArray[3] = m_TouristGiftTemplete.Rate_Ads + m_TouristBehaveRateArray[2];

        // A total other than 1000 is only logged; the table is kept as built.
        if (m_TouristBehaveRateArray[3] != 1000)
        {
            Debug.LogError("遊客隨機行為機率表錯誤!");
        }
    }

    /// <summary>
    /// Entry k holds the sum of gift rates 0 through k, and the last entry is expected to be 1000.
    /// </summary>
    public void CreateTouristBonusRateList()
    {
        m_TouristBonusRateList = new List<int>();

        for (int i = 0; i < m_TouristGiftTemplete.Gifts.Count - 1; i++)
        {
            if (i == 0)
            {
                m_TouristBonusRateList.Add(m_TouristGiftTemplete.Gifts[i].Rate);
            }
            else
            {
                m_TouristBonusRateList.Add(m_TouristGiftTemplete.Gifts[i].Rate + m_TouristBonusRateList[i - 1]);
            }
        }

        if (m_TouristBonusRateList[m_TouristBonusRateList.Count - 1] != 1000)
        {
            // As with the behaviour table, a mismatch is logged and the list is kept.
            Debug.LogError("遊客隨機獎勵機率表錯誤!");
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the maximum, so 0 to MaxCount_Player minus 1 player tourists
    /// are attempted at start.
    /// </summary>
    public void InitAllPlayerTourist()
    {
        DestroyAllPlayerTourist();

        int randomCount = UnityEngine.Random.Range(0, m_TouristGiftTemplete.MaxCount_Player);

        for (int i = 0; i < randomCount; i++)
        {
            CreatePlayerTourist(i, true);
        }

        BeginRespawnPlayerTourist();
    }

    public void DestroyPlayerTourist(int guid)
    {
        for (int i = 0; i < m_PlayerTourists.Count; i++)
        {
            if (m_PlayerTourists[i].GUID == guid)
            {
                Destroy(m_PlayerTourists[i].gameObject);
                m_PlayerTourists.RemoveAt(i);
                return;
            }
        }
    }

    public void DestroyAllPlayerTourist()
    {
        for (int i = 0; i < m_PlayerTourists.Count; i++)
        {
            Destroy(m_PlayerTourists[i].gameObject);
        }
        m_PlayerTourists.Clear();

        StopRespawnPlayerTourist();
    }

    public void BeginRespawnPlayerTourist()
    {
        float respawnDuration = 180.0f;
        // A fixed 180 seconds, unlike the tourist interval, which comes from the template.
        InvokeRepeating("RespawnPlayerTourist", respawnDuration, respawnDuration);
    }

    public void StopRespawnPlayerTourist()
    {
        CancelInvoke("RespawnPlayerTourist");
    }

    /// <summary>
    /// Checks the count before the asynchronous load begins, and the spawn itself may still be
    /// skipped in the callback.
    /// </summary>
    public void RespawnPlayerTourist()
    {
        int maxCount = m_TouristGiftTemplete.MaxCount_Player;

        if (m_PlayerTourists.Count < maxCount)
        {
            CreatePlayerTourist(-1, false);
        }
    }

    public void CreatePlayerTourist(int guid, bool onMap)
    {
        int i;
        if (onMap)
        {
            i = 1;
        }
        else
        {
            i = 0;
        }

        // Random.Range(0, 4) yields 0 to 3, picking one of the four model paths with equal odds.
        int job = UnityEngine.Random.Range(0, 4);
        string creaturePath = "";

        switch (job)
        {
            case 0:
                creaturePath = "B_" + 1005000 + "_" + "Paladin";
                break;
            case 1:
                creaturePath = "B_" + 2004000 + "_" + "Ranger";
                break;
            case 2:
                creaturePath = "B_" + 3004000 + "_" + "Necromancer";
                break;
            case 3:
                creaturePath = "B_" + 4001000 + "_" + "Vendetta";
                break;
            default:
                break;
        }
        // The guid is passed through, so -1 makes the callback use GeneratePlayerTouristGUID.
        // param carries the onMap flag as 1 or 0.
        StartCoroutine(Project2App.instance.m_CharacterResourcesManager.PreLoadCharacter(creaturePath, CreatePlayerTouristAfterPreload, guid, i));
    }

    /// <summary>
    /// Picks one open ID at random. If that ID is already shown or is the player's own account,
    /// nothing spawns this round and no retry follows. The Citizen component is swapped for
    /// PlayerTourist, and Unity removes the Citizen at the end of the frame.
    /// </summary>
    IEnumerator CreatePlayerTouristAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param)
    {
        if (characterResource == null)
        {
            Debug.LogError("角色資源載入錯誤: " + characterResourceName);
            yield break;
        }

        int touristIndex = UnityEngine.Random.Range(0, Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs.Count);
        string touristOpenID = "";

        if (IsPlayerTouristExist(Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs[touristIndex]) == false)
        {
            touristOpenID = Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs[touristIndex];
        }
        else
        {
            yield break;
        }

        //自己的遊客就不生出來了
        if (touristOpenID == Project2App.instance.roleSystem.GetRoleData().accountData.openID)
        {
            yield break;
        }

        GameObject playerTouristObject = Instantiate(characterResource);
        playerTouristObject.transform.parent = m_PlayerTouristContainer.transform;

        Destroy(playerTouristObject.GetComponent<Citizen>());
        playerTouristObject.AddComponent<PlayerTourist>();

        PlayerTourist playerTourist = playerTouristObject.GetComponent<PlayerTourist>();

        bool startOnMap;
        if (param == 1)
        {
            startOnMap = true;
        }
        else
        {
            startOnMap = false;
        }

        if (guid == -1)
        {
            playerTourist.Init(GeneratePlayerTouristGUID(), startOnMap, touristOpenID);
        }
        else
        {
            playerTourist.Init(guid, startOnMap, touristOpenID);
        }

        m_PlayerTourists.Add(playerTourist);
    }

    /// <summary>
    /// Linear search by open ID, used to keep one player tourist per account.
    /// </summary>
    private bool IsPlayerTouristExist(string openID)
    {
        for (int i = 0; i < m_PlayerTourists.Count; i++)
        {
            if (m_PlayerTourists[i].OpenID == openID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same smallest-free-GUID scheme as GenerateTouristGUID, applied to player tourists.
    /// </summary>
    public int GeneratePlayerTouristGUID()
    {
        List<int> guidList = new List<int>();

        for (int i = 0; i < m_PlayerTourists.Count; i++)
        {
            guidList.Add(m_PlayerTourists[i].GUID);
        }

        guidList.Sort();

        int guid = 0;

        for (int i = 0; i < guidList.Count; i++)
        {
            if (guid < guidList[i])
            {
                break;
            }

            guid++;
        }

        return guid;
    }

    /// <summary>
    /// Does nothing unless the player has a ronin template ID above zero. It restores a ronin
    /// spawned less than 30 minutes ago, rolls for a new one if the last roll was 60 or more
    /// minutes ago, or schedules a delayed roll.
    /// </summary>
    public void InitRonin()
    {

        if (Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID > 0)
        {

            // Minute stamp built from UTC day, hour and minute. Example: day 3 at 14:25 gives
            // (3*24 + 14)*60 + 25 = 5185.
            int utcMinute = (System.DateTime.UtcNow.Day * 24 + System.DateTime.UtcNow.Hour) * 60 + System.DateTime.UtcNow.Minute;

            // durationA is minutes since the last spawn and durationB minutes since the last roll,
            // both taken as absolute differences.
            int durationA = Mathf.Abs(utcMinute - Project2App.GetGameSystemData().LastRoninSpawnTime);
            int durationB = Mathf.Abs(utcMinute - Project2App.GetGameSystemData().LastRoninRandTime);

            if (durationA < 30)
            {
                CreateRonin(true);

                // The ronin leaves after the rest of its 30 minutes. Example: durationA 12 gives
                // (30 - 12)*60 = 1080 seconds.
                int timeToLetRoninExit = (30 - durationA) * 60;
                Invoke("LetRoninExit", timeToLetRoninExit);
                Debug.Log("浪人: 浪人尚未離開, 直接在場景上建立一個浪人.");
            }
            else
            {
                // The hour before the daily reset blocks rolling. When the reset hour is 0 this
                // becomes 23.
                int specialHour = Project2App.instance.m_GameSysDailyResetHour - 1;

                if (specialHour == -1)
                {
                    specialHour = 23;
                }
                // At most one roll per 60 minutes, never during the special hour. The return
                // follows a hit or a miss alike, so a miss schedules no delayed roll.
                if (durationB >= 60)
                {
                    if (System.DateTime.UtcNow.Hour != specialHour)
                    {
                        if (RandRonin())
                        {
                            CreateRonin(true);
                            Project2App.GetGameSystemData().LastRoninSpawnTime = utcMinute;
                            Project2App.instance.m_GameDataManager.SaveData();
                            int timeToLetRoninExit = 30 * 60;
                            Invoke("LetRoninExit", timeToLetRoninExit);
                            Debug.Log("浪人: 骰出浪人, 直接在場景上建立一個浪人.");
                        }
                        return;
                    }
                }

                if (durationB < 60)
                {
                    // Waits out the rest of the hour. Example: durationB 45 gives (60 - 45)*60 =
                    // 900 seconds. When durationB is 60 or more during the special hour, nothing
                    // is scheduled.
                    int timeToDelayRandRonin = (60 - durationB) * 60;
                    Invoke("DelayRandRonin", timeToDelayRandRonin);
                }
            }
        }
    }

    /// <summary>
    /// The roll time is saved before rolling, so a restart sees it and waits its hour.
    /// Random.Range(0, 10) == 0 gives a 1 in 10 chance.
    /// </summary>
    public bool RandRonin()
    {
        int utcMinute = (System.DateTime.UtcNow.Day * 24 + System.DateTime.UtcNow.Hour) * 60 + System.DateTime.UtcNow.Minute;

        Project2App.GetGameSystemData().LastRoninRandTime = utcMinute;
        Project2App.instance.m_GameDataManager.SaveData();

        if (UnityEngine.Random.Range(0, 10) == 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A hit spawns the ronin off the map and stores the spawn time so InitRonin can restore it
    /// later. A miss schedules nothing further.
    /// </summary>
    public void DelayRandRonin()
    {
        if (RandRonin())
        {
            CreateRonin(false);
            int utcMinute = (System.DateTime.UtcNow.Day * 24 + System.DateTime.UtcNow.Hour) * 60 + System.DateTime.UtcNow.Minute;

            Project2App.GetGameSystemData().LastRoninSpawnTime = utcMinute;
            Project2App.instance.m_GameDataManager.SaveData();
            int timeToLetRoninExit = 30 * 60;
            Invoke("LetRoninExit", timeToLetRoninExit);
            Debug.Log("浪人: 骰出浪人, 安排浪人出場.");
        }
    }

   /// <summary>
   /// Spawns on demand only when no ronin exists and the template ID is positive, with the same
   /// 30-minute exit and saved spawn time as a rolled ronin.
   /// </summary>
   public void CallRonin()
    {
        int visitorEmployTmpID = Project2App.instance.roleSystem.GetRoleData().baseRoleData.visitorEmployTmpID;
        if (m_Ronin == null && visitorEmployTmpID > 0)
        {
            CreateRonin(false);
            int utcMinute = (System.DateTime.UtcNow.Day * 24 + System.DateTime.UtcNow.Hour) * 60 + System.DateTime.UtcNow.Minute;
            Project2App.GetGameSystemData().LastRoninSpawnTime = utcMinute;
            Project2App.instance.m_GameDataManager.SaveData();
            int timeToLetRoninExit = 30 * 60;
            Invoke("LetRoninExit", timeToLetRoninExit);
        }
    }

    public void CreateRonin(bool onMap)
    {
        int i;
        if (onMap)
        {
            i = 1;
        }
        else
        {
            i = 0;
        }

        string creaturePath = "B_0000000_VistorEmploy";

        // The guid is fixed at 0 and param carries the onMap flag as 1 or 0.
        StartCoroutine(Project2App.instance.m_CharacterResourcesManager.PreLoadCharacter(creaturePath, CreateRoninAfterPreload, 0, i));
    }

    /// <summary>
    /// The ronin is not parented to a container. Each successful load overwrites m_Ronin with the
    /// new instance.
    /// </summary>
    IEnumerator CreateRoninAfterPreload(string characterResourceName, GameObject characterResource, int guid, int param)
    {
        if (characterResource == null)
        {
            Debug.LogError("角色資源載入錯誤: " + characterResourceName);
            yield break;
        }

        GameObject roninObject = Instantiate(characterResource);
        roninObject.name = "Ronin";
        Destroy(roninObject.GetComponent<Citizen>());
        roninObject.AddComponent<Ronin>();

        Ronin ronin = roninObject.GetComponent<Ronin>();

        bool startOnMap;
        if (param == 1)
        {
            startOnMap = true;
        }
        else
        {
            startOnMap = false;
        }

        ronin.Init(startOnMap);
        m_Ronin = ronin;
    }

    /// <summary>
    /// Runs only from Invoke and expects m_Ronin to be set.
    /// </summary>
    private void LetRoninExit()
    {
        m_Ronin.Exit();
    }

    /// <summary>
    /// Cancels the pending exit and any delayed roll before destroying, so neither fires on a
    /// missing ronin.
    /// </summary>
    public void DestroyRonin()
    {
        CancelInvoke("LetRoninExit");
        CancelInvoke("DelayRandRonin");

        if (m_Ronin != null)
        {
            Destroy(m_Ronin.gameObject);

            m_Ronin = null;
        }
    }

    public GameObject GetCitizenContainer()
    {
        return m_CitizenContainer;
    }

    public GameObject GetTouristContainer()
    {
        return m_TouristContainer;
    }

    /// <summary>
    /// Weighted random pick among business buildings in Normal state, weighted by location level.
    /// Example: levels 2, 3 and 5 total 10; a roll of 6 passes running sums 2 and 5 and stops at
    /// 10, choosing the third building.
    /// </summary>
    public Building FindBuildingByProfit()
    {
        int totalLocLV = 0;

        Dictionary<int, S_BuildingData> buildingData = null;

        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData;
        }
        else
        {
            buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData;
        }

        foreach (KeyValuePair<int, S_BuildingData> item in buildingData)
        {
            // The building being moved is excluded in both passes, so the weights summed here
            // match the ones walked below.
            if (item.Value.guid == Project2App.instance.mapManager.MovingBuildingGUID)
            {
                continue;
            }
            if (C_RoleDataEx.IsBizBuildingUnit(GameDataDB.UnitDB.GetData(item.Value.tmpID).Type) && item.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
            {
                S_TempBuildingData tempBuildingData;
                if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
                {
                    tempBuildingData = Project2App.instance.roleSystem.GetRoleData().tempBuildingData[item.Value.guid];
                }
                else
                {
                    tempBuildingData = Project2App.instance.m_VisitSystem.HostRoleData.tempBuildingData[item.Value.guid];
                }

                if (tempBuildingData != null)
                {
                    totalLocLV += tempBuildingData.locationLv;
                }
            }
        }

        // Random.Range with ints excludes the maximum, so adding 1 gives 1 to totalLocLV. With a
        // total of 0 the roll is 1, no running sum reaches it, and null is returned.
        int randomLocLV = UnityEngine.Random.Range(0, totalLocLV) + 1;
        totalLocLV = 0;


        // The second pass applies the same filters as the first, so the running sum grows toward
        // the same total and crosses the roll inside one building's weight.
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            buildingData = Project2App.instance.roleSystem.GetRoleData().buildingData;
        }
        else
        {
            buildingData = Project2App.instance.m_VisitSystem.HostRoleData.buildingData;
        }
        foreach (KeyValuePair<int, S_BuildingData> item in buildingData)
        {
            if (item.Value.guid == Project2App.instance.mapManager.MovingBuildingGUID)
            {
                continue;
            }

            if (C_RoleDataEx.IsBizBuildingUnit(GameDataDB.UnitDB.GetData(item.Value.tmpID).Type) && item.Value.state == ENUM_BuildingState.ENUM_BuildingState_Normal)
            {
                S_TempBuildingData tempBuildingData;

                if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
                {
                    tempBuildingData = Project2App.instance.roleSystem.GetRoleData().tempBuildingData[item.Value.guid];
                }
                else
                {
                    tempBuildingData = Project2App.instance.m_VisitSystem.HostRoleData.tempBuildingData[item.Value.guid];
                }

                if (tempBuildingData != null)
                {
                    totalLocLV += tempBuildingData.locationLv;

                    if (randomLocLV <= totalLocLV)
                    {
                        return Project2App.instance.mapManager.FindBuilding(item.Value.guid);
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Casts a ray from the mouse position through the main camera and reports true on the first
    /// hit. It checks the ronin hire icon, then visible tourist happy icons, then each shown player
    /// tourist's photo and, when active, its visit button.
    /// </summary>
    public bool IsOnAgentIcon()
    {
        if (m_Ronin != null)
        {
            Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (m_Ronin.HireIconCollider.Raycast(ray, out hit, Mathf.Infinity))
            {
                return true;
            }
        }
        for (int i = 0; i < m_Tourists.Count; i++)
        {
            // Only tourists with an active happy icon and an enabled renderer are tested.
            if (m_Tourists[i].HappyIconCollider.gameObject.activeInHierarchy && m_Tourists[i].Renderer.enabled)
            {
                Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (m_Tourists[i].HappyIconCollider.Raycast(ray, out hit, Mathf.Infinity))
                {
                    return true;
                }
            }
        }
        for (int i = 0; i < m_PlayerTourists.Count; i++)
        {
            if (m_PlayerTourists[i].Renderer.enabled)
            {
                Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().GetComponent<Camera>().ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                if (m_PlayerTourists[i].PlayerTouristPhotoCollider.Raycast(ray, out hit, Mathf.Infinity))
                {
                    return true;
                }
                else if (m_PlayerTourists[i].m_PlayerTouristVisitButton.transform.parent.gameObject.activeInHierarchy && m_PlayerTourists[i].PlayerTouristVisitButtonCollider.Raycast(ray, out hit, Mathf.Infinity))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Hides only idle workers, so workers at a building stay visible. Citizens, tourists with
    /// their happy icons, player tourists and the ronin with its hire icon are all hidden.
    /// </summary>
    public void EnterDeployMode()
    {
        for (int i = 0; i < m_Workers.Count; i++)
        {
            if (m_Workers[i].WorkingBuilding == null)
            {
                m_Workers[i].gameObject.GetComponent<Renderer>().enabled = false;
            }
        }
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            m_Citizens[i].Hide();
        }
        for (int i = 0; i < m_Tourists.Count; i++)
        {
            m_Tourists[i].gameObject.GetComponent<Renderer>().enabled = false;
            m_Tourists[i].HappyIcon.SetActive(false);
        }
        for (int i = 0; i < m_PlayerTourists.Count; i++)
        {
            m_PlayerTourists[i].Hide();
        }
        if (m_Ronin != null)
        {
            m_Ronin.GetComponent<Renderer>().enabled = false;
            m_Ronin.HireIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Turns every worker's renderer back on, including idle ones. Citizens reappear only when they
    /// have working paths, shopping tourists stay hidden, happy icons return only in Happy state,
    /// and the hire icon stays off for a hired or exiting ronin.
    /// </summary>
    public void ExitDeployMode()
    {
        for (int i = 0; i < m_Workers.Count; i++)
        {
            m_Workers[i].gameObject.GetComponent<Renderer>().enabled = true;
        }
        for (int i = 0; i < m_Citizens.Count; i++)
        {
            if (m_Citizens[i].WorkingPaths != null)
            {
                m_Citizens[i].Show();
            }
        }
        for (int i = 0; i < m_Tourists.Count; i++)
        {
            if (!(m_Tourists[i].ShoppingFlag))
            {
                m_Tourists[i].gameObject.GetComponent<Renderer>().enabled = true;
                if (m_Tourists[i].State == ENUM_TouristState.ENUM_TouristState_Happy)
                {
                    m_Tourists[i].HappyIcon.SetActive(true);
                }
            }
        }
        for (int i = 0; i < m_PlayerTourists.Count; i++)
        {
            m_PlayerTourists[i].Show();
        }
        if (m_Ronin != null)
        {
            m_Ronin.GetComponent<Renderer>().enabled = true;
            if (m_Ronin.State != ENUM_RoninState.ENUM_RoninState_BeHired && m_Ronin.State != ENUM_RoninState.ENUM_RoninState_Exiting)
            {
                m_Ronin.HireIcon.SetActive(true);
            }
        }
    }
}
