/*
 * Holds numeric IDs for music and sound effects and turns a sound name into an AudioClip. GetClip
 * looks the name up through ResourceMgr. Clips stored in Resources are loaded on demand, while
 * AssetBundle clips are returned only after SoundResourceManager.PreLoadSound has downloaded them
 * and stored them on the element. Unknown names and failed loads log a warning and return null, so
 * callers must check the result.
 */
using UnityEngine;

public static class SoundClipGenerator
{
    // BGM
    public const int MUSIC_OP_ID = 10000;
    /// <summary>
    /// Music IDs sit in the 10000 range and the effect IDs below sit in the 20000 range.
    /// </summary>
    public const int MUSIC_LOGIN_ID = 10001;
    public const int MUSIC_MAIN_ID = 10010;
    public const int MUSIC_GUISUMMON_ID = 10011;
    public const int MUSIC_GUIBARRACKI_ID = 10012;
    public const int MUSIC_GUITEMPLE_ID = 10013;
    public const int MUSIC_GUITRANINGROOM_ID = 10014;
    public const int MUSIC_GUIPVP_PVE_ID = 10020;
    // Sfx
    public const int SOUND_GUI_OPEN_ID = 20000;
    public const int SOUND_CLICK_BUTTON_ID = 20002;
    public const int SOUND_CLICK_TAB_ID = 20004;
    public const int SOUND_SHOW_SIDESHOTKEY_ID = 20005;
    public const int SOUND_SHOW_PVPPVEBALL_ID = 20007;
    public const int SOUND_SELECT_SLOT_ID = 20009;
    public const int SOUND_TOGGLE_ON_ID = 20010;
    public const int SOUND_TOGGLE_OFF_ID = 20011;
    public const int SOUND_SWORD_FLY_IN_ID = 20012;
    public const int SOUND_BOUNCE_GOLD_ID = 20020;
    public const int SOUND_BOUNCE_SOUL_ID = 20021;
    public const int SOUND_BOUNCE_GEM_ID = 20022;
    public const int SOUND_BOUNCE_GAMEEXP_ID = 20024;
    public const int SOUND_BUILDING_COMPLETE_ID = 20100;
    public const int SOUND_GAMELV_UPGRADE_ID = 20101;
    public const int SOUND_SUMMONING_ID = 20110;
    public const int SOUND_SUMMON_COMPLETE_ID = 20111;
    public const int SOUND_WATER_DROP_TO_GROUND_ID = 20114;
    public const int SOUND_SUMMON_LIGHT_GET_TOGETHER_ID = 20115;
    public const int SOUND_LIGHT_BALL_HIT_CENTER_ID = 20116;
    public const int SOUND_WHITE_SCREEN_FLASH = 20117;
    public const int SOUND_CITIZEN_SHOW_UP_ID = 20118;
    public const int SOUND_INTENSIFY_COMPLETE_ID = 20121;
    public const int SOUND_INTENSIFY_LV_UP_ID = 20122;
    public const int SOUND_EVOLUTION_STAR_FALL = 20130;
    public const int SOUND_EVOLUTION_STAR_RANK_UP = 20131;
    public const int SOUND_EVOLUTION_STAR_HIT_SCREEN = 20132;
    public const int SOUND_GET_TROOPS_ENERGY_ID = 20200;
    public const int SOUND_GET_BONUS_ID = 20201;
    public const int SOUND_TROOPSONE_MALE_ID = 20203;
    public const int SOUND_TROOPSONE_FEMALE_ID = 20204;
    public const int SOUND_BUILDING_EXPLOSION_ID = 20207;
    public const int SOUND_OCCUPATION_ROAD_ID = 20210;
    public const int SOUND_TELEPORT_DISAPPEAR_ID = 20211;
    public const int SOUND_TELEPORT_APPEAR_ID = 20212;
    public const int SOUND_SPECIFY_ATTACK_SELECT_BUILDING_ID = 20220;
    public const int SOUND_SPECIFY_ATTACK_MALE_SOLDERS_RESPOND_ID = 20221;
    public const int SOUND_SPECIFY_ATTACK_FEMALE_SOLDERS_RESPOND_ID = 20222;
    public const int SOUND_COMBAT_SUMMARY_1_STAR_POP_ID = 20230;
    public const int SOUND_COMBAT_SUMMARY_2_STAR_POP_ID = 20231;
    public const int SOUND_COMBAT_SUMMARY_3_STAR_POP_ID = 20232;

    public static AudioClip GetClip(string SoundName)
    {
        // Null or empty names return null without a lookup or a warning.
        if (SoundName == null || SoundName.Length == 0)
        {
            return null;
        }
        ISoundClip asset = ResourceMgr.GetResource<ISoundClip>(ENUM_GameResourceType.Sound,new ResourceQuery(SoundName));
        if (asset == null)
        {
            Debug.LogWarning("資料庫中沒有[" + SoundName + "]料件");
            return null;
        }
        // A null asset means the clip has not been loaded yet, and the switch decides whether it
        // can be loaded now.
        if (asset.GetGameObjectAsset() == null)
        {
            //(1)判斷資源是從那裡來的
            switch(asset.GetAssetLocation())
            {
            //(a)從Resource來的,存放於Client端的.
            case ENUM_AssetLocation.Resource:
                // Loads the clip from Resources so the GetGameObjectAsset call below can return
                // it.
                asset.Resource_IsLoaded();
                break;
            //(b)存放於AssetBundle,需由遠端下載到Client端的
            case ENUM_AssetLocation.AssetBundle:
                // Bundle clips are not loaded here, so until PreLoadSound has stored one, this
                // returns null without a warning.
                return null;
             
            }
        }
        // Reached when the clip was already loaded, came from Resources, or had a location
        // matching neither case. A null result means nothing was loaded.
        AudioClip audioClip = asset.GetGameObjectAsset();
        if (audioClip == null)
        {
            Debug.LogWarning("資料庫中[" + SoundName + "]料件,無法產生Sound");
            return null;
        }
        return audioClip;        
    }

    public static void ClearAudioClips()
    {
        // Empties the static AudioClip cache named SoundCache.
        m_ObjectCache.Clear();
    }

    /// <summary>
    /// Static, so one cache is shared by every caller of this class.
    /// </summary>
    static TObjectCache<AudioClip> m_ObjectCache = new TObjectCache<AudioClip>("SoundCache");
}
