/*
 * Registers the two client language text tables and turns a named one into a TextAsset on request.
 * LanguageTextDB creates each entry as a Resource or AssetBundle variant through CreateResource,
 * using packing info read at init, and can release the bundle-backed entries.
 * LanguageTextGenerator looks an entry up through ResourceMgr and converts it only once it reports
 * loaded.
 */
using UnityEngine;
using Robot;


public class GameResourceType_Language : IGameResourceType
{
	public ENUM_GameResourceType emType = ENUM_GameResourceType.Language;
    public GameResourceType_Language()
    {
    }
}


//-----主資料
public abstract class ILanguageText : TDataAsset<GameResourceType_Language, TextAsset> {
    public override string GetGameResourceName()
    {
        return "language";
    }
}
public class LanguageText_AssetBundle : ILanguageText
{
	public LanguageText_AssetBundle()
	{
		m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
		m_DebugClassName = "LanguageText_AssetBundle";
	}
}
public class LanguageText_Resource : ILanguageText
{
	public LanguageText_Resource()
	{
		m_emAssetLocation = ENUM_AssetLocation.Resource;
		m_DebugClassName = "LanguageText_Resource";
		m_ResourceRoot = "Assetbundles/Language/";
	}
}


//-----DB

public class LanguageTextDB : TResourceDB<ILanguageText> {
	bool				m_bInResource = false;
	int					m_ResourcePackTime = 0;


	public LanguageTextDB()
	{
	}


	public override bool InitDB( ENUM_ResourceType RType )
	{
		if( ! base.InitDB(RType) ) { return false; }

		PackingInfoMgr.GetNowPackingInfo( ENUM_GameResourceType.Language,
						 ref m_bInResource,
						 ref m_ResourcePackTime);


		// The registered set is fixed to these two names; AddResource ignores a repeat, so
		// registering the same name again has no effect.
		AddResource( RType, "Client_TC" );
		AddResource( RType, "Client_EN" );
		
		return true;
	}

	public override void ResetDB()
	{
		base.ResetDB();
	}


	void AddResource( ENUM_ResourceType RType, string LanguageName )
	{
		// Null, empty and the literal text "null" are rejected before the duplicate check.
		if( LanguageName == null || LanguageName.Length == 0 || LanguageName == "null" ) { return; }
		if( m_DB.ContainsKey(LanguageName) ) { return; }

		
		ILanguageText LanguageTextElement = CreateResource<ILanguageText, LanguageText_Resource, LanguageText_AssetBundle>( RType, m_bInResource, m_ResourcePackTime, LanguageName );
		if( LanguageTextElement != null ) {
			// Bundle-backed language entries are flagged as not needing a download from the
			// server.
			if( LanguageTextElement is LanguageText_AssetBundle ) {
				LanguageTextElement.SetNeedDownLoadFromServer( false );
			}
			m_DB.Add( LanguageName, LanguageTextElement );
		} else {
			Debug.LogWarning( "LanguageTextDB:無法將[" + LanguageName + "]加入資源庫" );
		}
	}

	public override void ReleaseAssetBundle() {
		foreach( IAssetElement x in m_DB.Values ) {
			if( x.GetAssetLocation() == ENUM_AssetLocation.AssetBundle )
			{
				x.Release();
			}
		}
	}
}


public static class LanguageTextGenerator
{
	public static TextAsset GetText( string Name )
	{
        if (Name == null || Name.Length == 0)
        {
            return null;
        }
		
		
		ILanguageText TextElement = ResourceMgr.GetResource<ILanguageText>( ENUM_GameResourceType.Language, new ResourceQuery(Name) );
		if( TextElement == null ) {
			Debug.LogWarning( "資料庫中沒有[" + Name + "]料件" );
			return null;
		}
		
		
		// An entry that is not yet loaded yields null without a warning, unlike a missing one.
		if( ! TextElement.IsLoaded() ) { return null; }


		// The returned object is cast to TextAsset; any other type falls through to the warning
		// below.
		TextAsset Context = TextElement.CreateGameObjectFromAssetAndRelease() as TextAsset;
		if( Context == null ) {
			Debug.LogWarning( "資料庫中[" + Name + "]料件,無法產生TextAsset" );
			return null;
		}
		return Context;
	}
}
