/*
 * Registers one DBF text asset per named file in GameDataDB.DBInfos and supports releasing the
 * bundle-backed ones. CreateResource builds each entry as a Resource or AssetBundle variant using
 * the packing info read at init. The Resource variant builds its asset path from the file name.
 */
using UnityEngine;
using Robot;

public class GameResourceType_DBF : IGameResourceType
{
	public ENUM_GameResourceType emType = ENUM_GameResourceType.DBF;
    public GameResourceType_DBF()
    {
    }
}


//-----主資料
public abstract class IDBFTextAsset : TDataAsset<GameResourceType_DBF, TextAsset> {
    public override string GetGameResourceName()
    {
        return "dbf";
    }
}
public class DBFTextAsset_AssetBundle : IDBFTextAsset
{
	public DBFTextAsset_AssetBundle()
	{
		m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
		m_DebugClassName = "DBFTextAsset_AssetBundle";
	}
}
public class DBFTextAsset_Resource : IDBFTextAsset
{
	public DBFTextAsset_Resource()
	{
		m_emAssetLocation = ENUM_AssetLocation.Resource;
		m_DebugClassName = "DBFTextAsset_Resource";
	}
	
	public override void SetName( string Name )
	{
		m_Name = Name;
		if( DBF_Path.Length == 0 ) {
			if( C_ResourceControl.NowOperatorType == "My" || C_ResourceControl.NowOperatorType == "TEST" ) {
				DBF_Path = "DBF";
			}
			else {
                DBF_Path = "DBF_" + C_ResourceControl.NowOperatorType;
			}
		}


		// The asset path depends only on the name, so a file named Item maps to
		// Assetbundles/DBF/Item.
		m_GameObjectAssetPath = "Assetbundles/DBF/" + m_Name;
	}
	static string DBF_Path = "";
}


//-----DB

public class DBFTextAssetDB : TResourceDB<IDBFTextAsset> {
	bool				m_bInResource = false;
	int					m_ResourcePackTime = 0;


	public DBFTextAssetDB()
	{
	}


	public override bool InitDB( ENUM_ResourceType RType)
	{
		if( ! base.InitDB(RType) ) { return false; }

		PackingInfoMgr.GetNowPackingInfo( ENUM_GameResourceType.DBF,
						 ref m_bInResource,
						 ref m_ResourcePackTime);


		foreach( S_GameDBInfo Rd in GameDataDB.DBInfos ) {
			// Rows without a file name are skipped. There is no ContainsKey check here, so a
			// repeated FileName makes Dictionary.Add throw.
			if( Rd.FileName == null || Rd.FileName.Length == 0) { continue; }
			

			IDBFTextAsset TextAssetElement = CreateResource<IDBFTextAsset, DBFTextAsset_Resource, DBFTextAsset_AssetBundle>( RType, m_bInResource, m_ResourcePackTime, Rd.FileName );
			if( TextAssetElement != null ) {
				// Bundle-backed DBF entries are flagged as not needing a download from the server.
				if( TextAssetElement is DBFTextAsset_AssetBundle ) {
					TextAssetElement.SetNeedDownLoadFromServer( false );
				}
				m_DB.Add( Rd.FileName, TextAssetElement );
			} else {
				Debug.LogWarning( "DBFTextAssetDB:無法將[" + Rd.FileName + "]加入資源庫" );
			}
		}
		

        return true;
	}

	public override void ResetDB()
	{
		base.ResetDB();
	}

	public override void ReleaseAssetBundle()
	{
		foreach( IAssetElement x in m_DB.Values ) {
			if( x.GetAssetLocation() == ENUM_AssetLocation.AssetBundle )
            {
                // Each released bundle entry is logged by name before Release.
                ZalleNo.Log(MsgLv.ENUM_DBF, "Release dbf assetbundle: " + x.GetName());
				x.Release();
			}
		}
	}
}
