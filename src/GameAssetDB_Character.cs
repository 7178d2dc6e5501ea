/*
 * Registers character prefabs with the resource system and resolves names to loaded GameObjects.
 * CharacterDB creates one ICharacter entry per name in its static list, using packing info fetched
 * at init, and later releases the asset-bundle-backed entries. CharacterGenerator.GetCharacter
 * resolves a name through ResourceMgr. Resource entries are loaded on demand, while AssetBundle
 * entries only yield an object after it has been set on them, as
 * CharacterResourceManager.PreLoadCharacter does.
 */
using UnityEngine;
using Robot;


public class GameResourceType_Character : IGameResourceType
{
	public ENUM_GameResourceType emType = ENUM_GameResourceType.Character;
    public GameResourceType_Character()
    {
    }
}


//-----主資料
public abstract class ICharacter : TDataAsset<GameResourceType_Character, GameObject> {
    public override string GetGameResourceName()
    {
        return "character";
    }
}
public class Character_AssetBundle : ICharacter
{
	public Character_AssetBundle()
	{
		m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
		m_DebugClassName = "Character_AssetBundle";
	}
}
public class Character_Resource : ICharacter
{
	public Character_Resource()
	{
		m_emAssetLocation = ENUM_AssetLocation.Resource;
		m_DebugClassName = "Character_Resource";
		m_ResourceRoot = "Assetbundles/Character/";
	}
}


//-----DB

public class CharacterDB : TResourceDB<ICharacter> {
	bool				m_bInResource = false;
	int					m_ResourcePackTime = 0;


	public CharacterDB()
	{
	}


	public override bool InitDB( ENUM_ResourceType RType )
	{
		if( ! base.InitDB(RType) ) { return false; }

		// Fills m_bInResource and m_ResourcePackTime, which AddResource passes to CreateResource
		// together with both concrete types, so this must run before the loop below.
		PackingInfoMgr.GetNowPackingInfo( ENUM_GameResourceType.Character,
						 ref m_bInResource,
						 ref m_ResourcePackTime);


		for( int i=0; i<m_CharacterResourceNames.Length; i++) {
			AddResource( RType, m_CharacterResourceNames[i] );
		}

		return true;
	}

	public override void ResetDB()
	{
		base.ResetDB();
	}


	void AddResource( ENUM_ResourceType RType, string characterResourceName )
	{
		// Null, empty and the literal text "null" are skipped, and a name already registered is
		// not created twice.
		if( characterResourceName == null || characterResourceName.Length == 0 || characterResourceName == "null" ) { return; }
		if( m_DB.ContainsKey(characterResourceName) ) { return; }
	

		ICharacter CharacterElement = CreateResource<ICharacter, Character_Resource, Character_AssetBundle>( RType, m_bInResource, m_ResourcePackTime, characterResourceName );
		if( CharacterElement != null ) {
			m_DB.Add( characterResourceName, CharacterElement );
		} else {
			Debug.LogWarning( "CharacterDB:無法將[ " + characterResourceName + "]加入資源庫" );
		}
	}
	

	public override void ReleaseAssetBundle()
	{
		// Only entries whose location is AssetBundle are released; Resource entries keep what they
		// hold.
		foreach( IAssetElement x in m_DB.Values ) {
			if( x.GetAssetLocation() == ENUM_AssetLocation.AssetBundle )
			{
				x.Release();
			}
		}
	}

	/// <summary>
	/// Shared by InitDB and by CharacterResourceManager, which picks entries by prefix: the list
	/// holds 13 "A_" names and 17 "B_" names.
	/// </summary>
	public static string[] m_CharacterResourceNames = new string[]{
														"A_1000000_Swordman",
														"A_1002000_Gladiator",
														"A_1004000_Berserker",
														"A_1005000_Paladin",
														"A_2000000_Assassin",
														"A_2003000_Hunter",
														"A_2004000_Ranger",
														"A_2005000_Juggler",
														"A_3002000_Cleric",
														"A_3003000_Archmage",
														"A_3004000_Necromancer",
														"A_4000000_Thief",
														"A_4001000_Vendetta",
														"B_1000000_Swordman",
														"B_1002000_Gladiator",
														"B_1004000_Berserker",
														"B_1005000_Paladin",
														"B_2000000_Assassin",
														"B_2003000_Hunter",
														"B_2004000_Ranger",
														"B_2005000_Juggler",
														"B_3002000_Cleric",
														"B_3003000_Archmage",
														"B_3004000_Necromancer",
														"B_4000000_Thief",
														"B_4001000_Vendetta",
                                                        "B_0000000_VistorEmploy",
                                                        "B_8000000_TouristMan",
                                                        "B_8001000_TouristWoman",
                                                        "B_9000000_HammerTalpa"
	};
}

public static class CharacterGenerator
{
	public static GameObject GetCharacter( string characterResourceName )
	{
        if (characterResourceName == null || characterResourceName.Length == 0)
        {
            return null;
        }
		
		
		
		var Asset = ResourceMgr.GetResource<ICharacter>( ENUM_GameResourceType.Character, new ResourceQuery(characterResourceName) );
		if( Asset == null ) {
            Debug.LogWarning("資料庫中沒有[" + characterResourceName + "]料件");
            return null;
		}
		
		
		
		// A missing object is handled by location. A Resource entry is loaded now, while an
		// AssetBundle entry returns null without a warning until its object has been set
		// elsewhere.
		if( Asset.GetGameObjectAsset() == null ) {
			switch( Asset.GetAssetLocation() ) {
			case ENUM_AssetLocation.Resource:
				{
					// The returned flag is not used; the object is read again below and checked
					// there.
					Asset.Resource_IsLoaded();
					break; }
			case ENUM_AssetLocation.AssetBundle:
				{ 
					return null;
				}
			}
		}


		GameObject CharacterGameObject = Asset.GetGameObjectAsset();

		// Reached when Resource loading yields nothing or the location matches neither case.
		if( CharacterGameObject == null ) {
			Debug.LogWarning( "資料庫中[" + characterResourceName + "]料件,無法產生Character" );
			return null;
		}
		
		
		return CharacterGameObject;

	}
}
