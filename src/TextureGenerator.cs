/*
 * Returns the Texture for a name, loading Resources textures on first use. AssetBundle textures
 * come back only once an asset has been stored on their element. Empty names return null quietly,
 * while unknown names and empty loads log a warning.
 */
using UnityEngine;

public static class TextureGenerator
{
	public static Texture GetTexture(
	    string textureName)
	{
        if (textureName == null || textureName.Length == 0)
		{
			return null;
		}

        ITexture textureAsset = ResourceMgr.GetResource<ITexture>(ENUM_GameResourceType.Texture, new ResourceQuery(textureName));
		if (textureAsset == null)
		{
			Debug.LogWarning("資料庫中沒有[" + textureName + "]料件");
			return null;
		}

        if (textureAsset.GetGameObjectAsset() == null)
        {
            //(1)判斷資源是從那裡來的
            switch(textureAsset.GetAssetLocation())
            {
            //(a)從Resource來的,存放於Client端的.
            case ENUM_AssetLocation.Resource:
                // Loads from Resources so the GetGameObjectAsset call below returns the texture.
                textureAsset.Resource_IsLoaded();
                break;
            //(b)存放於AssetBundle,需由遠端下載到Client端的
            case ENUM_AssetLocation.AssetBundle:
                // Bundle textures must be fetched via DalvitixTextureManager.PreLoadTexture first.
                return null;
             
            }
        }
        Texture tex = textureAsset.GetGameObjectAsset();
        // Null here means the Resources load produced nothing, or the location matched neither
        // case.
        if(tex == null)
        {
            Debug.LogWarning("資料庫中[" + textureName + "]料件,無法產生Texture");
            return null;
        }
        return tex;        
	}
}
