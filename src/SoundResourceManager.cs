/*
 * Downloads sound AssetBundles in coroutines and hands the resulting clips to a SoundLoaded
 * callback, passing the caller's guid and param back unchanged. Clips already available through
 * SoundClipGenerator are returned at once. Others are fetched by asset path and version and stored
 * on their ISoundClip element. PreLoadAllSound starts one such coroutine for each non-null SoundDB
 * row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundResourceManager : MonoBehaviour 
{
    public delegate void SoundLoaded(string soundResourceName, AudioClip soundResource, int guid, int param);

    public IEnumerator PreLoadSound(string soundResourceName, SoundLoaded callback, int guid, int param)
    {
        AudioClip soundResource = SoundClipGenerator.GetClip(soundResourceName);
        if (soundResource != null)
        {
            if (callback != null)
            {
                callback(soundResourceName, soundResource, guid, param);
            }
            yield break;
        }

        ISoundClip soundAsset = ResourceMgr.GetResource<ISoundClip>(ENUM_GameResourceType.Sound, new ResourceQuery(soundResourceName));
        if (soundAsset == null)
        {
            Debug.LogWarning("資料庫中沒有[" + soundResourceName + "]料件.");
            // An unknown name ends here without calling the callback, unlike the texture loader.
            yield break;
        }
        
        WWW www = WWW.LoadFromCacheOrDownload(soundAsset.GetAssetPath(), soundAsset.GetAssetVersionInt());
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            // When a same-named file is already loaded from another bundle, this waits one frame
            // and then reads the clip through SoundClipGenerator instead.
            if (www.error == "Cannot load cached AssetBundle. A file of the same name is already loaded from another AssetBundle.")
            {
                yield return 1;
                soundResource = SoundClipGenerator.GetClip(soundResourceName);
                if (callback != null)
                {
                    callback(soundResourceName, soundResource, guid, param);
                }
                yield break;
            }
            // Other download errors are only logged, and the callback is not called.
            Debug.LogWarning(soundResourceName + www.error);
        }
        else
        {
            soundAsset.SetGameObjectAsset(www.assetBundle.mainAsset as AudioClip);
            if (callback != null)
            {
                callback(soundResourceName, www.assetBundle.mainAsset as AudioClip, guid, param);
            }
            // The clip is stored first so that Unload(false) leaves it alive.
            www.assetBundle.Unload(false);
            www.Dispose();
        }
    }

    // Preload所有音效,避免Runtime被Load導致Lag.
    public void PreLoadAllSound()
    {
        GameDataDB.SoundDB.ResetByOrder();
        int iDBSize = GameDataDB.SoundDB.GetDataSize();
        for (int i = 0; i < iDBSize; i++)
        {
            S_Sound_Tmp tab = GameDataDB.SoundDB.GetDataByOrder();
            if (tab != null)
            {
                StartCoroutine(PreLoadSound(tab.SoundName, null, 0, 0));
            }
        }
    }
}
