/*
 * Drives a map character along tile paths and around a building's work loop. The Goto overloads
 * fill m_PathNodes from the map manager's A* search, add a door node when a building is the start
 * or end, place the hidden sprite, and schedule BeginMove through Invoke. BeginMove tweens to node
 * 1 with iTween, whose completion calls Step; Step chains leg after leg until the last node, then
 * hides the sprite and calls the subclass's ReachDestination. StartWorking instead moves the agent
 * with DOTween among the building's working points, and Stop cancels both kinds of tween and any
 * pending BeginMove.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;

public abstract class Agent : MonoBehaviour
{
    /// <summary>
    /// Set per agent in Init to 40 plus a random whole number from -5 to 4, so walkers move at 35
    /// to 44 units per second; used as the iTween speed and as the DOTween speed in StartWorking.
    /// </summary>
    protected float WALK_SPEED;
    protected const float RUN_SPEED = 120.0f;
    /// <summary>
    /// Number of even stops on a working path: Random.Range(1, 5) * 2 yields 2, 4, 6 or 8, and the
    /// walk loop wraps through nodes 1 to 8, so the working path is indexed up to 8.
    /// </summary>
    protected const int WORKING_NODE_COUNT = 5;

    protected int m_GUID;  // 일련번호
    protected MapManager m_MapManager;
    protected AgentManager m_AgentManager;
    protected MeshRenderer m_MeshRenderer;
    protected tk2dSprite m_Sprite;
    protected tk2dSpriteAnimator m_Animator;
    protected Tile m_LocatedTile;

    // 이하 m_MapManager에 존재하는 것과 중복됨.
    protected List<S_PathNode> m_PathNodes;
    /// <summary>
    /// Index of the node the current tween is heading to; BeginMove leaves it at 1 and each Step
    /// moves it on by one after starting the next leg.
    /// </summary>
    protected int m_PathNodeIndex;
    /// <summary>
    /// Position recorded at each node arrival in Step.
    /// </summary>
    protected Vector2 m_LastNodePos;

    protected Building m_WorkingBuilding;
    /// <summary>
    /// Points from Building.GetWorkingPath: index 0 is where working starts, indices 1 to 8 form
    /// the loop the agent walks around.
    /// </summary>
    protected List<Vector3> m_WorkingPaths;
    /// <summary>
    /// Working stop the agent stands at or is heading to; once working starts it is one of 2, 4, 6,
    /// 8, and WorkingStep2 picks the facing from it.
    /// </summary>
    protected int m_WorkingNode;
    /// <summary>
    /// Node indices of the current working walk in visiting order; the last entry is the
    /// destination stop.
    /// </summary>
    protected List<int> m_WorkingPathsNodeList = new List<int>();
    /// <summary>
    /// Leg of m_WorkingPathsNodeList most recently finished, advanced by WorkingMovingStep.
    /// </summary>
    protected int m_WorkingPathNodeIdex;
    protected Sequence m_WorkingSequence;
    /// <summary>
    /// Work animation names; WorkingStep2 plays a random one, and nothing in this class assigns it,
    /// so a subclass must fill it before working starts.
    /// </summary>
    protected string[] m_WorkingAnimationNames;

    /// <summary>
    /// When true, the next Step ends the trip at whatever node was just reached and clears the
    /// flag.
    /// </summary>
    protected bool m_ForceReachDestination = false;

    protected bool m_Running = false;
    /// <summary>
    /// True from BeginMove until the arrival handling in Step finishes.
    /// </summary>
    protected bool m_Moving = false;

    public int GUID { get { return m_GUID; } }
    public Building WorkingBuilding { get { return m_WorkingBuilding; } set { m_WorkingBuilding = value; } }

    public MeshRenderer Renderer { get { return m_MeshRenderer; } }
    public List<Vector3> WorkingPaths { get { return m_WorkingPaths; } }

    //// Initialization
    // 최초 인게임 Agent 리스트 초기화단계에서 호출
    public virtual void Init(int guid)
    {
        // Must run before the other members: it caches the sprite, animator, renderer and managers
        // from Project2App that the movement code reads, and starts the agent hidden.
        WALK_SPEED = 40 + UnityEngine.Random.Range(-5, 5);
        m_GUID = guid;
        m_Sprite = GetComponent<tk2dSprite>();
        m_Animator = GetComponent<tk2dSpriteAnimator>();
        m_MeshRenderer = this.gameObject.GetComponent<MeshRenderer>();
        m_MeshRenderer.enabled = false;
        m_MapManager = Project2App.instance.mapManager;
        m_AgentManager = Project2App.instance.mapManager.AgentManager;
        m_PathNodes = new List<S_PathNode>();
    }

    //Agent 정지 모든 큐 정리
    public virtual void Stop()
    {
        // CancelInvoke drops a pending BeginMove; killing the working sequence also runs its
        // OnKill callback, which sets m_WorkingSequence to null.
        CancelInvoke();
        iTween.Stop(this.gameObject);
        this.transform.DOKill();

        if (m_WorkingSequence != null)
            m_WorkingSequence.Kill();
    }

    //Agent 숨김
    public virtual void Hide()
    {
        m_MeshRenderer.enabled = false;
    }

    //Agent 보임
    public virtual void Show()
    {
        m_MeshRenderer.enabled = true;
    }

    //Agent 초기상태로 되돌림.
    public virtual void Reset()
    {
        // Clears trip and working state but leaves m_PathNodes and m_Running as they were; the
        // next Goto rebuilds the path.
        Stop();
        m_Moving = false;
        m_LocatedTile = null;
        m_WorkingBuilding = null;
        m_WorkingPaths = null;
        m_WorkingNode = 0;
        m_WorkingPathsNodeList.Clear();
        m_WorkingPathNodeIdex = 0;
        m_WorkingSequence = null;
    }

    /// <summary>
    /// Walks from tileA to tileB. The sprite is hidden and placed on tileA at once, and BeginMove
    /// runs after delay seconds, showing it again unless the map is in deploy mode. BeginMove needs
    /// at least two path nodes.
    /// </summary>
    protected void Goto(Tile tileA, Tile tileB, float delay = 0f, bool running = false)
    {
        m_Running = running;
        FindAndGetPath(tileA, tileB);

        iTween.Stop(this.gameObject);
        m_MeshRenderer.enabled = false;
        // y is the tile's y minus 31, and z is (y + 25 - 10000) * 0.00001 - 0.1, the same depth
        // rule BeginMove and Step use. Example: tile y 100 gives y 69 and z (69 + 25 - 10000) *
        // 0.00001 - 0.1 = -0.19906, so z rises with y.
        this.gameObject.transform.position = new Vector3(tileA.transform.position.x
                                                        , tileA.transform.position.y - 55f + 24f
                                                        , (tileA.transform.position.y - 55f + 24 + 55f - 30 - 10000) * 0.00001f - 0.1f);
        // Cancelling first keeps a single BeginMove pending if Goto is called again during the
        // delay.
        CancelInvoke("BeginMove");
        Invoke("BeginMove", delay);
    }

    /// <summary>
    /// Walks from tileA into buildingB: the path runs to the building's entry tile and then one
    /// more node on its door tile.
    /// </summary>
    protected void Goto(Tile tileA, Building buildingB, float delay = 0f, bool running = false)
    {
        m_Running = running;
        FindAndGetPath(tileA, buildingB.GetEntryTile());

        // 건물 안으로 도착
        iTween.Stop(this.gameObject);
        // The door node needs no facing of its own: Step ends the trip on arriving there, so its
        // dir is never played.
        S_PathNode node = new S_PathNode();
        node.x = (int)buildingB.GetDoorTile().GetX();
        node.y = (int)buildingB.GetDoorTile().GetY();
        node.dir = eDirection.INVALID_DIR;
        m_PathNodes.Add(node);

        // 마지막 노드의 방향을 마지막 전에 있는 노드로 향하게 함.
        S_PathNode lastNode = m_PathNodes[m_PathNodes.Count - 2];
        // The node before the door is read out, its dir set toward the door, and written back by
        // RemoveAt and Insert at the same index, so the agent faces the door on the last leg.
        // Example: entry (5,3) and door (5,2) give the vector (0,-1).
        lastNode.dir = m_MapManager.Vector2toDirection(new Vector2(m_PathNodes[m_PathNodes.Count - 1].x - m_PathNodes[m_PathNodes.Count - 2].x,
                                                 m_PathNodes[m_PathNodes.Count - 1].y - m_PathNodes[m_PathNodes.Count - 2].y));
        m_PathNodes.RemoveAt(m_PathNodes.Count - 2);
        m_PathNodes.Insert(m_PathNodes.Count - 1, lastNode);

        m_MeshRenderer.enabled = false;
        this.gameObject.transform.position = new Vector3(tileA.transform.position.x
                                                        , tileA.transform.position.y - 55f + 24f
                                                        , (tileA.transform.position.y - 55f + 24 + 55f - 30 - 10000) * 0.00001f - 0.1f);
        CancelInvoke("BeginMove");
        Invoke("BeginMove", delay);
    }

    /// <summary>
    /// Walks out of buildingA to tileB: the agent starts on the door tile and first steps to the
    /// entry tile.
    /// </summary>
    protected void Goto(Building buildingA, Tile tileB, float delay = 0f, bool running = false)
    {
        m_Running = running;
        FindAndGetPath(buildingA.GetEntryTile(), tileB);

        // 건물 밖으로 나감.
        iTween.Stop(this.gameObject);
        S_PathNode node = new S_PathNode();
        node.x = (int)buildingA.GetDoorTile().GetX();
        node.y = (int)buildingA.GetDoorTile().GetY();
        // The door node faces the first path node, the entry tile, so BeginMove plays the walk out
        // toward it.
        node.dir = m_MapManager.Vector2toDirection(new Vector2(m_PathNodes[0].x - node.x
                                                              , m_PathNodes[0].y - node.y));
        m_PathNodes.Insert(0, node);

        m_MeshRenderer.enabled = false;
        this.gameObject.transform.position = new Vector3(buildingA.GetDoorTile().transform.position.x
                                                        , buildingA.GetDoorTile().transform.position.y - 55f + 24f
                                                        , (buildingA.GetDoorTile().transform.position.y - 55f + 24 + 55f - 30 - 10000) * 0.00001f - 0.1f);
        CancelInvoke("BeginMove");
        Invoke("BeginMove", delay);
    }

    /// <summary>
    /// Door-to-door walk that combines the exit and entry steps of the overloads above; returns
    /// with no change when either building or its door tile is null.
    /// </summary>
    protected void Goto(Building buildingA, Building buildingB, float delay = 0f, bool running = false)
    {
        if (buildingA == null || buildingA.GetDoorTile() == null ||
            buildingB == null || buildingB.GetDoorTile() == null)
        {
            return;
        }

        m_Running = running;
        FindAndGetPath(buildingA.GetEntryTile(), buildingB.GetEntryTile());

        // 건물 밖으로 나감.
        iTween.Stop(this.gameObject);
        S_PathNode node = new S_PathNode();

        node.x = (int)buildingA.GetDoorTile().GetX();
        node.y = (int)buildingA.GetDoorTile().GetY();
        node.dir = m_MapManager.Vector2toDirection(new Vector2(m_PathNodes[0].x - node.x
                                                              , m_PathNodes[0].y - node.y));
        m_PathNodes.Insert(0, node);

        // 건물 안으로 도착
        S_PathNode endNode = new S_PathNode();
        endNode.x = (int)buildingB.GetDoorTile().GetX();
        endNode.y = (int)buildingB.GetDoorTile().GetY();
        endNode.dir = eDirection.INVALID_DIR;
        m_PathNodes.Add(endNode);

        // 마지막 노드의 방향을 마지막 전에 있는 노드로 향하게 함.
        S_PathNode previousNode = m_PathNodes[m_PathNodes.Count - 2];
        previousNode.dir = m_MapManager.Vector2toDirection(new Vector2(m_PathNodes[m_PathNodes.Count - 1].x - m_PathNodes[m_PathNodes.Count - 2].x,
                                                 m_PathNodes[m_PathNodes.Count - 1].y - m_PathNodes[m_PathNodes.Count - 2].y));
        m_PathNodes.RemoveAt(m_PathNodes.Count - 2);
        m_PathNodes.Insert(m_PathNodes.Count - 1, previousNode);

        m_MeshRenderer.enabled = false;
        this.gameObject.transform.position = new Vector3(buildingA.GetDoorTile().transform.position.x
                                                        , buildingA.GetDoorTile().transform.position.y - 55f + 24f
                                                        , (buildingA.GetDoorTile().transform.position.y - 55f + 24 + 55f - 30 - 10000) * 0.00001f - 0.1f);
        CancelInvoke("BeginMove");
        Invoke("BeginMove", delay);
    }

    /// <summary>
    /// Walks into buildingA from where the agent is. Unlike the other overloads it does not move
    /// the sprite, so the first tween starts from the current position. When not moving it starts
    /// from m_LocatedTile, set by an earlier Step; FindAndGetPath returns without changes if that
    /// is null.
    /// </summary>
    protected void Goto(Building buildingA, float delay = 0f, bool running = false)
    {
        if (buildingA == null || buildingA.GetDoorTile() == null)
        {
            return;
        }

        m_Running = running;

        // 이동 중이면 일단 정지시킴.
        if (m_Moving == true)
        {
            // Mid-trip, the node the current tween is heading to becomes the new start, so the new
            // path begins where the agent was going.
            m_LocatedTile = m_MapManager.GetTile((uint)m_PathNodes[m_PathNodeIndex].x
                                               , (uint)m_PathNodes[m_PathNodeIndex].y);
        }

        FindAndGetPath(m_LocatedTile, buildingA.GetEntryTile());

        // 건물 안으로 도착
        iTween.Stop(this.gameObject);
        S_PathNode node = new S_PathNode();
        node.x = (int)buildingA.GetDoorTile().GetX();
        node.y = (int)buildingA.GetDoorTile().GetY();
        node.dir = eDirection.INVALID_DIR;
        m_PathNodes.Add(node);

        // 마지막 노드의 방향을 마지막 전에 있는 노드로 향하게 함.
        S_PathNode lastNode = m_PathNodes[m_PathNodes.Count - 2];
        lastNode.dir = m_MapManager.Vector2toDirection(new Vector2(m_PathNodes[m_PathNodes.Count - 1].x - m_PathNodes[m_PathNodes.Count - 2].x,
                                                 m_PathNodes[m_PathNodes.Count - 1].y - m_PathNodes[m_PathNodes.Count - 2].y));
        m_PathNodes.RemoveAt(m_PathNodes.Count - 2);
        m_PathNodes.Insert(m_PathNodes.Count - 1, lastNode);

        m_MeshRenderer.enabled = false;
        CancelInvoke("BeginMove");
        Invoke("BeginMove", delay);
    }
    
    /// <summary>
    /// Starts the trip: faces node 0's direction and tweens to node 1. iTween calls Step by name on
    /// this object when the tween ends.
    /// </summary>
    protected void BeginMove()
    {
        m_Moving = true;
        if (!Project2App.instance.mapManager.IsDeployMode())
        {
            m_MeshRenderer.enabled = true;
        }
        m_PathNodeIndex = 0;
        PlayAnimation("nWalk", m_PathNodes[m_PathNodeIndex].dir);

        Tile nextTile = m_MapManager.GetTile((uint)m_PathNodes[m_PathNodeIndex + 1].x
                                           , (uint)m_PathNodes[m_PathNodeIndex + 1].y);
        float tileX = nextTile.transform.position.x;
        float tileY = nextTile.transform.position.y - 55f + 24f;
        // 계단 타일에서 지게되는 깊이값 계산...
        // 위치고정 + 미세조절1 + 미세조절2 + 미세조절3
        float tileZ = (tileY + 55f - 30 - 10000) * 0.00001f - 0.1f;
        // Running agents use the fixed RUN_SPEED, others their own WALK_SPEED; iTween treats speed
        // as units per second, so leg time depends on tile distance.
        float moveSpeed;
        if (m_Running == true)
        {
            moveSpeed = RUN_SPEED;
        }
        else
        {
            moveSpeed = WALK_SPEED;
        }
        iTween.MoveTo(this.gameObject, iTween.Hash("x", tileX, "y", tileY, "z", tileZ, "speed", moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "Step"));
        m_PathNodeIndex++;
    }

    /// <summary>
    /// Subclass hook called from Step on arrival at the last node or on a forced stop, after the
    /// sprite is hidden and while m_Moving is still true.
    /// </summary>
    public abstract void ReachDestination();

    /// <summary>
    /// Called by iTween when a leg ends; m_PathNodeIndex here is the node just reached. Example
    /// with 4 nodes: arrivals at 1 and 2 start legs to 2 and 3; arrival at 3 meets Count - 1 and
    /// ends the trip.
    /// </summary>
    public virtual void Step()
    {
        m_LocatedTile = m_MapManager.GetTile((uint)m_PathNodes[m_PathNodeIndex].x
                                           , (uint)m_PathNodes[m_PathNodeIndex].y);
        m_LastNodePos.x = this.transform.position.x;
        m_LastNodePos.y = this.transform.position.y;

        if (m_PathNodeIndex >= m_PathNodes.Count - 1 || m_ForceReachDestination == true)
        {
            m_ForceReachDestination = false;
            m_MeshRenderer.enabled = false;
            ReachDestination();
            // Cleared only after ReachDestination returns, so a Goto(Building) called from it sees
            // m_Moving true and starts from the final node.
            m_Moving = false;
            return;
        }
        PlayAnimation("nWalk", m_PathNodes[m_PathNodeIndex].dir);

        Tile nextTile = m_MapManager.GetTile((uint)m_PathNodes[m_PathNodeIndex + 1].x
                                           , (uint)m_PathNodes[m_PathNodeIndex + 1].y);
        float tileX = nextTile.transform.position.x;
        float tileY = nextTile.transform.position.y - 55f + 24f;
        // 계단 타일에서 지게되는 깊이값 계산...
        // 위치고정 + 미세조절1 + 미세조절2 + 미세조절3
        float tileZ = (tileY + 55f - 30 - 10000) * 0.00001f - 0.1f;
        float moveSpeed;
        if (m_Running == true)
        {
            moveSpeed = RUN_SPEED;
        }
        else
        {
            moveSpeed = WALK_SPEED;
        }
        iTween.MoveTo(this.gameObject, iTween.Hash("x", tileX, "y", tileY, "z", tileZ, "speed", moveSpeed, "easetype", iTween.EaseType.linear, "oncomplete", "Step"));
        m_PathNodeIndex++;
    }

    /// <summary>
    /// Copies the entries of the map manager's path list into m_PathNodes, so the route is kept in
    /// this agent's own list. Null input returns before clearing; equal tiles give a one-node path
    /// without running A*.
    /// </summary>
    public void FindAndGetPath(Tile tileA, Tile tileB)
    {
        if (tileA == null || tileB == null)
        {
            return;
        }

        m_PathNodes.Clear();
        if (tileA == tileB)
        {
            S_PathNode node = new S_PathNode();
            node.x = (int)tileA.GetX();
            node.y = (int)tileA.GetY();
            m_PathNodes.Add(node);
        }
        else
        {
            m_MapManager.AStarFindPath((int)tileA.GetX(), (int)tileA.GetY(), (int)tileB.GetX(), (int)tileB.GetY(), true);
            m_MapManager.CalcuDirection();
            List<S_PathNode> pathNodes = m_MapManager.GetPathNodes();
            for (int i = 0; i < pathNodes.Count; ++i)
            {
                m_PathNodes.Add(pathNodes[i]);
            }
        }
    }

    // (name : 애니메이션 이름, dir : 바라보는 방향)
    public void PlayAnimation(string name, eDirection dir)
    {
        // Only the four diagonals have clips: left-facing ones reuse the right-facing clip with
        // the sprite flipped, e.g. DIR_SW plays name + "-BR" mirrored. Any other value, such as
        // INVALID_DIR, plays nothing and keeps the current clip and flip.
        switch (dir)
        {
            case eDirection.DIR_NE:
                m_Animator.Play(name + "-UR");
                m_Sprite.FlipX = false;
                break;
            case eDirection.DIR_SE:
                m_Animator.Play(name + "-BR");
                m_Sprite.FlipX = false;
                break;
            case eDirection.DIR_SW:
                m_Animator.Play(name + "-BR");
                m_Sprite.FlipX = true;
                break;
            case eDirection.DIR_NW:
                m_Animator.Play(name + "-UR");
                m_Sprite.FlipX = true;
                break;
        }
    }

    /// <summary>
    /// Sends the agent into the building's work loop. A null building reuses m_WorkingBuilding; if
    /// that is also null nothing else happens. The agent appears at working point 0, 55 units
    /// lower, walks to a random even stop, and WorkingStep2 then plays a work animation there.
    /// </summary>
    public virtual void StartWorking(Building building)
    {
        m_LocatedTile = null;
        if (building != null)
            m_WorkingBuilding = building;

        if (m_WorkingBuilding == null)
            return;
        Stop();

        m_WorkingPaths = m_WorkingBuilding.GetWorkingPath();
        if (!Project2App.instance.mapManager.IsDeployMode())
        {
            m_MeshRenderer.enabled = true;
        }

        transform.position = new Vector3(m_WorkingPaths[0].x, m_WorkingPaths[0].y - 55f, m_WorkingPaths[0].z);

        // Random.Range(1, 5) on ints gives 1 to 4, so the first stop is 2, 4, 6 or 8.
        m_WorkingNode = UnityEngine.Random.Range(1, WORKING_NODE_COUNT) * 2;

        // SetSpeedBased makes WALK_SPEED a speed rather than a duration.
        transform.DOMove(new Vector3(m_WorkingPaths[m_WorkingNode].x, m_WorkingPaths[m_WorkingNode].y - 55f, m_WorkingPaths[m_WorkingNode].z), WALK_SPEED, false).SetSpeedBased(true).SetEase(Ease.Linear).OnComplete(WorkingStep2);

        m_WorkingPathsNodeList.Clear();
        m_WorkingPathsNodeList.Add(m_WorkingNode);

        PlayAnimation("nWalk", CalcuDirection(0, m_WorkingNode));
    }

    /// <summary>
    /// Picks a new even stop and walks around the 1 to 8 loop to it in a random direction, one
    /// second per leg; if the pick equals the current stop it only replays a work animation.
    /// </summary>
    protected virtual void WorkingStep1()
    {
        int randomNode = UnityEngine.Random.Range(1, WORKING_NODE_COUNT) * 2;
        if (randomNode == m_WorkingNode)
        {
            WorkingStep2();
            return;
        }

        // 랜덤으로 왼쪽에서 가는지 오른 쪽에서 가는지 결정.
        int randomDirection = UnityEngine.Random.Range(0, 2);
        m_WorkingPathsNodeList.Clear();

        int tempNode = m_WorkingNode;
        // Example from 2 to 6: forward gives 3, 4, 5, 6; backward gives 1, 8, 7, 6. Forward wraps
        // 9 to 1 and backward wraps 0 to 8, so node 0 is never on the loop.
        if (randomDirection == 0)
        {
            do
            {
                int tempstep = tempNode + 1;
                if (tempstep >= (WORKING_NODE_COUNT * 2) - 1)
                {
                    tempstep = 1;
                }
                m_WorkingPathsNodeList.Add(tempstep);
                tempNode = tempstep;

            } while (tempNode != randomNode);
        }
        else
        {
            do
            {
                int tempstep = tempNode - 1;
                if (tempstep <= 0)
                {
                    tempstep = (WORKING_NODE_COUNT * 2) - 2;
                }
                m_WorkingPathsNodeList.Add(tempstep);
                tempNode = tempstep;
            } while (tempNode != randomNode);
        }

        m_WorkingSequence = DOTween.Sequence();
        // Each leg's OnComplete calls WorkingMovingStep to turn toward the next leg; the callback
        // after the last leg plays the work animation.
        for (int i = 0; i < m_WorkingPathsNodeList.Count; i++)
        {
            m_WorkingSequence.Append(
                transform.DOMove(new Vector3(m_WorkingPaths[m_WorkingPathsNodeList[i]].x, m_WorkingPaths[m_WorkingPathsNodeList[i]].y - 55f, m_WorkingPaths[m_WorkingPathsNodeList[i]].z), 1.0f, false).SetEase(Ease.Linear).OnComplete(WorkingMovingStep)
                );
        }
        m_WorkingSequence.AppendCallback(WorkingStep2);
        // Clearing the field when the sequence is killed means Stop sees null once it is gone.
        m_WorkingSequence.OnKill(() => { m_WorkingSequence = null; });
        m_WorkingSequence.Play();

        m_WorkingPathNodeIdex = 0;
        // The first leg's facing uses the old stop, so m_WorkingNode is moved to the destination
        // only afterwards.
        PlayAnimation("nWalk", CalcuDirection(m_WorkingNode, m_WorkingPathsNodeList[m_WorkingPathNodeIdex]));
        m_WorkingNode = m_WorkingPathsNodeList[m_WorkingPathsNodeList.Count - 1];
    }

    /// <summary>
    /// Faces the agent by stop: 2 NW, 4 SW, 6 SE, 8 NE, anything else NW, then plays a random name
    /// from m_WorkingAnimationNames; GetLength(0) as the exclusive upper bound keeps the index
    /// within the array.
    /// </summary>
    protected virtual void WorkingStep2()
    {
        eDirection dir = eDirection.DIR_NW;
        switch (m_WorkingNode)
        {
            case 2:
            dir = eDirection.DIR_NW;
                break;
            case 4:
            dir = eDirection.DIR_SW;
                break;
            case 6:
            dir = eDirection.DIR_SE;
                break;
            case 8:
            dir = eDirection.DIR_NE;
                break;
        }
        PlayAnimation(m_WorkingAnimationNames[UnityEngine.Random.Range(0, m_WorkingAnimationNames.GetLength(0))], dir);
    }

    /// <summary>
    /// Runs after each leg; with index i it turns from list[i] toward list[i+1]. Example list 3, 4,
    /// 5, 6: after the first leg it faces from 3 to 4. After the last leg it returns early, leaving
    /// the facing to WorkingStep2.
    /// </summary>
    private void WorkingMovingStep()
    {
        if (m_WorkingPathNodeIdex >= m_WorkingPathsNodeList.Count - 1)
            return;
        PlayAnimation("nWalk", CalcuDirection(m_WorkingPathsNodeList[m_WorkingPathNodeIdex], m_WorkingPathsNodeList[m_WorkingPathNodeIdex + 1]));
        m_WorkingPathNodeIdex++;
    }

    /// <summary>
    /// Picks a random start tile near a connected road, reading road data from the role system in
    /// manage mode and from the visited host otherwise. Returns null when no road is connected;
    /// otherwise GetTile's result for one of the four tiles at x or x-1 and y or y-1, each equally
    /// likely.
    /// </summary>
    public Tile FindRandomRoadTile()
    {
        // 현재 도로가 연결된 타일을 모음.
        List<S_RoadData> roadTiles = new List<S_RoadData>();
        Dictionary<int, S_RoadData> roadData = null;
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Manage)
        {
            roadData = Project2App.instance.roleSystem.GetRoleData().roadData;
        }
        else
        {
            roadData = Project2App.instance.m_VisitSystem.HostRoleData.roadData;
        }
        foreach (KeyValuePair<int, S_RoadData> entry in roadData)
        {
            if (entry.Value.roadConnect == true)
            {
                roadTiles.Add(entry.Value);
            }
        }
        // 경로가 하나도 없을 경우...
        if (roadTiles.Count == 0)
        {
            return null;
        }

        int roadIndex = UnityEngine.Random.Range(0, roadTiles.Count);
        S_RoadData roadTile = roadTiles[roadIndex];
        int randomTileIndex = UnityEngine.Random.Range(0, 4);
        Tile startTile = null;
        switch (randomTileIndex)
        {
            case 0:
                startTile = m_MapManager.GetTile((uint)roadTile.x, (uint)roadTile.y);
                break;
            case 1:
                startTile = m_MapManager.GetTile((uint)roadTile.x - 1, (uint)roadTile.y);
                break;
            case 2:
                startTile = m_MapManager.GetTile((uint)roadTile.x, (uint)roadTile.y - 1);
                break;
            case 3:
                startTile = m_MapManager.GetTile((uint)roadTile.x - 1, (uint)roadTile.y - 1);
                break;
        }
        return startTile;
    }

    /// <summary>
    /// Maps the step between two working points to a diagonal from the signs of dx and dy; e.g. dx
    /// 10, dy -5 gives DIR_SE. If either difference is zero it returns INVALID_DIR, which
    /// PlayAnimation ignores.
    /// </summary>
    protected eDirection CalcuDirection(int indexA, int indexB)
    {
        Vector2 dir;
        dir.x = m_WorkingPaths[indexB].x - m_WorkingPaths[indexA].x;
        dir.y = m_WorkingPaths[indexB].y - m_WorkingPaths[indexA].y;

        if (dir.x > 0 && dir.y > 0)
            return eDirection.DIR_NE;
        else if (dir.x < 0 && dir.y > 0)
            return eDirection.DIR_NW;
        else if (dir.x < 0 && dir.y < 0)
            return eDirection.DIR_SW;
        else if (dir.x > 0 && dir.y < 0)
            return eDirection.DIR_SE;
        
        return eDirection.INVALID_DIR;
    }

    /// <summary>
    /// True while a path trip is running; working moves do not set it.
    /// </summary>
    public bool IsMoveing()
    {
        return m_Moving;
    }
}
