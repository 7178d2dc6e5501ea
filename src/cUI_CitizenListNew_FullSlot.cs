/*
 * Drives one citizen cell in the full citizen list. This plain class does not derive from
 * MonoBehaviour. Init binds every field by Transform.Find path under the cell object and sets up a
 * looping flare rotation tween, and it must run before SetData or SetEmpty. SetData fills the
 * portrait, star frame, level, assignment status icons, stats with quality sprites, lock, name and
 * flare from the citizen record, its template and the per-GUID temp data. SetEmpty clears the
 * identity fields, the selection and the new and flare markers.
 */
using UnityEngine;
using Holoville.HOTween;
using TMPro;
using Robot;



public class cUI_CitizenListNew_FullSlot
{


    /// <summary>
    /// HOTween id for the flare rotation, built in Init from the cell and flare object names.
    /// SetData pauses and restarts the tween by this id.
    /// </summary>
    public string m_RotateAniName;
	public tk2dUIItem m_Base;

	public GameObject m_MainContent;
	public tk2dSprite m_frame;
	public tk2dSprite m_CitizenIcon;
	public tk2dSprite m_StarIcon;
    public TextMeshPro m_LVText;
	public tk2dSprite m_NewSprite;
	public tk2dTextMesh m_DebugGUIDText;
	public tk2dSlicedSprite m_LockIcon;


	public GameObject m_SelectContent; 

	// Barrack状態
	public GameObject m_StatusContent;
	/// <summary>
	/// Assignment icons: index 0 for barrack, 1 for bunker and 2 for production building.
	/// </summary>
	public tk2dSprite[] m_StatusIcon = new tk2dSprite[3];

	// 状態
	public TextMesh m_HPText;
	public TextMesh m_NameText;
	
	public TextMesh m_AttackText;
	public TextMesh m_DefenseText;
	public TextMesh m_FoodText;
	public TextMesh m_EntertainmentText;

	public tk2dSprite m_HPQuilitySprite;
	public tk2dSprite m_AttackQuilitySprite;
	public tk2dSprite m_DefenseQuilitySprite;
	public tk2dSprite m_FoodQuilitySprite;
	public tk2dSprite m_EntertainmentQuilitySprite;


	public GameObject m_FlareContent; 
    public tk2dSprite m_BlueFlareSprite; 
    public tk2dSprite m_YellowFlareSprite;

	public S_CitizenData m_CitizenData;
	/// <summary>
	/// Citizen GUID shown by the cell; SetEmpty sets it to -1.
	/// </summary>
	public int m_GUID;

