/*
 * Runs a visiting player's avatar on the map: it walks between random road tiles, idles, shows a
 * name and portrait panel above its head, and leaves through the teleport point when a lifetime
 * timer runs out. Init resolves the display name from parallel open-ID and name lists, builds the
 * panel, and then either starts walking where it stands or enters from the teleport.
 * ReachDestination branches on m_State: ordinary walks and click responses lead to StartIdle,
 * which schedules the next walk, while the Exiting state asks the agent manager to destroy the
 * tourist. Clicking the avatar sets a forced-arrival flag and reveals a visit button that requests
 * a visit to that player.
 */
using UnityEngine;
using Robot;

public class PlayerTourist : Agent
{
    /// <summary>
    /// Lifetime in seconds before Exit is invoked, counted from m_InitTime.
    /// </summary>
    public const int EXIST_TIME = 300;
    
    private ENUM_PlayerTouristState m_State;
    public ENUM_PlayerTouristState State
    {
        get
        {
            return m_State;
        }
    }

    private string m_OpenID;
    public string OpenID
    {
        get
        {
            return m_OpenID;
        }
    }

    private string m_PlayerName;
    public string PlayerName
    {
        get
        {
            return m_PlayerName;
        }
    }

    private GameObject m_PlayerTouristInfoPanel;
    private TextMesh m_PlayerTouristNameText;
    private BoxCollider m_PlayerTouristPhotoCollider;
    public BoxCollider PlayerTouristPhotoCollider
    {
        get
        {
            return m_PlayerTouristPhotoCollider;
        }
    }
    private UserHeadPicture m_PlayerTouristPhoto;
    public tk2dUIItem m_PlayerTouristVisitButton;
    private BoxCollider m_PlayerTouristVisitButtonCollider;
    public BoxCollider PlayerTouristVisitButtonCollider
    {
        get
        {
            return m_PlayerTouristVisitButtonCollider;
        }
    }

    /// <summary>
    /// Holds Time.time from Init; each StartIdle shifts it forward 5 seconds so the Exit timer can
    /// be rebuilt after CancelInvoke.
    /// </summary>
    private float m_InitTime;

    public void Init(int guid, bool onMap, string openID)
    {
        base.Init(guid);

        m_OpenID = openID;
        
        // PlayerTouristOpenIDs and PlayerTouristNames are read as parallel lists and the first
        // matching index wins; with no match, m_PlayerName keeps its previous value, which is null
        // for a new tourist.
        for (int i = 0; i < Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs.Count; i++)
        {
            if (Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristOpenIDs[i] == openID)
            {
                m_PlayerName = Project2App.instance.m_GameDataManager.m_GameSystemData.PlayerTouristNames[i];
                break;
            }
        }

        GameObject playerTouristInfoPanelAsset = Singleton<PrefabManager>.instance.Load("Prefabs/Agent/PlayerTouristInfoPanel");
        m_PlayerTouristInfoPanel = GameObject.Instantiate(playerTouristInfoPanelAsset);
        m_PlayerTouristInfoPanel.transform.parent = transform.Find("AP_HeadUp");
        m_PlayerTouristInfoPanel.transform.localPosition = new Vector3(0, 0, -50);
        m_PlayerTouristInfoPanel.SetActive(true);
        m_PlayerTouristInfoPanel.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickPlayerTourist;
        m_PlayerTouristPhotoCollider = m_PlayerTouristInfoPanel.GetComponent<BoxCollider>();

        m_PlayerTouristNameText = m_PlayerTouristInfoPanel.transform.Find("PlayerTouristNameText").GetComponent<TextMesh>();
        m_PlayerTouristNameText.text = m_PlayerName;
        m_PlayerTouristNameText.GetComponent<MitOutlineText>().UpdateFont();

        m_PlayerTouristPhoto = m_PlayerTouristInfoPanel.transform.Find("PlayerTouristPhoto/UserHeadPicture").GetComponent<UserHeadPicture>();
        m_PlayerTouristPhoto.SetFacebookID(WelriNia.GetRealOpenID(m_OpenID));

        m_PlayerTouristVisitButton = m_PlayerTouristInfoPanel.transform.Find("PlayerTouristVisitButtonBackground/PlayerTouristVisitButton").GetComponent<tk2dUIItem>();
        // The visit button starts hidden; OnClickPlayerTourist reveals it and StartTakeWalk hides
        // it again.
        m_PlayerTouristVisitButton.transform.parent.gameObject.SetActive(false);
        m_PlayerTouristVisitButton.OnClickUIItem += OnClickPlayerTouristVisitButton;
        m_PlayerTouristVisitButtonCollider = m_PlayerTouristVisitButton.GetComponent<BoxCollider>();

        m_State = ENUM_PlayerTouristState.ENUM_PlayerTouristState_None;
        if (onMap)
        {
            StartTakeWalk();
        }
        else
        {
            Enter();
        }

        m_InitTime = Time.time;
        // Exit fires 300 seconds after Init unless a CancelInvoke clears it; StartIdle schedules
        // it again.
        Invoke("Exit", EXIST_TIME);
    }

