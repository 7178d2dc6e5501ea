/*
 * Loads and unloads textures, running each download as a coroutine on this MonoBehaviour.
 * PreLoadTexture first asks TextureGenerator, which succeeds for textures already held or stored
 * in Resources. Otherwise it downloads the AssetBundle, stores the bundle's main asset on the
 * ITexture element so later GetTexture calls find it, and reports the result through the
 * TextureLoaded callback. Unloading goes through ResourceMgr to destroy the held asset, either for
 * one name or for every TextureDB entry whose two-character name prefix matches a category.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DalvitixTextureManager : MonoBehaviour
{
	public void DoPreLoadTexture(string textureResourceName, TextureLoaded callback)
	{
		StartCoroutine (PreLoadTexture (textureResourceName, callback));
	}

    public IEnumerator PreLoadTexture(string textureResourceName, TextureLoaded callback)
    {
		Texture textureAsset = TextureGenerator.GetTexture (textureResourceName);
		if (textureAsset != null) {
			if (callback != null) 
			{
				callback (textureAsset);
			}
			yield break;
		}

		ITexture textureRes = ResourceMgr.GetResource<ITexture>(ENUM_GameResourceType.Texture, new ResourceQuery(textureResourceName));

        if (textureRes == null)
        {
            Debug.LogWarning("資料庫中沒有[" + textureResourceName + "]料件.");
            if (callback != null) callback (null);
            yield break;
        }

        // The asset version is passed as the cache version, so a cached bundle is reused only
        // while that version is unchanged.
        WWW www = WWW.LoadFromCacheOrDownload(textureRes.GetAssetPath(), textureRes.GetAssetVersionInt());
        yield return www;
        
        if (!string.IsNullOrEmpty(www.error))
        {
            if (www.error == "Cannot load cached AssetBundle. A file of the same name is already loaded from another AssetBundle.")
            {
                // Yielding a plain value waits one frame. The retry then reads the texture through
                // TextureGenerator, which can still hand null to the callback.
                yield return 1;
                textureAsset = TextureGenerator.GetTexture (textureResourceName);
                if (callback != null) 
                {
                    callback (textureAsset);
                }
                yield break;
            }
            Debug.LogWarning(textureResourceName + www.error);
            if (callback != null) callback (null);
        }
        else
        {
			// The main asset is stored before Unload(false), which frees the bundle but keeps
			// objects already loaded from it, so the stored texture stays usable.
			textureRes.SetGameObjectAsset (www.assetBundle.mainAsset);
			if (callback != null) 
			{
				callback (www.assetBundle.mainAsset as Texture);
			}
			www.assetBundle.Unload (false);
			www.Dispose ();
        }
    }

	public void UnLoadTexture(string textureResourceName)
	{
		// GetTexture returns null for unknown names and for bundle textures not yet loaded, so
		// only textures currently available get destroyed.
		if(TextureGenerator.GetTexture(textureResourceName) == null)
			return;

		ITexture textureAsset = ResourceMgr.GetResource<ITexture>(ENUM_GameResourceType.Texture, new ResourceQuery(textureResourceName));
        if (textureAsset == null)
		{
			return;
		}

		textureAsset.DestroyGameObjectAsset();
	}

	public enum ENUM_TextureType
	{
		ENUM_TextureType_Advertisement,
		ENUM_TextureType_Scene,
		ENUM_TextureType_Itemmall,
		ENUM_TextureType_Character,		
		ENUM_TextureType_Summon,
		ENUM_TextureType_Event,

		ENUM_TextureType_Max,
	}

	public void UnLoadTexture(ENUM_TextureType textureType)
	{
		string targetPrefix = "";
		switch(textureType)
		{
		case ENUM_TextureType.ENUM_TextureType_Advertisement:
			targetPrefix = "A_";
			break;
		case ENUM_TextureType.ENUM_TextureType_Scene:
			targetPrefix = "S_";
			break;
		case ENUM_TextureType.ENUM_TextureType_Itemmall:
			targetPrefix = "I_";
			break;
		case ENUM_TextureType.ENUM_TextureType_Character:
			targetPrefix = "C_";
			break;
		case ENUM_TextureType.ENUM_TextureType_Summon:
			targetPrefix = "G_";
			break;
		case ENUM_TextureType.ENUM_TextureType_Event:
			targetPrefix = "E_";
			break;
		}
		// ResetByOrder rewinds the cursor that GetDataByOrder advances, so each loop pass reads
		// the next row.
		GameDataDB.TextureDB.ResetByOrder ();
		int sizeOfDB = GameDataDB.TextureDB.GetDataSize ();
		for(int i=0;i<sizeOfDB; i++)
		{
			S_Texture_Tmp textureTmp = GameDataDB.TextureDB.GetDataByOrder ();
			if (textureTmp == null)
				continue;
			if (textureTmp.TextureName == null)
				continue;
			// With Scene, for example, a name like S_Forest yields S_ and is unloaded. Enum values
			// without a case, such as Max, leave the prefix empty, and no two-character substring
			// equals an empty string.
			if (textureTmp.TextureName.Substring (0, 2) == targetPrefix) 
			{
				UnLoadTexture (textureTmp.TextureName);
			}
		}
	}

	public delegate void TextureLoaded(Texture texture);
}
