/*
 * Drives one citizen assignment slot held as a plain object rather than a component. Init binds
 * its sprites and texts by child paths under a given GameObject. After that, each setter hides the
 * other contents and shows one of three states: SetData shows a citizen from the player's role
 * data and its template, SetFrameData shows the upgrade frame with the original or the plus
 * sprite, and SetEmpty shows the empty soldier sprite. Init itself turns most parts on, so what is
 * visible is decided by the last setter called.
 */
using UnityEngine;

public class cUI_InfoAndUpgradeAssignSlot
{
	public tk2dUIItem	m_Base;

	//空城民士兵
	public tk2dSprite m_SpriteSoldierNull;

	//城民士兵
	public GameObject m_MainContent;
	public tk2dSprite m_SpriteSoldier;
	public tk2dSprite m_SpriteStar;
	public tk2dTextMesh m_TextStarValue;
	public tk2dTextMesh m_LVTitleText;
	public tk2dTextMesh m_TextLVValue;

	public tk2dTextMesh m_TextDebugGUID;


	//城民強化
	public GameObject m_UpgradeContent;
	public tk2dSprite m_OriSprite;
	public tk2dSprite m_PlusSprite;


	//========================================
	public S_CitizenData	m_CitizenData;
	/// <summary>
	/// Set to -1 by SetEmpty; SetFrameData stores its argument, where 0 selects the original
	/// sprite.
	/// </summary>
	public int				m_FrameType;
	/// <summary>
	/// Written before any check, so it keeps the requested GUID, including -1 or an unknown one,
	/// even when the slot ends up empty; SetEmpty does not clear it.
	/// </summary>
	public int				m_GUID;

	//========================================
	public	cUI_InfoAndUpgradeAssignSlot	( )
	{
		
	}
	//========================================
	public void Init(GameObject GameObjectParent)
	{
		// Every later method uses the fields looked up here, so Init must be called first and the
		// child paths must match the GameObject's hierarchy.
		m_Base	= GameObjectParent.GetComponent<tk2dUIItem>( );

		//空城民士兵
		m_SpriteSoldierNull							=	GameObjectParent.transform.Find( "ButtonGraphic/SpriteSoldierNull" ).GetComponent<tk2dSprite>( );
		m_SpriteSoldierNull.gameObject.SetActive( true );

		//城民士兵
		m_MainContent								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent" ).gameObject;
		m_MainContent.SetActive( true );
		m_SpriteSoldier								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/SpriteSoldier" ).GetComponent<tk2dSprite>( );
		m_SpriteSoldier.gameObject.SetActive( true );
		m_SpriteStar								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/SpriteStar" ).GetComponent<tk2dSprite>( );
		m_SpriteStar.gameObject.SetActive( true );
		m_TextStarValue								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/SpriteStar/TextStarValue" ).GetComponent<tk2dTextMesh>( );
		m_TextStarValue.text						=	"0";

		m_LVTitleText								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/LVTitleText" ).GetComponent<tk2dTextMesh>( );
		m_LVTitleText.text							= "LV:";
		m_TextLVValue								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/LVTitleText/LVValueText" ).GetComponent<tk2dTextMesh>( );
		m_TextLVValue.text							=	"0";

		m_TextDebugGUID								=	GameObjectParent.transform.Find( "ButtonGraphic/MainContent/TextDebugGUID" ).GetComponent<tk2dTextMesh>( );
		m_TextDebugGUID.text =	"GUID 0";


		//城民強化
		m_UpgradeContent							=	GameObjectParent.transform.Find( "ButtonGraphic/UpgradeContent" ).gameObject;
		m_UpgradeContent.SetActive( true );
		m_OriSprite									=	GameObjectParent.transform.Find( "ButtonGraphic/UpgradeContent/OriSprite" ).GetComponent<tk2dSprite>( );
		m_OriSprite.gameObject.SetActive( true );
		m_PlusSprite								=	GameObjectParent.transform.Find( "ButtonGraphic/UpgradeContent/PlusSprite" ).GetComponent<tk2dSprite>( );
		m_PlusSprite.gameObject.SetActive( false );
	}
	//========================================
	public void SetData(int citizenGUID)
	{
		m_GUID	= citizenGUID;

		// All three contents start hidden so that only the branch taken below turns one back on.
		m_SpriteSoldierNull.gameObject.SetActive( false );
		m_MainContent.SetActive( false );
		m_UpgradeContent.SetActive( false );

		// -1 means no citizen is assigned.
		if (citizenGUID == -1)
		{
			SetEmpty( );
			return;
		}

		S_CitizenData	data	=	null;
		// TryGetValue leaves data null when the GUID is not in the role's citizen dictionary, and
		// the null check below turns that into an empty slot.
		Project2App.instance.roleSystem.GetRoleData( ).citizenData.TryGetValue( citizenGUID, out data );
		m_CitizenData			=	data;

		if ( m_CitizenData == null )
		{
			Debug.LogWarning( "m_CitizenData == null, Citizen GUID: " + citizenGUID );
			SetEmpty( );
			return;
		}

		S_Citizen_Tmp	templeteData	=	GameDataDB.CitizenDB.GetData( data.tmpID );
		if ( templeteData == null )
		{
			SetEmpty( );
			return;
		}

		m_MainContent.SetActive( true );
		if ( !m_SpriteSoldier.SetSprite( templeteData.ResID ) )
		{
			Debug.LogWarning( "Resources can't find! CitizenTempleteID: " + templeteData.GUID + 
			                  ", ResID: " + templeteData.ResID );
		}


		// Only the level text and star sprite are refreshed here; m_TextStarValue keeps the text
		// Init gave it.
		m_TextLVValue.text				=	data.normalLV.ToString();

		string	star	=	"Icon_Star" + templeteData.StarLV.ToString( );
		m_SpriteStar.SetSprite( star );

		m_TextDebugGUID.text			=	"";
		m_TextDebugGUID.gameObject.SetActive( false );
	}

	//========================================
	public void SetFrameData( int frameType )
	{
		m_FrameType	=	frameType;

		m_SpriteSoldierNull.gameObject.SetActive( false );
		m_MainContent.SetActive( false );
		m_UpgradeContent.SetActive( true );

		m_OriSprite.gameObject.SetActive( false );
		m_PlusSprite.gameObject.SetActive( false );
		// Frame type 0 shows the original sprite; any other value shows the plus sprite.
		if (m_FrameType == 0)
		{
			m_OriSprite.gameObject.SetActive( true );
		}
		else
		{
			m_PlusSprite.gameObject.SetActive( true );
		}
	}
	//========================================
	public void SetEmpty()
	{
		// Clears the citizen and the frame type but leaves m_GUID as it was.
		m_CitizenData	=	null;
		m_FrameType		=	-1;

		//空城民士兵
		m_SpriteSoldierNull.gameObject.SetActive( true );

		//城民士兵
		m_MainContent.SetActive( false );

		//城民強化
		m_UpgradeContent.SetActive( false );
	}
}
