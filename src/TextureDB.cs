/*
 * Registers one ITexture element per texture name in the TextureDB game table. It picks the
 * Resources or AssetBundle variant from the current packing info.
 */
using Robot;

public class TextureDB : TResourceDB<ITexture>
{
    bool m_bInResource;
    int m_ResourcePackTime;
    public override bool InitDB(ENUM_ResourceType RType)
    {
        if (base.InitDB(RType) == false)
            return false;

        // Fills the in-Resource flag and the pack time, which AddResource passes to CreateResource
        // to choose between Texture_Resource and Texture_AssetBundle.
        PackingInfoMgr.GetNowPackingInfo(ENUM_GameResourceType.Texture, ref m_bInResource, ref m_ResourcePackTime);

        GameDataDB.TextureDB.ResetByOrder();
        int sizeOfDB = GameDataDB.TextureDB.GetDataSize();
        for (int i = 0; i < sizeOfDB; i++)
        {
            S_Texture_Tmp texTmp = GameDataDB.TextureDB.GetDataByOrder();
            if (texTmp != null)
            {
                string texName = texTmp.TextureName;
                if (texName != null)
                    AddResource(RType, texName);
            }
        } 
        return true;
    }

    public override void ResetDB()
    {
        base.ResetDB();      
    }

	private void AddResource(ENUM_ResourceType RType, string textureName)
    {
        // Null names, empty names and the literal text null are skipped, as are names already
        // registered, so duplicate table rows produce a single element.
        if (textureName == null || textureName.Length == 0 || textureName == "null")
            return;

        if (m_DB.ContainsKey(textureName))
            return;

        var NewAssetElement = CreateResource<ITexture, Texture_Resource, Texture_AssetBundle>(RType, m_bInResource, m_ResourcePackTime, textureName); 
        if (NewAssetElement != null)
        {
            m_DB.Add(textureName, NewAssetElement);
        }
        else
        {
			UnityEngine.Debug.LogWarning("TextureDB:無法將[ " + textureName + "]加入資源庫");
        }
    }

	public override void ReleaseAssetBundle()
	{
		foreach(IAssetElement iAE in m_DB.Values)
		{
			// Only elements located in AssetBundles are released, and Resource elements are left
			// alone.
			if(iAE.GetAssetLocation() == ENUM_AssetLocation.AssetBundle)
				iAE.Release();
		}
	}
};