    public override void Hide()
    {
        // The head-up panel is its own instance parented under AP_HeadUp, so it has to be toggled
        // here alongside the base visibility change.
        m_PlayerTouristInfoPanel.SetActive(false);

        base.Hide();
    }

    public override void Show()
    {
        m_PlayerTouristInfoPanel.SetActive(true);

        base.Show();
    }

    private void Enter()
    {
        m_MeshRenderer.enabled = true;

        Tile randomTile = FindRandomRoadTile();
        Goto(m_MapManager.Teleport, randomTile, 0, false);
    }

    public void Exit()
    {
        m_State = ENUM_PlayerTouristState.ENUM_PlayerTouristState_Exiting;

        // Drops the pending StartTakeWalk and Exit invokes and halts any iTween on this object, so
        // none of them fires again during the walk out.
        CancelInvoke();
        iTween.Stop(gameObject);

        Goto(m_MapManager.Teleport, 0, false);
    }

    public override void ReachDestination()
    {
        // None and Responing both end in StartIdle; Exiting means the tourist has reached the
        // teleport, so it is destroyed by guid.
        switch (m_State)
        {
            case ENUM_PlayerTouristState.ENUM_PlayerTouristState_None:
                 {
                    StartIdle();
                }
                break;
            case ENUM_PlayerTouristState.ENUM_PlayerTouristState_Responing:
                 {
                    StartIdle();
                }
                break;
            case ENUM_PlayerTouristState.ENUM_PlayerTouristState_Exiting:
                 {
                    m_AgentManager.DestroyPlayerTourist(m_GUID);
                }
                break;
        }
    }

    public void StartTakeWalk()
    {
        m_PlayerTouristVisitButton.transform.parent.gameObject.SetActive(false);
        m_State = ENUM_PlayerTouristState.ENUM_PlayerTouristState_None;
        m_MeshRenderer.enabled = true;

        // A tourist already placed on a tile starts from there; a tourist with no tile starts from
        // a random road tile.
        Tile startTile = null;
        if (m_LocatedTile == null)
        {
            startTile = FindRandomRoadTile();
        }
        else
        {
            startTile = m_LocatedTile;
        }

        Tile endTile = FindRandomRoadTile();

        // With no road tile available, nothing new is scheduled, and only an Exit that is already
        // pending remains.
        if (startTile == null || endTile == null)
        {
            return;
        }

        // If the start and end tiles are the same there is no path, so the tourist idles right
        // away.
        if (startTile != endTile)
        {
            Goto(startTile, endTile, 0, false);
        }
        else
        {
            StartIdle();
        }
    }

    public void StartIdle()
    {
        m_MeshRenderer.enabled = true;

        // Faces the direction of the second-to-last path node, or south-west when the path has
        // fewer than two nodes.
        if (m_PathNodes.Count < 2)
        {
            PlayAnimation("nIdle", eDirection.DIR_SW);
        }
        else
        {
            PlayAnimation("nIdle", m_PathNodes[m_PathNodes.Count - 2].dir);
        }

        // CancelInvoke also drops the pending Exit, which is why Exit is scheduled again below.
        CancelInvoke();
        Invoke("StartTakeWalk", 5);

        // Example: Init at t=0 and idle at t=100 make m_InitTime 5, so Exit is due in
        // 300-(100-5)=205 seconds, at t=305; each idle adds 5 seconds to the stay.
        m_InitTime += 5;
        Invoke("Exit", EXIST_TIME - (Time.time - m_InitTime));
    }

    public void OnClickPlayerTourist(tk2dUIItem clickedUIItem)
    {
        // Acts only while the button is hidden: it sets m_ForceReachDestination and the Responing
        // state so that arrival leads to StartIdle, whose StartTakeWalk 5 seconds later hides the
        // button again.
        if (!m_PlayerTouristVisitButton.transform.parent.gameObject.activeInHierarchy)
        {
            m_ForceReachDestination = true;
            m_State = ENUM_PlayerTouristState.ENUM_PlayerTouristState_Responing;

            m_PlayerTouristVisitButton.transform.parent.gameObject.SetActive(true);
        }
    }

    public void OnClickPlayerTouristVisitButton(tk2dUIItem clickedUIItem)
    {
        // Requests a visit to this tourist's player using the stored open ID, with -1 passed as
        // the first argument.
        JsonSlot_Farm.VisitSomeone(-1, m_OpenID);
    }
}
