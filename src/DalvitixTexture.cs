/*
 * Declares the texture resource types: ITexture ties the Texture resource tag to Unity Texture
 * assets, and its two subclasses differ in whether the asset is located in an AssetBundle or in
 * Resources.
 */
using UnityEngine;

public class GameResourceType_Texture : IGameResourceType
{
    public ENUM_GameResourceType emType = ENUM_GameResourceType.Texture;
};

public abstract class ITexture : TDataAsset<GameResourceType_Texture, Texture>
{
    public override string GetGameResourceName()
    {
        return "texture";
    }
};

public class Texture_AssetBundle : ITexture
{       
    public Texture_AssetBundle()
    {
        m_emAssetLocation = ENUM_AssetLocation.AssetBundle;
        m_DebugClassName = "Texture_AssetBundle";
    }
};

public class Texture_Resource : ITexture
{
    public Texture_Resource()
    {
        m_emAssetLocation = ENUM_AssetLocation.Resource;
        m_DebugClassName = "Texture_Resource";
		// This is a static member, so each Texture_Resource construction sets the same root path
		// for every texture element.
		ITexture.m_ResourceRoot = "Assetbundles/Texture/" ;
	}
};
