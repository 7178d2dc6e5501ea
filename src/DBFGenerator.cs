/*
 * Looks up a named DBF text asset through ResourceMgr and turns it into a TextAsset. It returns
 * null for an empty name, and logs and returns null when the asset is absent, not loaded, or does
 * not yield a TextAsset.
 */
using UnityEngine;


public static class DBFGenerator
{
	public static TextAsset GetTextAsset(string DBFName)
	{
        if (DBFName == null || DBFName.Length == 0)
        {
            return null;
        }

        IDBFTextAsset ResourceTextAsset = ResourceMgr.GetResource<IDBFTextAsset>(ENUM_GameResourceType.DBF, new ResourceQuery(DBFName));
		if( ResourceTextAsset == null || ! ResourceTextAsset.IsLoaded() ) {
			Debug.LogError( "無法載入遊戲資料庫[" + DBFName + "]" );
			return null;
		}
		
		if( ! ResourceTextAsset.IsLoaded() ) { return null; }


        TextAsset Context = ResourceTextAsset.CreateGameObjectFromAssetAndRelease() as TextAsset;
		if( Context == null ) {
			Debug.LogWarning( "資料庫中[" + DBFName + "]料件,無法產生TextAsset" );
			return null;
		}
		
		return Context;
	}
}
