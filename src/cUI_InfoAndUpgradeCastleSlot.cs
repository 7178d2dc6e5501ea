/*
 * Fills a castle info card with either a unit template or a citizen template. SetUnitData and
 * SetCitizenData each store their own template, clear the other field and show only their own
 * content group. Init must run first: it binds the children and records the card's background
 * size, which SetUnitData uses to shrink oversized unit sprites. For units, the card also reads
 * the castle's current level from role data and shows how many more of this unit the next castle
 * level allows.
 */
using UnityEngine;
using TMPro;

public class cUI_InfoAndUpgradeCastleSlot
{
	public tk2dUIItem m_Base;

	public TextMesh m_NameText;

	public tk2dTextMesh m_LVTitleText;
	public tk2dTextMesh m_LVValueText;

	public GameObject m_UnitContent;
	public tk2dSprite m_UnitSprite;
	public TextMeshPro m_PlusText;

	public GameObject m_CitizenContent;
	public tk2dSprite m_CitizenSprite;
	public tk2dSprite m_StarLV;

	//========================================
	public S_Unit_Tmp		m_Unit_Tmp;
	public S_Citizen_Tmp	m_Citizen_Tmp;

	private Vector2 m_BaseSize;

	//========================================
	public cUI_InfoAndUpgradeCastleSlot()
	{

	}
	//========================================
	public void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();

		// The sliced background's dimensions are cached once and later serve as the box a unit
		// sprite must fit into.
		m_BaseSize = m_Base.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().dimensions;


		m_NameText					=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/Name3DText" ).GetComponent<TextMesh>( );
		m_NameText.text				=	"名稱名稱名稱七";


		m_LVTitleText								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/LVTitleText" ).GetComponent<tk2dTextMesh>( );
		m_LVTitleText.text							= "LV:";
		m_LVValueText								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/LVTitleText/LVValueText" ).GetComponent<tk2dTextMesh>( );
		m_LVValueText.text							=	"99";


		m_UnitContent								=	GameObjectParent.transform.Find( "ButtonGraphic/UnitContent" ).gameObject;
		m_UnitSprite								=	m_UnitContent.transform.Find( "UnitSprite" ).GetComponent<tk2dSprite>( );
		m_PlusText									=	m_UnitContent.transform.Find( "PlusText" ).GetComponent<TextMeshPro>( );

		m_CitizenContent							=	GameObjectParent.transform.Find( "ButtonGraphic/CitizenContent" ).gameObject;
		m_CitizenSprite								=	m_CitizenContent.transform.Find( "CitizenSprite" ).GetComponent<tk2dSprite>( );
		m_StarLV									=	m_CitizenContent.transform.Find( "StarLVSprite" ).GetComponent<tk2dSprite>( );
	}
	//========================================
	public void SetUnitData(S_Unit_Tmp sData)
	{
		// A null template leaves the card unchanged.
		if ( sData == null )
		{
			return;
		}
		m_Unit_Tmp		=	sData;
		m_Citizen_Tmp	=	null;

		m_UnitContent.SetActive( true );
		m_CitizenContent.SetActive( false );

		m_NameText.text				=	sData.Name_CH;
		m_LVValueText.text				=	sData.Level.ToString();

		S_BuildingData pCastleData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();
		if ( pCastleData == null )
		{
			Debug.LogWarning( "pCastleData == null" );
			return;
		}

		S_Unit_Tmp pCastleTemplete = GameDataDB.UnitDB.GetData( pCastleData.tmpID );
		if ( pCastleTemplete == null )
		{
			Debug.LogWarning( "pCastleTemplete == null, BuildingTemplete GUID: " + pCastleData.tmpID );
			return;
		}

		int nowCastleLv			= 	Project2App.instance.roleSystem.GetRoleData().GetCastleLv();


		// MaxCount is indexed by castle level minus one, clamped at 0; e.g. castle level 3 reads
		// MaxCount[2] as the current cap.
		int tempCastleLv	=	System.Math.Max( nowCastleLv - 1, 0 );
		int nowCount		=	m_Unit_Tmp.MaxCount[tempCastleLv];
		//城堡等級到頂,只顯示目前數量
		int plusMaxCount	=	0;
		// At the castle template's MaxLevel the plus stays 0. Below it, the next entry is used if
		// the list has one, e.g. MaxCount[2]=4 and MaxCount[3]=6 give "+2".
		if (nowCastleLv < pCastleTemplete.MaxLevel)
		{
			tempCastleLv	=	System.Math.Max( nowCastleLv - 1 + 1, 0 );
			if ( tempCastleLv < m_Unit_Tmp.MaxCount.Count )
			{
				plusMaxCount	=	m_Unit_Tmp.MaxCount[tempCastleLv] - nowCount;
			}
		}


		// If either castle lookup above fails, the method returns before this, so the plus text
		// and unit sprite keep their earlier values.
		m_PlusText.text	= "+" + plusMaxCount;

		if ( sData.UnitResID != null )
		{
			// Scale is reset before measuring so the bounds reflect the sprite's own size, not a
			// scale left from an earlier call.
			m_UnitSprite.scale = new Vector3(1f, 1f, 1f);
			SpriteHelper.SetBuildingSprite( m_UnitSprite, sData );

			Vector3 spriteSize = m_UnitSprite.GetUntrimmedBounds().size;
			// The longer side decides the fit and the result keeps a 30-unit margin. E.g. a base
			// width of 200 and a sprite width of 340 give a uniform scale of (200-30)/340 = 0.5.
			// Sprites within the box keep scale 1.
			if ( spriteSize.x >= spriteSize.y )
			{
				if ( spriteSize.x > m_BaseSize.x )
				{
					float sizeRate = (m_BaseSize.x - 30) / spriteSize.x;

					m_UnitSprite.scale = new Vector3(sizeRate, sizeRate, 1f);
				}
			}
			else
			{
				if ( spriteSize.y > m_BaseSize.y )
				{
					float sizeRate = (m_BaseSize.y - 30) / spriteSize.y;

					m_UnitSprite.scale = new Vector3(sizeRate, sizeRate, 1f);
				}
			}
		}
	}
	//========================================
	public void SetCitizenData( S_Citizen_Tmp sData )
	{
		if ( sData == null )
		{
			return;
		}

		m_Unit_Tmp		=	null;
		m_Citizen_Tmp	=	sData;

		m_UnitContent.SetActive( false );
		m_CitizenContent.SetActive( true );

		m_NameText.text				=	sData.VocName_CH;
		// Citizen cards always show level 1.
		m_LVValueText.text				=	(1).ToString();

		if ( !m_CitizenSprite.SetSprite( m_Citizen_Tmp.ResID ) )
		{
			Debug.LogWarning( "Resources can't find! CitizenTempleteID: " + sData.GUID + 
			                  ", ResID: " + sData.ResID );
		}

		string	star	=	"Icon_Star" + sData.StarLV.ToString( );
		m_StarLV.SetSprite( star );
	}
}
