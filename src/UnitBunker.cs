/*
 * A building that gets a radius indicator scaled to its maximum attack range when its template's
 * skill exists in SkillDB. Selecting the building activates the indicator, and deselecting it
 * deactivates the indicator.
 */
using UnityEngine;

public class UnitBunker : Building
{
	//遠距建築的感應範圍
	private GameObject m_SkillRangeCollider;
    public GameObject SkillRangeCollider
    {
        get { return m_SkillRangeCollider; }
    }
	public override void Init(int guid, Tile tile, bool isNew)
	{
		base.Init(guid, tile, isNew);
        if (GameDataDB.SkillDB.GetData(m_BuildingTemplete.SkillID_N) != null)
        {
            m_SkillRangeCollider = Singleton<PrefabManager>.instance.Instantiate("Prefabs/Selector/RadiusIndicator");	//提示觸發範圍
            //建物加上 SkillRangeCollider 陷饼燃頁
            m_SkillRangeCollider.transform.parent = gameObject.transform;
            m_SkillRangeCollider.name = "SkillRangeCollider";
            Vector3 posy = gameObject.transform.position;
            posy.y += 48f;  // 顯示高度
            m_SkillRangeCollider.transform.position = posy;
            // The scale is AttackRangeMax divided by 8, so a range of 40 gives a scale of 5.
            m_SkillRangeCollider.transform.localScale = new Vector3(m_BuildingTemplete.Attr.AttackRangeMax / 8f, m_BuildingTemplete.Attr.AttackRangeMax / 8f, 1);	//放大比例
            // In normal mode the indicator starts inactive; in other modes it starts active with
            // its renderer off.
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Normal)
            {
                m_SkillRangeCollider.SetActive(false);
            }
            else
            {
                m_SkillRangeCollider.SetActive(true);
                m_SkillRangeCollider.GetComponent<Renderer>().enabled = false;	//預設不顯示        
            }
        }		
	}
	public override void OnSelect()
	{
		base.OnSelect();
        // The field stays null when the template's skill was not found, which is why this method
        // and DeSelect check it.
        if (m_SkillRangeCollider != null)
        {
            m_SkillRangeCollider.SetActive(true);
        }
	}

	public override bool DeSelect()
	{
		bool result = base.DeSelect();

        if (m_SkillRangeCollider != null)
        {
            m_SkillRangeCollider.SetActive(false);
        }
		return result;
	}
}
