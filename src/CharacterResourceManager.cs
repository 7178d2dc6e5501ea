/*
 * Loads character prefabs for callers as coroutines and unloads them by name prefix.
 * PreLoadCharacter first reuses an object that CharacterGenerator can already return. Otherwise it
 * looks up the ICharacter entry, downloads its asset bundle through the WWW cache, stores the
 * bundle's main asset on that entry and hands it to the callback. The unload methods walk
 * CharacterDB.m_CharacterResourceNames and destroy the held object of each matching entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class CharacterResourceManager : MonoBehaviour
{
    public CharacterResourceManager()
    {
    }

    void Start()
    {
    }

    /// <summary>
    /// The callback is itself a coroutine that PreLoadCharacter waits on. guid and param pass
    /// through unchanged, and the GameObject is null when the character is missing or the download
    /// fails.
    /// </summary>
    public delegate IEnumerator CharacterLoaded(string characterResourceName, GameObject characterResource, int guid, int param);
    public IEnumerator PreLoadCharacter(string characterResourceName, CharacterLoaded callback, int guid, int param)
    {
		GameObject CharacterGameObject = CharacterGenerator.GetCharacter( characterResourceName );
		if( CharacterGameObject != null ) {
			yield return StartCoroutine( callback(characterResourceName, CharacterGameObject, guid, param) );
			yield break;
		}
		
		
		var characterAsset = ResourceMgr.GetResource<ICharacter>( ENUM_GameResourceType.Character, new ResourceQuery(characterResourceName) );
        if ( null == characterAsset)
        {
            Debug.LogWarning("資料庫中沒有[" + characterResourceName + "]料件");
            yield return StartCoroutine(callback(characterResourceName, null, guid, param));
            yield break;
        }


        // The asset path and integer version key the Unity download cache, so a higher version
        // forces a fresh download instead of reusing the cached bundle.
        WWW www = WWW.LoadFromCacheOrDownload(characterAsset.GetAssetPath(), characterAsset.GetAssetVersionInt());
        yield return www;
        if (!string.IsNullOrEmpty(www.error))
        {
            ZalleNo.Log( MsgLv.ENUM_DBF, www.error );
            yield return StartCoroutine(callback(characterResourceName, null, guid, param));
            yield break;
        }
		


		// Storing the main asset on the entry is what lets later CharacterGenerator.GetCharacter
		// calls return it without downloading again.
		characterAsset.SetGameObjectAsset( www.assetBundle.mainAsset );
        yield return StartCoroutine(callback(characterResourceName, www.assetBundle.mainAsset as GameObject, guid, param));
        // Unload(false) frees the bundle but keeps the already loaded main asset usable.
        www.assetBundle.Unload(false);
        www.Dispose();
        yield return null;
	}

	
	public void UnLoadCharacter( string characterResourceName )
    {
		if( CharacterGenerator.GetCharacter(characterResourceName) == null ) {
			return;
		}
		var characterAsset = ResourceMgr.GetResource<ICharacter>( ENUM_GameResourceType.Character, new ResourceQuery(characterResourceName) );
		if( characterAsset == null ) {
			return;
		}
		
		
		characterAsset.DestroyGameObjectAsset();	
	}
	
	public void UnLoadCombatCharacter()
	{
		for( int i=0; i<CharacterDB.m_CharacterResourceNames.Length; i++) {
			// Matches on the first two characters, e.g. "A_1000000_Swordman" gives "A_";
			// UnLoadManageCharacter does the same for "B_".
			if( CharacterDB.m_CharacterResourceNames[i].Substring(0,2) == "A_" ) {
				UnLoadCharacter( CharacterDB.m_CharacterResourceNames[i] );
			}
		}
	}
	
	public void UnLoadManageCharacter(){
		for( int i=0; i<CharacterDB.m_CharacterResourceNames.Length; i++) {
			if( CharacterDB.m_CharacterResourceNames[i].Substring(0,2) == "B_" ) {
				UnLoadCharacter( CharacterDB.m_CharacterResourceNames[i] );
			}
		}
	}
}
