/*
 * A 2x2 map unit. In combat mode it gets a hidden radius indicator, and the indicator's polygon
 * points are scaled by its size. In road edit mode, selecting the trap enables the HUD storage
 * button and deselecting it disables the button.
 */
using UnityEngine;

public class Trap : Unit
{
    //遠距建築的感應範圍
    public Vector2[] m_SelfRangeColliderPoints; //所有頂點座標
    public GameObject m_SelfRangeCollider;      //範圍物件

    private AITrap m_AI;
    /////////////////////////////////////////////////////////////////////////////
    //Public 

    public AITrap AI
    {
        get
        {
            return m_AI;
        }
        set
        {
            m_AI = value;
        }
    }
    /////////////////////////////////////////////////////////////////////////////
    //Public Method
    public void Init(int guid, Tile tile)
    {
        m_Animator = GetComponent<tk2dSpriteAnimator>();
        // Flash later builds its fog prefab path from these sizes, so for a trap the path ends in
        // 2x2.
        m_SizeX = 2;// 陷阱的大小(2x2)
        m_SizeY = 2;
        base.Init(tile);
        if( Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat )
        {
            m_SelfRangeCollider = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/RadiusIndicator");//提示觸發範圍
            // The indicator is tagged like a defending building and parented so that it moves with
            // the trap.
            m_SelfRangeCollider.tag = "DefenseSideBuilding";
            m_SelfRangeCollider.transform.parent = gameObject.transform;
            Vector3 posy = gameObject.transform.position;
            posy.y += 48f;// 顯示高度
            m_SelfRangeCollider.transform.position = posy;
            // The indicator is active but not drawn.
            m_SelfRangeCollider.GetComponent<Renderer>().enabled = false;  //預設不顯示
            m_SelfRangeCollider.transform.localScale = new Vector3(0.225f, 0.225f, 1); //放大比例
            m_SelfRangeCollider.SetActive(true);
            PolygonCollider2D pc2C_v = m_SelfRangeCollider.GetComponent<PolygonCollider2D>();
            m_SelfRangeColliderPoints = pc2C_v.points;
            //計算實際座標
            for (int i_v = 0; i_v < pc2C_v.GetTotalPointCount(); i_v++)
            {
                // Each point is multiplied by the 0.225 scale, so a point at (100, 40) is stored
                // as (22.5, 9).
                m_SelfRangeColliderPoints[i_v].x *= m_SelfRangeCollider.transform.localScale.x;
                m_SelfRangeColliderPoints[i_v].y *= m_SelfRangeCollider.transform.localScale.y;
            }
        }
    }
    public override void OnSelect()
    {
        base.OnSelect();
        //顯示出撿起功能
        if (Project2App.instance.mapManager.RoadEditMode)
        {			
            GUIHUD.instance.m_RCStorageButtonDisableMask.SetActive(false);
            GUIHUD.instance.m_RCStorageButton.enabled = true;//啟動按鈕
        }
    }
    public virtual bool DeSelect()
    {
        base.DeSelect();
        // Besides the base reset, this clears the selected flag on the tile the trap stands on.
        m_LocatedTile.IsOnSelect = false;
        //消失撿起功能
        if (Project2App.instance.mapManager.RoadEditMode)
        {
            GUIHUD.instance.m_RCStorageButtonDisableMask.SetActive(true);
            GUIHUD.instance.m_RCStorageButton.enabled = false;//停止按鈕
        }

        return true;
    }
}
