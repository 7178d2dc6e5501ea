using System.Collections.Generic;
using Robot;

/// <summary>
/// Breadth-first search over the map grid, one cell a map tile, laid out as MapManager's tiles
/// (index = x + y * sizeX). CombatManager marks roads (1) and buildings that can be attacked (2);
/// 0 is open ground or a destroyed building. Searches walk over roads only, in four directions.
/// </summary>
public class BFS
{
	public const int TILE_NONE = 0;
	public const int TILE_ROAD = 1;
	public const int TILE_BUILDING = 2;

	static readonly int[] s_StepX = { 1, -1, 0, 0 };
	static readonly int[] s_StepZ = { 0, 0, 1, -1 };

	BFSTileInfo[] m_Tiles;
	int m_iMapWidth, m_iMapHeight;
	S_Coor<int> m_ZoneStart;
	S_Coor<int> m_Start;
	bool m_bMapReady;
	/// <summary>
	/// Search counter. A tile whose status equals it was reached by the current search, so marks
	/// of earlier searches need no clearing.
	/// </summary>
	int m_Search;
	Queue<int> m_Open = new Queue<int>();
	List<AdvanceInfo> m_AdvanceList = new List<AdvanceInfo>();

	/// <summary>
	/// (startX, startY) seeds the occupy zone; CombatManager passes the teleport.
	/// </summary>
	public void CreateMap(int sizeX, int sizeY, int startX, int startY)
	{
		m_iMapWidth = sizeX;
		m_iMapHeight = sizeY;
		m_Tiles = new BFSTileInfo[sizeX * sizeY];
		for (int i = 0; i < m_Tiles.Length; i++)
		{
			m_Tiles[i] = new BFSTileInfo();
			m_Tiles[i].tileID = i;
		}
		m_ZoneStart = new S_Coor<int>(startX, startY);
		m_Start = m_ZoneStart;
		m_Search = 0;
		m_bMapReady = false;
		m_AdvanceList.Clear();
	}

	public void SetTileType(int x, int z, int type)
	{
		int index = TileIndex(x, z);
		if (index >= 0)
			m_Tiles[index].type = type;
	}

	public void SetMapReady()
	{
		m_bMapReady = true;
	}

	public void SetStartPoint(int x, int z)
	{
		m_Start = new S_Coor<int>(x, z);
	}

	/// <summary>
	/// Finds the nearest building tile of type1 or type2 (both NULL: any building) reachable from
	/// the start point over roads. Returns the number of tiles on that path, start and target
	/// included, with the target in (x, z); -1 when there is none. Other buildings block the way.
	/// </summary>
	public int FindTarget(ref int x, ref int z, ENUM_UnitType type1, ENUM_UnitType type2)
	{
		if (!m_bMapReady || !Seed(m_Start))
			return -1;

		while (m_Open.Count > 0)
		{
			int cur = m_Open.Dequeue();
			BFSTileInfo tile = m_Tiles[cur];
			if (tile.type == TILE_BUILDING)
			{
				if (IsWanted(cur, type1, type2))
				{
					x = cur % m_iMapWidth;
					z = cur / m_iMapWidth;
					return tile.score + 1;
				}
				// Seeds (score 0) still spread, so a start inside a footprint can leave it.
				if (tile.score > 0)
					continue;
			}
			for (int d = 0; d < 4; d++)
			{
				int next = Neighbour(cur, d);
				if (next < 0 || m_Tiles[next].status == m_Search || m_Tiles[next].type == TILE_NONE)
					continue;
				Visit(next, cur);
				m_Open.Enqueue(next);
			}
		}
		return -1;
	}

	/// <summary>
	/// Grows the occupied zone from the teleport over roads. A road beside a standing building
	/// (type 2 on one of its four sides, as SetRoadProtect counts) is held and stops the zone there,
	/// until the building is destroyed and cleared to 0. The roads occupied by this call, new ones
	/// only, go to GetAdvanceList in search order.
	/// </summary>
	public void OccupyZoneUpdate()
	{
		m_AdvanceList.Clear();
		if (!m_bMapReady || !Seed(m_ZoneStart))
			return;

		while (m_Open.Count > 0)
		{
			int cur = m_Open.Dequeue();
			for (int d = 0; d < 4; d++)
			{
				int next = Neighbour(cur, d);
				if (next < 0 || m_Tiles[next].status == m_Search || m_Tiles[next].type != TILE_ROAD)
					continue;
				Visit(next, cur);
				if (IsProtected(next))
					continue;
				m_Open.Enqueue(next);

				// A road of several tiles is announced once, by its main tile, which is the tile
				// that Tile.SetRoadOccupied and IsRoadOccupied work on.
				int road = MainPartIndex(next);
				if (!m_Tiles[road].occupied)
				{
					m_Tiles[road].occupied = true;
					AdvanceInfo info = new AdvanceInfo();
					info.tileID = road;
					info.score = m_Tiles[next].score;
					m_AdvanceList.Add(info);
				}
			}
		}
	}

