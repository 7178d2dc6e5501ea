/*
 * Drives one compact citizen cell with a selection checkbox. Init binds the fields by
 * Transform.Find path under the cell object, hides the selection and debug parts and turns the
 * checkbox off; it must run before SetData. SetData shows the portrait, star frame, level,
 * assignment status icons and name from the citizen record and its template. It requires a
 * temp-data entry for the GUID but shows no stats. SetEmpty clears the identity fields and the
 * selection highlight.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;
using Robot;

public class cUI_CitizenList_MinSlot
{
	public tk2dUIItem m_Base;

	public GameObject m_MainContent;
	public tk2dSprite m_frame;
	public tk2dSprite m_CitizenIcon;
	public tk2dSprite m_StarIcon;
	/// <summary>
	/// Assignment icons: index 0 for barrack, 1 for bunker and 2 for production building. Init
	/// fills all three from StatusIcon0 to StatusIcon2.
	/// </summary>
	public tk2dSprite[] m_StatusIcon = new tk2dSprite[3];
	public TextMeshPro m_LVText;

	public tk2dTextMesh m_DebugGUIDText;

	public GameObject m_SelectContent;
	public tk2dUIToggleControl m_ToggleControlSelect;
	public TextMesh m_NameText;

	public S_CitizenData m_CitizenData;
	public int m_GUID;


	/// <summary>
	/// Every Find path must exist under GameObjectParent; a missing child makes GetComponent fail
	/// on null.
	/// </summary>
	public void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		m_frame = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Frame").GetComponent<tk2dSprite>();
		m_CitizenIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteIcon").GetComponent<tk2dSprite>();
		m_StarIcon = GameObjectParent.transform.Find("ButtonGraphic/MainContent/SpriteStar").GetComponent<tk2dSprite>();
		m_LVText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LvText").GetComponent<TextMeshPro>() ;

		for(int i = 0 ; i < 3  ; ++i)
		{
			m_StatusIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StatusContent/StatusIcon"+i).GetComponent<tk2dSprite>();
		}



		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
		m_DebugGUIDText.text = "GUID 0";

		m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
		m_SelectContent.SetActive(false);



        m_ToggleControlSelect           = GameObjectParent.transform.Find("ButtonGraphic/NameContent/CheckboxControlSelect").GetComponent<tk2dUIToggleControl>();
        // The checkbox starts unchecked. SetData and SetEmpty never change it, so its state
        // outlives the citizen shown.
        m_ToggleControlSelect.IsOn      = false;

        m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
        m_NameText.text = "一二三四五\n六七八九十";
	}

	public void SetData( S_CitizenData sData )
	{
		if( sData == null )
			return;
		
		// Identity is stored before the lookups. An early return below keeps the new GUID with the
		// previous visuals.
		m_GUID = sData.guid;
		m_CitizenData = sData;
		
		S_Citizen_Tmp citizenTemple = GameDataDB.CitizenDB.GetData( sData.tmpID );

        if( citizenTemple == null ) 
            return;
        
        S_TempCitizenData tempCitizenData = null;
				
        // The cell stops here unless the role data holds a temp entry for this GUID, even though
        // no temp values are shown.
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue( sData.guid , out tempCitizenData );

        if( tempCitizenData == null )
        {
            Debug.Log( "GUID: " + sData.guid + "S_TempCitizenData not Find!" );
            return ;
        }


        C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
        if( roleData == null ) return;
        
        // 頭像
        if( m_CitizenIcon.SetSprite( citizenTemple.ResID ) == false )
        {
			Debug.LogWarning( "Resources can't find! CitizenTempleteID: " + citizenTemple.GUID + ", ResID: " + citizenTemple.ResID );
		}

		// Frame
		string spriteName = "Frame1_Star" + citizenTemple.StarLV.ToString();
		// For example, StarLV 5 selects "Frame1_Star5" here and "Icon_Star5" below.
		m_frame.SetSprite( spriteName );

		// Icon
		spriteName = "Icon_Star" + citizenTemple.StarLV.ToString();
		m_StarIcon.SetSprite( spriteName );

		m_LVText.text = string.Format( "<sub>{0}</sub>{1}", GameDataDB.StrID(164), sData.normalLV );
        
		int barrackIndex = roleData.GetPosInBarrack( m_CitizenData.guid );

		// -1 marks no barrack position, no bunker and no production building. In that case all
		// icons stay hidden.
		if(m_CitizenData.bizGUID == -1 && m_CitizenData.bunkerGUID == -1&& barrackIndex == -1)
		{
			for(int i = 0 ; i < 3  ; ++i)
			{
				m_StatusIcon[i].gameObject.SetActive( false );
			}
		}
		else
		{
			// Icons are hidden first, so only the current assignments reappear when a cell is
			// reused.
			for(int i = 0 ; i < 3  ; ++i)
			{
				m_StatusIcon[i].gameObject.SetActive( false );
			}
			if(barrackIndex != -1)
				m_StatusIcon[0].gameObject.SetActive( true );
			if(m_CitizenData.bunkerGUID != -1)
				m_StatusIcon[1].gameObject.SetActive( true );
			if(m_CitizenData.bizGUID != -1)
			{
				// Gold-type buildings get the gold icon and every other type gets the soul icon.
				// FindBuilding must return a building for bizGUID.
				if( Project2App.instance.mapManager.FindBuilding( m_CitizenData.bizGUID ).m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
					m_StatusIcon[2].SetSprite( "Icon_GoldProductionStatus"  );
				else
					m_StatusIcon[2].SetSprite( "Icon_SoulProductionStatus"  );
				m_StatusIcon[2].gameObject.SetActive( true );
			}
		}


		m_DebugGUIDText.text = "";
		m_DebugGUIDText.gameObject.SetActive(false);

        // The citizen's name is wrapped by TextMeshHelper.WarpWord with a limit of 10.
        m_NameText.text = TextMeshHelper.WarpWord(GUICitizenListNew_Full.GetCitizenName( sData.nameID ) , 10);
	}


	/// <summary>
	/// Clears only the identity and the selection highlight. Sprites, texts, status icons and the
	/// checkbox keep their last values.
	/// </summary>
	public void SetEmpty()
	{
		m_GUID = -1;
		m_CitizenData = null;
		m_SelectContent.SetActive(false);
	}
}