    private Quaternion m_FlareOriLocalRotation;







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
			// Children are expected to be named StatusIcon0 to StatusIcon2, matching the array
			// size.
			m_StatusIcon[i] = GameObjectParent.transform.Find("ButtonGraphic/MainContent/StatusContent/StatusIcon"+i).GetComponent<tk2dSprite>();
		}
		m_NewSprite = GameObjectParent.transform.Find("ButtonGraphic/MainContent/NewSprite").GetComponent<tk2dSprite>();
		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/TextDebugGUID").GetComponent<tk2dTextMesh>();
		m_DebugGUIDText.text = "GUID 0";

		m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
		m_SelectContent.SetActive(false);

		m_StatusContent = GameObjectParent.transform.Find("ButtonGraphic/StatusContent").gameObject;


		m_HPText = m_StatusContent.transform.Find("HPBGSprite/HPText").GetComponent<TextMesh>();;
		m_HPText.text = "0";
		m_HPQuilitySprite = m_StatusContent.transform.Find("HPBGSprite/QuilitySprite").GetComponent<tk2dSprite>();


		m_AttackText = m_StatusContent.transform.Find("AttackBGSprite/AttackText").GetComponent<TextMesh>();;
		m_AttackText.text = "0";
		m_AttackQuilitySprite = m_StatusContent.transform.Find("AttackBGSprite/QuilitySprite").GetComponent<tk2dSprite>();


		m_DefenseText = m_StatusContent.transform.Find("DefenseBGSprite/DefenseText").GetComponent<TextMesh>();;
		m_DefenseText.text = "0";
		m_DefenseQuilitySprite = m_StatusContent.transform.Find("DefenseBGSprite/QuilitySprite").GetComponent<tk2dSprite>();

		m_FoodText = m_StatusContent.transform.Find("FoodBGSprite/FoodText").GetComponent<TextMesh>();;
		m_FoodText.text = "0";
		m_FoodQuilitySprite = m_StatusContent.transform.Find("FoodBGSprite/QuilitySprite").GetComponent<tk2dSprite>();

		m_EntertainmentText = m_StatusContent.transform.Find("EntertainmentBGSprite/EntertainmentText").GetComponent<TextMesh>();;
		m_EntertainmentText.text = "0";
		m_EntertainmentQuilitySprite = m_StatusContent.transform.Find("EntertainmentBGSprite/QuilitySprite").GetComponent<tk2dSprite>();

		m_LockIcon = GameObjectParent.transform.Find("ButtonGraphic/NameContent/LockSprite").GetComponent<tk2dSlicedSprite>();
		m_LockIcon.gameObject.SetActive(false); 

		m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
		m_NameText.text = "一二三四五\n六七八九十";

		// Flare
		m_FlareContent = GameObjectParent.transform.Find("ButtonGraphic/FlareContent").gameObject;
        // The starting flare rotation is captured before any tween changes it, and the rotation
        // target is built from it.
        m_FlareOriLocalRotation  = m_FlareContent.transform.localRotation; 

		m_YellowFlareSprite = m_FlareContent.transform.Find("YellowFlareSprite").GetComponent<tk2dSprite>(); 

		m_BlueFlareSprite = m_FlareContent.transform.Find("BlueFlareSprite").GetComponent<tk2dSprite>();


        m_RotateAniName      =  m_Base.name + "+" + m_FlareContent.name;

        //旋轉 
        Quaternion toRotation = new Quaternion(m_FlareOriLocalRotation.x, m_FlareOriLocalRotation.y, m_FlareOriLocalRotation.z + 180, m_FlareOriLocalRotation.w);
        // The rotation is registered under m_RotateAniName and paused at once. It runs only when
        // SetData restarts it.
        SpriteHelper.RotateToYoyo(m_FlareContent.transform, toRotation, 1f, 0, m_RotateAniName);
        HOTween.Pause(m_RotateAniName);
	}


	public void SetData( S_CitizenData sData )
	{
		if( sData == null )
			return;
		
		// m_GUID and m_CitizenData are set before the lookups. An early return below leaves them
		// on sData while the visuals still show the previous citizen.
		m_GUID = sData.guid;
		m_CitizenData = sData;
		
       
		S_Citizen_Tmp citizenTemple = GameDataDB.CitizenDB.GetData( sData.tmpID );
        if( citizenTemple == null ) return;
        

        S_TempCitizenData tempCitizenData = null;
       
				
        // TryGetValue leaves tempCitizenData null when the GUID has no temp entry, and the method
        // then stops.
        Project2App.instance.roleSystem.GetRoleData().tempCitizenData.TryGetValue(sData.guid, out tempCitizenData);

        if(tempCitizenData == null)
        {
            Debug.Log("GUID: " + sData.guid + "S_TempCitizenData not Find!");
            return ;
        }

		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
		if(roleData == null)return;
        





		// 頭像
		if( m_CitizenIcon.SetSprite( citizenTemple.ResID ) == false )
        {
			Debug.LogWarning( "Resources can't find! CitizenTempleteID: " + citizenTemple.GUID + ", ResID: " + citizenTemple.ResID );
		}


        // Frame
		string spriteName = "Frame1_Star" + citizenTemple.StarLV.ToString();
		// For example, a template with StarLV 3 selects "Frame1_Star3" here and "Icon_Star3"
		// below.
		m_frame.SetSprite( spriteName );


		// Icon
		spriteName = "Icon_Star" + citizenTemple.StarLV.ToString();
		m_StarIcon.SetSprite( spriteName );

		m_LVText.text = string.Format( "<sub>{0}</sub>{1}", GameDataDB.StrID(164), sData.normalLV );


		int barrackIndex = roleData.GetPosInBarrack(m_CitizenData.guid);

		// -1 means not assigned for bizGUID, bunkerGUID and the barrack position. With all three
		// at -1 every status icon is hidden.
		if(m_CitizenData.bizGUID == -1 && m_CitizenData.bunkerGUID == -1&& barrackIndex == -1)
		{
			for(int i = 0 ; i < 3  ; ++i)
			{
				m_StatusIcon[i].gameObject.SetActive( false );
			}
		}
		else
		{
			// Icons are all hidden first, so only the current assignments are shown again on a
			// reused cell.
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
				// The production icon depends on the assigned building's type: gold buildings use
				// the gold icon and all other types use the soul icon. FindBuilding must return a
				// building for this GUID.
				if( Project2App.instance.mapManager.FindBuilding(m_CitizenData.bizGUID).m_BuildingTemplete.Type == ENUM_UnitType.ENUM_UnitType_Gold)
					m_StatusIcon[2].SetSprite( "Icon_GoldProductionStatus"  );
				else
					m_StatusIcon[2].SetSprite( "Icon_SoulProductionStatus"  );
				m_StatusIcon[2].gameObject.SetActive( true );
			}
		}


		// New
		m_NewSprite.gameObject.SetActive(false);
		if( Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewSummonCitizen( sData.guid ) )
		{
		   m_NewSprite.gameObject.SetActive(true);
		}


		m_DebugGUIDText.text = "";
		m_DebugGUIDText.gameObject.SetActive(false);

		

		// HP
		if(tempCitizenData.citizenAttr.final.maxHP <= 0.0f)
		{
			m_HPText.text = "--";
			m_HPQuilitySprite.gameObject.SetActive(false);
		}
		else
		{
			// A value of 0 or below shows "--" and hides the quality sprite. Otherwise the N0
			// format rounds to a whole number with group separators, for example 1234.6 shows as
			// 1,235 in an English culture.
			m_HPText.text = string.Format("{0:N0}", tempCitizenData.citizenAttr.final.maxHP);
			m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName( m_CitizenData.quility_MaxHP ));
			m_HPQuilitySprite.gameObject.SetActive(true);
		}

		// Attack

		m_AttackText.text = GUICitizenListNew_Full.GetCitizenAttackDPSString(m_GUID);
		if( GUICitizenListNew_Full.GetCitizenAttackDPS(m_GUID) > 0)
		{
			m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName( m_CitizenData.quility_Attack ));
			m_AttackQuilitySprite.gameObject.SetActive(true);
		}
		else
		{
			m_AttackQuilitySprite.gameObject.SetActive(false);
		}

		// Defense
		if(tempCitizenData.citizenAttr.final.defense <= 0.0f)
		{
			m_DefenseText.text = "--"; 
			m_DefenseQuilitySprite.gameObject.SetActive(false);
		}
		else
		{
			m_DefenseText.text = string.Format("{0:N0}", tempCitizenData.citizenAttr.final.defense);
			m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName( m_CitizenData.quility_Defense ));
			m_DefenseQuilitySprite.gameObject.SetActive(true);
		}

		// Food
		m_FoodText.text = WelriNia.ConvertProduceAbility(tempCitizenData.citizenAttr.final.gold);
		m_FoodQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName( m_CitizenData.quility_Gold ));

		// Entertainment
		m_EntertainmentText.text = WelriNia.ConvertProduceAbility(tempCitizenData.citizenAttr.final.sp);
		m_EntertainmentQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName( m_CitizenData.quility_SP ));

	  
		// All five stat texts are reset to the shared color before the current sort type picks one
		// to recolor.
		SetStatusTextOribinalColor();
		Color newColor = WelriNia.ConvertRGBToColor(191, 205, 219);
		switch(Singleton<GUICitizenListNew_Full>.instance.m_AttributeSort.sortType)
		{
			case ENUM_CitizenListNewAttributeSortType.HP:
				m_HPText.color = newColor;
				break;
			case ENUM_CitizenListNewAttributeSortType.Attack:
				m_AttackText.color = newColor;
				break;
			case ENUM_CitizenListNewAttributeSortType.Defense:
				m_DefenseText.color = newColor;
				break;
			case ENUM_CitizenListNewAttributeSortType.Gold:
				m_FoodText.color = newColor;
				break;
			case ENUM_CitizenListNewAttributeSortType.Soul:
				m_EntertainmentText.color = newColor;
				break;
		}

        m_LockIcon.gameObject.SetActive(sData.optionFlag.StuffLock);  
     	// The citizen's name is wrapped by TextMeshHelper.WarpWord with a limit of 10.
     	m_NameText.text = TextMeshHelper.WarpWord(GUICitizenListNew_Full.GetCitizenName( sData.nameID)  , 10);

        m_YellowFlareSprite.gameObject.SetActive(false);
        m_BlueFlareSprite.gameObject.SetActive(false);
        // Flares and the tween are reset first, so a reused cell only animates when the check
        // below passes.
        HOTween.Pause(m_RotateAniName);


        if( Project2App.instance.m_GameDataManager.m_GameSystemData.IsInNewSummonCitizen( sData.guid ) )
        {
            // Only new summons with StarLV 4 or more get the yellow flare and the running
            // rotation.
            if( citizenTemple.StarLV >= 4 )
            {
                m_YellowFlareSprite.gameObject.SetActive(true);
                HOTween.Restart(m_RotateAniName);
            }
        }
	}

	public void SetStatusTextOribinalColor()
	{
		Color newColor = WelriNia.ConvertRGBToColor(191, 205, 219);
		m_HPText.color = newColor;
		m_AttackText.color = newColor;
		m_DefenseText.color = newColor;
		m_FoodText.color = newColor;
		m_EntertainmentText.color = newColor;
	}
	

	/// <summary>
	/// Clears the identity and the selection, new and flare markers. Icons, stats, name and the
	/// flare tween are left as they were.
	/// </summary>
	public void SetEmpty()
	{
		m_GUID = -1;
		m_CitizenData = null;
		m_SelectContent.SetActive(false);
		m_NewSprite.gameObject.SetActive(false);
        m_YellowFlareSprite.gameObject.SetActive(false);
        m_BlueFlareSprite.gameObject.SetActive(false);
	}

}