	/// <summary>
	/// Tile index to score (steps from the teleport) of the roads the last OccupyZoneUpdate
	/// occupied, nearest first.
	/// </summary>
	public IEnumerable<KeyValuePair<int, int>> GetAdvanceList()
	{
		for (int i = 0; i < m_AdvanceList.Count; i++)
			yield return new KeyValuePair<int, int>(m_AdvanceList[i].tileID, m_AdvanceList[i].score);
	}

	/// <summary>
	/// Starts a new search at start. A start inside a unit that is neither road nor target (the
	/// teleport) seeds that unit's whole footprint, read from the map, so the search can leave it
	/// on any side. False when the start is off the map.
	/// </summary>
	bool Seed(S_Coor<int> start)
	{
		m_Open.Clear();
		m_Search++;
		int index = TileIndex(start.x, start.z);
		if (index < 0)
			return false;
		Visit(index, -1);
		m_Open.Enqueue(index);

		ENUM_UnitType unitType = GetMapType(index);
		if (m_Tiles[index].type != TILE_NONE || unitType == ENUM_UnitType.ENUM_UnitType_NULL ||
			unitType == ENUM_UnitType.ENUM_UnitType_Landform || unitType == ENUM_UnitType.ENUM_UnitType_Road)
			return true;

		List<int> footprint = new List<int>();
		footprint.Add(index);
		for (int i = 0; i < footprint.Count; i++)
		{
			for (int d = 0; d < 4; d++)
			{
				int next = Neighbour(footprint[i], d);
				if (next < 0 || m_Tiles[next].status == m_Search || m_Tiles[next].type != TILE_NONE || GetMapType(next) != unitType)
					continue;
				Visit(next, -1);
				m_Open.Enqueue(next);
				footprint.Add(next);
			}
		}
		return true;
	}

	void Visit(int index, int parent)
	{
		m_Tiles[index].status = m_Search;
		m_Tiles[index].parentTileID = parent;
		m_Tiles[index].score = (parent < 0) ? 0 : m_Tiles[parent].score + 1;
	}

	bool IsWanted(int index, ENUM_UnitType type1, ENUM_UnitType type2)
	{
		if (type1 == ENUM_UnitType.ENUM_UnitType_NULL && type2 == ENUM_UnitType.ENUM_UnitType_NULL)
			return true;
		ENUM_UnitType type = GetMapType(index);
		return (type1 != ENUM_UnitType.ENUM_UnitType_NULL && type == type1) ||
			(type2 != ENUM_UnitType.ENUM_UnitType_NULL && type == type2);
	}

	bool IsProtected(int index)
	{
		for (int d = 0; d < 4; d++)
		{
			int next = Neighbour(index, d);
			if (next >= 0 && m_Tiles[next].type == TILE_BUILDING)
				return true;
		}
		return false;
	}

	int TileIndex(int x, int z)
	{
		if (m_Tiles == null || x < 0 || z < 0 || x >= m_iMapWidth || z >= m_iMapHeight)
			return -1;
		return x + z * m_iMapWidth;
	}

	int Neighbour(int index, int direction)
	{
		return TileIndex(index % m_iMapWidth + s_StepX[direction], index / m_iMapWidth + s_StepZ[direction]);
	}

	static Tile GetMapTile(int index)
	{
		if (Project2App.instance == null || Project2App.instance.mapManager == null)
			return null;
		return Project2App.instance.mapManager.GetTile((uint)index);
	}

	static ENUM_UnitType GetMapType(int index)
	{
		Tile tile = GetMapTile(index);
		return (tile == null) ? ENUM_UnitType.ENUM_UnitType_NULL : tile.GetTileType();
	}

	int MainPartIndex(int index)
	{
		Tile tile = GetMapTile(index);
		if (tile == null || tile.GetMainPartTile() == null)
			return index;
		int main = (int)tile.GetMainPartTile().GetIndex();
		return (main >= 0 && main < m_Tiles.Length) ? main : index;
	}
}
