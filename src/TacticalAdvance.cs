/*
 * Places a portal on a chosen road tile. In live play, Update waits for a left-button release over
 * a qualifying road. CastTactical records a replay key when live, calls PortalOut and schedules
 * SetPortal 0.2 s later. SetPortal sets the portal at the tile's coordinates, plays a sound and
 * destroys this object.
 */
using UnityEngine;
using Robot;

public class TacticalAdvance : MonoBehaviour {

    private bool m_IsCasted;
    private Tile m_RoadTile;

	// Use this for initialization
	void Start () {
		
	}

    public void Init()
    {
        m_IsCasted = false;
        m_RoadTile = null;
    }

    // Update is called once per frame
    void Update()
    {
        // m_IsCasted and m_RoadTile together block input from the moment of casting until this
        // object is destroyed; replay mode never reads the mouse here.
        if (!Project2App.instance.combatManager.IsReplayMode && !m_IsCasted && m_RoadTile == null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (GUIHUDFight.instance.IsMouseOnUI())
                {
                    GUIHUDFight.instance.CancelAdvanceTacticalCast();
                    // A press on the HUD cancels the tactical and destroys this object at once.
                    Object.Destroy(this.gameObject);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (GUIHUDFight.instance.IsMouseOnBarrackUI())
                {
                    return;
                }

                Tile roadTile = IsCursorOnValidRoad();
                if (roadTile != null)
                {
                    CastTactical(roadTile);
                }
            }
        }
    }

    public void CastTactical(Tile roadTile)
    {
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            ReplayKeyData replayData = new ReplayKeyData();
            // The time is recorded relative to combat start, and the tile is identified by its
            // index.
            replayData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            replayData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DoTacticalAdvance;
            replayData.guid = (int)roadTile.GetIndex();
            Project2App.instance.combatManager.AddReplayKeyData(replayData);
        }

        m_RoadTile = roadTile;
        Project2App.instance.combatManager.PortalOut();
        // m_RoadTile must stay set until SetPortal runs, because SetPortal reads its X and Y
        // before clearing it.
        Invoke("SetPortal", 0.2f);

        Project2App.instance.combatManager.EndCastTactical(true);
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            GUIHUDFight.instance.SetAdvanceTacticalCasting();
        }
        m_IsCasted = true;
    }

    void SetPortal()
    {
        Project2App.instance.combatManager.SetPortal((int)m_RoadTile.GetX(), (int)m_RoadTile.GetY());
        m_RoadTile = null;

        Project2App.PlaySoundEffectOneShotByGUID(20212);
        OnTacticalEnd();
    }

    void OnTacticalEnd()
    {
        Object.Destroy(this.gameObject);
    }

    Tile IsCursorOnValidRoad()
    {
        Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Collider2D hitCollider = Physics2D.OverlapPoint(new Vector2(mouseWorldPos.x, mouseWorldPos.y), 1 << LayerMask.NameToLayer("BaseTile"));
        if (hitCollider != null)
        {
            //touch on road
            Tile tile = hitCollider.gameObject.GetComponent<Tile>().GetMainPartTile();
            if (tile != null && tile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
            {
				Tile roadTile = hitCollider.gameObject.GetComponent<Tile> ().GetMainPartTile ();
                // Returns the tile only when its main-part tile is a road and IsRoadOccupied is
                // true; anything else yields null.
                if (roadTile.IsRoadOccupied())
                    return roadTile;
            }
        }
        return null;
    }
}
