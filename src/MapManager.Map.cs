using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's grid arithmetic, input locks, deploy lists, camera set-up, scene fades and the
/// theme background. Tiles are stored row by row: index = y * MapSizeX + x, and since the size
/// is a power of two, x and y come back from an index by mask and shift.
/// </summary>
public partial class MapManager : MonoBehaviour
{
    // Values for UpdateAStarMapData: 0 lets the path finder through a cell, 1 blocks it.
    public static class GridType
    {
        public const short GRID_FLAG_NONE = 0;
        public const short GRID_FLAG_NORMAL = 1;
    }

    // The tile template kept across scene loads, and the clone of it that the map uses.
    private string m_MapBaseName = "MapTilesBase";
    private string m_TilesName = "MapTiles";

    // Per expand level, the name of the teleport decoration under that level's overlay.
    public string[] m_MapExpandTeleportDecoObject = new string[] { "", "Teleport_lv3", "Teleport_lv4", "Teleport_lv5", "Teleport_lv6" };

    // Open menus that hold the map's input.
    private List<GameObject> LockInputMenuList = new List<GameObject>();

    // In deploy mode: the bunker's deploy tiles, and the guard objects standing on them.
    private List<Tile> deployTiles = new List<Tile>();
    private List<GameObject> deployCitizens = new List<GameObject>();

    private const float SCENE_FADE_TIME = 0.3f;

    public uint MapSizeX()
    {
        return m_MapSizeX;
    }

    public uint MapSizeY()
    {
        return m_MapSizeY;
    }

    public uint MapSize()
    {
        return m_MapSize;
    }

    public uint MapMaxX()
    {
        return m_MapSizeX - 1;
    }

    public uint MapMaxY()
    {
        return m_MapSizeY - 1;
    }

    public uint MapMaxIndex()
    {
        return m_MapSize - 1;
    }

    public uint TileIndex(uint x, uint y)
    {
        return (y << (int)m_MapLogX) | x;
    }

    public uint TileX(uint index)
    {
        return index & (m_MapSizeX - 1);
    }

    public uint TileY(uint index)
    {
        return index >> (int)m_MapLogX;
    }

    /// <summary>
    /// Loads the prefabs that combat instantiates for every unit into the prefab cache, so the
    /// first troops do not wait on Resources.
    /// </summary>
    public void PreloadCombatGameObject()
    {
        string[] paths = {
            "Prefabs/Tiles/CombatTile",
            "Prefabs/Agent/HPBar",
            "Prefabs/Agent/SeekRangeCollider",
            "Prefabs/Agent/AttackRangeCollider",
            "Prefabs/Agent/SelfRangeCollider",
            "Prefabs/Effect/FrontAdvancing_character",
            "Prefabs/Effect/ArmyEnergy_PL"
        };
        for (int i = 0; i < paths.Length; i++)
        {
            Singleton<PrefabManager>.instance.Load(paths[i]);
        }
    }

    /// <summary>
    /// Once the map is laid out: the view opens on the middle of the ground that the expand level
    /// opens (at level 1 that is tile (31, 15), near where ShowMapExpand looks).
    /// </summary>
    public void SetCamera(GameObject cameraObject)
    {
        if (cameraObject == null)
            return;
        int startX = 0, startY = 0, endX = 0, endY = 0;
        GetMapExpandedRegion(ref startX, ref startY, ref endX, ref endY);
        Tile centre = GetTile((uint)((startX + endX) / 2), (uint)((startY + endY) / 2));
        if (centre == null)
            return;
        Vector3 pos = centre.transform.position;
        cameraObject.transform.position = new Vector3(pos.x, pos.y, cameraObject.transform.position.z);
    }

    /// <summary>
    /// The last step of the login pop-ups: nothing else waits, so the map takes input and the
    /// shortcut hints and the temple prompt are brought up to date.
    /// </summary>
    private void EnterManageModeShow()
    {
        if (m_GameMode != ENUM_GameMode.ENUM_GameMode_Manage)
            return;
        if (GUIHUD.instance != null)
        {
            GUIHUD.instance.UpdatePrayAllButton();
        }
        CheckUserGuide();
    }

    /// <summary>
    /// Ends at once every building repair still running, so its report reaches the server
    /// before the scene changes.
    /// </summary>
    public void CheckRebuilding()
    {
        if (!m_MapRebuilding || m_BuildingData == null)
            return;
        List<int> guids = new List<int>(m_BuildingData.Keys);
        for (int i = 0; i < guids.Count; i++)
        {
            Building building = FindBuilding(guids[i]);
            if (building != null && building.IsRebuilding)
            {
                building.EndRebuilding();
            }
        }
    }

    public void SceneFadeOut()
    {
        if (m_SceneFade == null)
            return;
        m_SceneFade.gameObject.SetActive(true);
        StartCoroutine(FadeScene(0f, 1f, false));
    }

    // Invoked by name from SceneFadeIn.
    private void CameraFadeIn()
    {
        if (m_SceneFade == null || !m_SceneFade.gameObject.activeInHierarchy)
            return;
        StartCoroutine(FadeScene(m_SceneFade.color.a, 0f, true));
    }

    // Invoked by name from SceneFadeIn after a combat: the theme background comes back.
    private void BackgroundFadeIn()
    {
        if (m_Background != null)
        {
            m_Background.SetActive(true);
        }
    }

    private IEnumerator FadeScene(float from, float to, bool hideAtEnd)
    {
        Color color = m_SceneFade.color;
        for (float t = 0f; t < SCENE_FADE_TIME; t += Time.deltaTime)
        {
            color.a = Mathf.Lerp(from, to, t / SCENE_FADE_TIME);
            m_SceneFade.color = color;
            yield return null;
        }
        color.a = to;
        m_SceneFade.color = color;
        if (hideAtEnd)
        {
            m_SceneFade.gameObject.SetActive(false);
        }
    }

    private void SetBackBackgroundTexture(Texture texture)
    {
        SetBackgroundTexture("Back", texture);
    }

    private void SetFrontBackgroundTexture(Texture texture)
    {
        SetBackgroundTexture("Front", texture);
    }

    private void SetSpaceBackgroundTexture(Texture texture)
    {
        SetBackgroundTexture("Space", texture);
    }

    // The theme background prefab holds one texture sprite per layer, named after the layer.
    private void SetBackgroundTexture(string layerName, Texture texture)
    {
        if (m_Background == null || texture == null)
            return;
        Transform layer = m_Background.transform.Find(layerName);
        if (layer == null)
            return;
        tk2dSpriteFromTexture sprite = layer.GetComponent<tk2dSpriteFromTexture>();
        if (sprite != null)
        {
            sprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        }
    }
}
