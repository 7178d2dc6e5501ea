/*
 * Holds one map's cleared, building and road tile lists and converts them to and from JSON with
 * LitJson. Loading reads a fixed text resource, parses it into a temporary instance and takes over
 * its lists. Saving writes the whole object as JSON to a fixed file under the project's Resources
 * folder.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.IO;

public class TileMapData {

	public List<S_ClearTile> clears;
	public List<S_BuildingTile> buildings;
	public List<S_RoadTile> roads;

	public TileMapData ()
	{
		clears = new List<S_ClearTile>();
		buildings = new List<S_BuildingTile>();
		roads = new List<S_RoadTile>();

	}

	public bool LoadFromFile ()
	{
        string file_path = "Map Data/Map001";

        Debug.Log("Map file:" + file_path + " Loading...");

        // Resources.Load takes the path relative to a Resources folder and without extension, so
        // this points at the same Map001.txt that SaveToFile writes.
        TextAsset mapRes = Resources.Load(file_path, typeof(TextAsset)) as TextAsset;
        // An empty file counts as a failed load, so the current lists stay unchanged.
        if (mapRes == null || mapRes.text.Length == 0)
        {
            Debug.LogError("無法載入[" + file_path + "]");
            return false;
        }
        else
        {

            ParseJson(mapRes.text);
            Debug.Log("Map file:" + file_path + " OK.");
            return true;

        }

    }

	public void ParseJson (string JsonString)
	{
		TileMapData mapData = JsonMapper.ToObject<TileMapData> (JsonString); 

		// The cleared tiles, buildings and roads are all taken from the parsed map.
		this.clears = mapData.clears;
		this.buildings = mapData.buildings;
		this.roads = mapData.roads;

	}

	public bool SaveToFile ()
	{

		string file_path = Application.dataPath + "/Mit Assets/Resources/Map Data/Map001.txt";

		StreamWriter writer = new StreamWriter (file_path);
		if (writer != null) {

			string data = JsonMapper.ToJson (this);
			writer.Write (data);
			writer.Close ();

			return true;

		} else {

			return false;

		}

	}
}
