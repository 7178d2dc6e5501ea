/*
 * Registers the game's scenes and tracks their loading. The Resource variant of ISceneData is
 * always loaded. The AssetBundle variant asks its bundle loader whether the download has finished
 * and reads progress from the WWW request. SceneDataGenerator.DownLoadScene either reports
 * completion at once or queues the request. update must then be called repeatedly to poll each
 * queued scene, report progress or completion through its callback, and drop the finished ones.
 */
using UnityEngine;
using System.Collections.Generic;
using Robot;


public class GameResourceType_Scene : IGameResourceType
{
	public ENUM_GameResourceType emType = ENUM_GameResourceType.Scene;
    public GameResourceType_Scene()
    {
    }
}


//-----主資料
public abstract class ISceneData : TDataAsset<GameResourceType_Scene, GameObject> {
	public abstract bool IsLoaded();
	public abstract float GetProgress();
    public override string GetGameResourceName()
    {
        return "scenes";
    }
}
public class SceneData_AssetBundle : ISceneData
{
	public SceneData_AssetBundle()
	{
		m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
		m_DebugClassName = "SceneData_AssetBundle";
	}
		
	public override void SetName( string Name )
	{
		m_Name = Name;
		// Bundle info is looked up under the lower-cased name, so "Main" is found as "main", while
		// m_Name keeps the original casing.
		GetAssetBundleInfo_FromResourcePath( Name.ToLower(), m_DebugClassName, 1 );
	}
	
	
	public override bool IsLoaded()
	{
		// Without a valid asset path the scene is never reported as loaded.
		if( ! CheckAssetPath(m_DebugClassName) ) { return false; }
		return m_AssetBundleLoader.GetDownLoadScene_ByIAssetElement( this );
	}

	
	public override float GetProgress()
	{
		// With no active request for this name, progress reads as 0.
		WWW www = m_AssetBundleLoader.GetWWW( m_Name );
		if( www != null ) {
			return www.progress;
		}
		
		return 0.0f;
	}
}
public class SceneData_Resource : ISceneData
{
	public SceneData_Resource()
	{
		m_emAssetLocation = ENUM_AssetLocation.Resource;
		m_DebugClassName = "SceneData_Resource";
		m_ResourceRoot = "";
	}
	
	public override void SetName( string Name )
	{
		m_Name = Name;
		// The scene name itself is the asset path, with an empty resource root.
		m_GameObjectAssetPath = Name;
	}
	
	public override bool IsLoaded()
	{
		return true;
	}

	
	public override float GetProgress()
	{
		return 1.0f;
	}
}


//-----DB

public class SceneDataDB : TResourceDB<ISceneData> {
	bool				m_bInResource = false;
	int					m_ResourcePackTime = 0;


	public SceneDataDB()
	{
	}


	public override bool InitDB( ENUM_ResourceType RType )
	{
		if( ! base.InitDB(RType) ) { return false; }

		PackingInfoMgr.GetNowPackingInfo( ENUM_GameResourceType.Scene,
						 ref m_bInResource,
						 ref m_ResourcePackTime);
		

		// Every scene is registered with ENUM_ResourceType.Developer, whatever RType was passed
		// in.
		AddResource( ENUM_ResourceType.Developer, "Start" );
		AddResource( ENUM_ResourceType.Developer, "Loading" );
		AddResource( ENUM_ResourceType.Developer, "Login" );
		AddResource( ENUM_ResourceType.Developer, "Main" );
		AddResource( ENUM_ResourceType.Developer, "Disconnect" );
		AddResource( ENUM_ResourceType.Developer, "Fight" );
		AddResource( ENUM_ResourceType.Developer, "Transfer" );

        return true;
	}

	void AddResource( ENUM_ResourceType RType, string SceneName )
	{
		if( SceneName == null || SceneName.Length == 0) { return; }
		if( m_DB.ContainsKey(SceneName) ) { return; }


		ISceneData SceneData = CreateResource<ISceneData, SceneData_Resource, SceneData_AssetBundle>( RType, m_bInResource, m_ResourcePackTime, SceneName );
		if( SceneData != null ) {
			m_DB.Add( SceneName, SceneData );
		} else {
			Debug.LogWarning( "SceneDataDB:無法將[" + SceneName + "]加入資源庫" );
		}
	}

	public override void ReleaseAssetBundle()
	{
		foreach( IAssetElement x in m_DB.Values ) {
			if( x.GetAssetLocation() == ENUM_AssetLocation.AssetBundle )
			{
				x.Release();
			}
		}
	}
}


public class OnLoadingSceneData
{
	public ISceneData SceneData;
	public SceneDataLoadCallback pCallBack;
	public bool IsDown;
}


public static class SceneDataGenerator
{
	/// <summary>
	/// Pending requests are keyed by scene name. m_CanRemoveScene collects keys during a pass so
	/// they can be removed after the foreach, since changing a Dictionary while enumerating it
	/// throws.
	/// </summary>
	static Dictionary<string, OnLoadingSceneData> m_OnLoadingScene = new Dictionary<string, OnLoadingSceneData>();
	static List<string> m_CanRemoveScene = new List<string>();
	
	public static void DownLoadScene( string SceneName, SceneDataLoadCallback callback )
	{
		ISceneData SceneData = ResourceMgr.GetResource<ISceneData>( ENUM_GameResourceType.Scene, new ResourceQuery(SceneName) );
		if( SceneData == null ) {
			Debug.LogWarning( "要載入的場景不存在:" + SceneName );
			return;
		}
		
		if( SceneData.IsLoaded() ) {
			ZalleNo.Log( MsgLv.ENUM_LoadTime, "DownLoadScene:下載Scene["+SceneName+"]完成" );
			// A scene that is already loaded gets a single completion call with progress 1.0 and
			// is never queued.
			callback( SceneName, true, 1.0f, null );
			return;
		}
		
		ZalleNo.Log( MsgLv.ENUM_LoadTime, "加入一筆OnLoading資料:" + SceneName );
		OnLoadingSceneData OnLoadingData = new OnLoadingSceneData();
		OnLoadingData.SceneData = SceneData;
		OnLoadingData.pCallBack = callback;
		OnLoadingData.IsDown = false;
		// Add throws if the same scene is already pending, so a scene must not be requested again
		// before its completion callback.
		m_OnLoadingScene.Add( SceneName, OnLoadingData );
	}

	public static void update()
	{
		m_CanRemoveScene.Clear();
		foreach( var x in m_OnLoadingScene ) {
			OnLoadingSceneData OnLoadingData = x.Value;
			if( OnLoadingData.IsDown ) {
				m_CanRemoveScene.Add(x.Key);
			}
			else{
				if( OnLoadingData.SceneData.IsLoaded() ) {
					Debug.Log( "Update:下載Scene["+OnLoadingData.SceneData.GetName()+"]完成" );
					OnLoadingData.IsDown = true;
					// The completion callback runs once, and the key is queued for removal in the
					// same pass.
					OnLoadingData.pCallBack( OnLoadingData.SceneData.GetName(), true, 1.0f, null );					
					m_CanRemoveScene.Add(x.Key);
				}
				else
				{
					float progress = OnLoadingData.SceneData.GetProgress();
					// Until then the callback runs on every update with done false and the current
					// progress, e.g. 0.4 for a bundle 40% downloaded.
					OnLoadingData.pCallBack( OnLoadingData.SceneData.GetName(), false, progress, null );
				}
			}
		}
		foreach( string scenename in m_CanRemoveScene ) {
			m_OnLoadingScene.Remove(scenename);
		}
	}
}
