/*
 * Registers every sound clip referenced by skill data and by the sound table. SoundClipDB.InitDB
 * walks both tables in order, gathers the names and passes each to AddResource. AddResource drops
 * empty and repeated names, so a clip used by several skills gets a single entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;

public class GameResourceType_Sound : IGameResourceType
{
	public ENUM_GameResourceType emType = ENUM_GameResourceType.Sound;
    public GameResourceType_Sound()
    {
    }
}


//-----主資料
public abstract class ISoundClip : TDataAsset<GameResourceType_Sound, AudioClip> {
    public override string GetGameResourceName()
    {
        return "sound";
    }

    /// <summary>
    /// Hands back the AudioClip held by this entry.
    /// </summary>
    public override Object CreateGameObjectFromAssetAndRelease()
    {
        return GetGameObjectAsset();
    }
}
public class SoundClip_AssetBundle : ISoundClip
{
	public SoundClip_AssetBundle()
	{
		m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
		m_DebugClassName = "SoundClip_AssetBundle";
	}
}
public class SoundClip_Resource : ISoundClip
{
	public SoundClip_Resource()
	{
		m_emAssetLocation = ENUM_AssetLocation.Resource;
		m_DebugClassName = "SoundClip_Resource";
		m_ResourceRoot = "Assetbundles/Sound/";
	}
}


//-----DB

public class SoundClipDB : TResourceDB<ISoundClip> {
	bool				m_bInResource = false;
	int					m_ResourcePackTime = 0;


	public SoundClipDB()
	{
	}


	public override bool InitDB( ENUM_ResourceType RType )
	{
		if( ! base.InitDB(RType) ) { return false; }

		PackingInfoMgr.GetNowPackingInfo( ENUM_GameResourceType.Sound,
						 ref m_bInResource,
						 ref m_ResourcePackTime);

		List<string>  vResult = new List<string>();
		
		// ResetByOrder must come before the loop, which reads one row per GetDataByOrder call,
		// GetDataSize times.
		GameDataDB.SkillDB.ResetByOrder();
		int iCount = GameDataDB.SkillDB.GetDataSize();
		for( int i=0; i<iCount; i++) {
			S_Skill_Tmp SkillObj = GameDataDB.SkillDB.GetDataByOrder();
			if( SkillObj == null ) { continue; }
			// The list is cleared for each skill so names from the previous skill are not passed
			// on again.
			vResult.Clear();
			
			SkillObj.GetSoundResourceName( vResult );
			
			foreach( string SoundName in vResult )
			{
				// Blank names and the literal text "null" are skipped here and again in
				// AddResource.
				if( SoundName == null || SoundName.Length == 0 || SoundName == "null" ) { continue; }
				AddResource( RType, SoundName );
			}
		}
		
		
		GameDataDB.SoundDB.ResetByOrder();
		iCount = GameDataDB.SoundDB.GetDataSize();
		for( int i=0; i<iCount; i++) {
			S_Sound_Tmp SoundObj = GameDataDB.SoundDB.GetDataByOrder();
			if( SoundObj == null ) { continue; }
			
			string SoundName;
			SoundName = SoundObj.SoundName;			
			// Only null is filtered here; AddResource also drops empty and "null" names and sounds
			// already added from skills.
			if( SoundName != null ) {
				AddResource( RType, SoundName );
			}
		}


        return true;
	}

	public override void ResetDB()
	{
		base.ResetDB();
	}


	void AddResource( ENUM_ResourceType RType, string SoundName )
	{
		if( SoundName == null || SoundName.Length == 0 || SoundName == "null") { return; }
		if( m_DB.ContainsKey(SoundName) ) { return; }
		
		
		ISoundClip SoundClipElement = CreateResource<ISoundClip, SoundClip_Resource, SoundClip_AssetBundle>( RType, m_bInResource, m_ResourcePackTime, SoundName );
		if( SoundClipElement != null ) {
			m_DB.Add( SoundName, SoundClipElement );
		} else {
			Debug.LogWarning( "SoundClipDB:無法將[" + SoundName + "]加入資源庫" );
		}
	}

	
	public override void ReleaseAssetBundle()
	{
		foreach( IAssetElement x in m_DB.Values ) {
			if( x.GetAssetLocation() == ENUM_AssetLocation.AssetBundle )
			{
				// Only bundle-backed clips are released.
				x.Release();
			}
		}
	}
}
