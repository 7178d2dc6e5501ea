/*
 * Finds a route between two cells of a grid with A* search, where a cell is walkable only when its
 * value is 0. Callers size the grid with CreatePathMap, then call CreateArray, mark walkable
 * cells, set start and target, run FindPath and read GetPath. FindPath repeatedly pops the
 * cheapest item from a 1-based binary heap and lets CheckAdjacent open or re-cost its neighbours.
 * Per-cell grids hold each cell's list state, parent and G cost.
 */
using System;
using System.Collections.Generic;

public class AStar
{
	public const int PATH_FOUND = 1;
	public const int PATH_NONEXISTENT = 2;
	public const int Normal_G = 1;
	public const int Pricise_G = 2;

	/// <summary>
	/// CreatePathMap and ResetPathMap fill this with 1, so every cell starts blocked until
	/// SetPathMap writes 0.
	/// </summary>
	private AStarCell<short> m_PathMap = new AStarCell<short>();
	/// <summary>
	/// Compared with markers that rise by 2 each search, so values left by earlier searches never
	/// match and the grid needs no clearing between searches.
	/// </summary>
	AStarCell<int> m_whichList = new AStarCell<int> ();
	AStarCell<int> m_parentX = new AStarCell<int> ();
	AStarCell<int> m_parentZ = new AStarCell<int> ();
	AStarCell<int> m_Gcost = new AStarCell<int> ();

	int m_onOpenList, m_onClosedList = 10, m_notfinished = 0, m_notStarted = 0;
	int m_walkable = 0;
	int m_numOfOpenListItems;
	int m_newOpenListItemID;
	int m_iMapWidth, m_iMapHeight;
	/// <summary>
	/// Heap of item IDs; m_openX, m_openZ, m_Fcost and m_Hcost are indexed by item ID, not by heap
	/// position.
	/// </summary>
	int[] m_openList;
	int[] m_openX, m_openZ;
	int[] m_Fcost, m_Hcost;
	S_Coor<int> m_Start;
	S_Coor<int> m_Target;
	List<S_Coor<int> > m_vPath = new List<S_Coor<int> > ();
	int m_OptionG;
	bool m_bEnableAllDirect;

	public AStar()
	{
		m_OptionG = Pricise_G;
	}
	/// <summary>
	/// Call after CreatePathMap, which sets the sizes; the 2 extra slots allow 1-based heap
	/// positions and IDs. Start value 1 is below every list marker, so all cells read as unvisited.
	/// </summary>
	public void CreateArray()
	{
		m_openList = new int[m_iMapWidth * m_iMapHeight + 2];
		m_openX = new int[m_iMapWidth * m_iMapHeight + 2];
		m_openZ = new int[m_iMapWidth * m_iMapHeight + 2];
		m_Fcost = new int[m_iMapWidth * m_iMapHeight + 2];
		m_Hcost = new int[m_iMapWidth * m_iMapHeight + 2];
		m_whichList.CreateCell (m_iMapHeight, m_iMapWidth, 1);
		m_parentX.CreateCell (m_iMapHeight, m_iMapWidth, m_iMapHeight);
		m_parentZ.CreateCell (m_iMapHeight, m_iMapWidth, m_iMapWidth);
		m_Gcost.CreateCell (m_iMapHeight, m_iMapWidth, 1);
	}
	/// <summary>
	/// Returns false and keeps the previous start if the cell is out of range or not walkable.
	/// </summary>
	public bool SetStart(int X, int Z)
	{
		if (X > m_iMapHeight - 1 || X < 0)
			return false;
		if (Z > m_iMapWidth - 1 || Z < 0)
			return false;
		if (m_PathMap.GetCell_Value(X, Z) != m_walkable)
			return false;

		m_Start.x = X;
		m_Start.z = Z;
		return true;
	}
	public bool SetTarget(int X, int Z)
	{
		if (X > m_iMapHeight - 1 || X < 0)
			return false;
		if (Z > m_iMapWidth - 1 || Z < 0)
			return false;
		if (m_PathMap.GetCell_Value(X, Z) != m_walkable)
			return false;

		m_Target.x = X;
		m_Target.z = Z;
		return true;
	}

	public void CreatePathMap(int iWidth, int iHeight)
	{
		m_iMapWidth = iWidth;
		m_iMapHeight = iHeight;
		m_PathMap.CreateCell(m_iMapWidth, m_iMapHeight, 1);
	}
	public void SetPathMap(int Row, int Col, short Val)
	{
		m_PathMap.SetCell(Row, Col, Val);
	}
	public void ResetPathMap()
	{
		m_PathMap.ResetCell (1);
	}
	public short GetPathMap(int Row, int Col)
	{
		return m_PathMap.GetCell_Value(Row, Col);
	}

	/// <summary>
	/// Returns 0 instead of either constant if the cap of height*width iterations ends the loop
	/// first.
	/// </summary>
	public int FindPath()
	{
		int pathStatus = m_notfinished;
		int location;
		int X, Z;

		X = Z = 0;

		//////////////////////////////////////////////////
		// if start is the same as target, we are done!!
		if (m_Start.x == m_Target.x && m_Start.z == m_Target.z)
		{
			return PATH_NONEXISTENT;
		}
		//////////////////////////////////////////////////
		// if target is is not walkable, no path found!!
		if (m_PathMap.GetCell_Value(m_Target.x, m_Target.z) != m_walkable)
		{
			return PATH_NONEXISTENT;
		}
		//////////////////////////////////////////////////
		// if start is not walkable, no path found!!
		if (m_PathMap.GetCell_Value(m_Start.x, m_Start.z) != m_walkable)
		{
			return PATH_NONEXISTENT;
		}
		InitValueSetting ();
		//////////////////////////////////////////////////
		int count = 0;
		do
		{
			if (m_numOfOpenListItems == 0)
			{
				pathStatus = PATH_NONEXISTENT;
				break;
			}

			// Pops the lowest-F item and closes its cell so it is not reopened during this search.
			location = m_openList [1];
			X = m_openX[location];
			Z = m_openZ[location];

			m_whichList.SetCell(X, Z, m_onClosedList);

			m_openList[1] = m_openList[m_numOfOpenListItems];
			m_numOfOpenListItems -= 1;

			DownHeap (1);
			CheckAdjacent (X, Z);
			// Stops when the target is opened, not when it is popped; its parent at that moment
			// fixes the route.
			if (m_whichList.GetCell_Value (m_Target.x, m_Target.z) == m_onOpenList) {
				pathStatus = PATH_FOUND;
				break;
			}
			count++;
		} while(count <= m_iMapHeight * m_iMapWidth);

		if (pathStatus == PATH_FOUND) {
			ReadPath ();
		}
		return pathStatus;
	}
	/// <summary>
	/// Same list instance on every call; only a successful FindPath refills it, so after a failure
	/// it still holds the previous route.
	/// </summary>
	public List<S_Coor<int> > GetPath()
	{
		return m_vPath;
	}

	/// <summary>
	/// The first search uses closed 12 and open 11, the next 14 and 13; past 1,000,000 the grid is
	/// reset to 0 and the count restarts.
	/// </summary>
	void InitValueSetting()
	{
		if (m_onClosedList > 1000000) {
			for (int i = 0; i < m_iMapHeight; i++) {
				for (int j = 0; j < m_iMapWidth; j++) {
					m_whichList.SetCell (i, j, m_notStarted);
				}
			}
			m_onClosedList = 10;
		}
		m_onClosedList = m_onClosedList + 2;
		m_onOpenList = m_onClosedList - 1;
		m_newOpenListItemID = 0;
		m_numOfOpenListItems = 1;
		// The start is item 1; the first neighbour added later reuses ID 1, after the start's
		// coordinates were already read.
		m_openList[1] = 1;
		int location = m_openList[1];
		m_openX[location] = m_Start.x;
		m_openZ[location] = m_Start.z;
		m_Gcost.SetCell(m_Start.x, m_Start.z, 0);
	}

	/// <summary>
	/// Walks parents from target back to start, then adds the start and reverses: start (0,0),
	/// target (0,2) reached via (0,1) gives (0,0),(0,1),(0,2).
	/// </summary>
	void ReadPath()
	{
		m_vPath.Clear ();

		int fromXval = m_Target.x;
		int fromZval = m_Target.z;
		int onPathX = fromXval;
		int onPathZ = fromZval;

		do
		{
			S_Coor<int> coor;
			coor.x = onPathX;
			coor.z = onPathZ;
			m_vPath.Add(coor);

			coor.x = m_parentX.GetCell_Value (onPathX, onPathZ);
			coor.z = m_parentZ.GetCell_Value (onPathX, onPathZ);

			onPathX = coor.x;
			onPathZ = coor.z;

		} while (onPathX != m_Start.x || onPathZ != m_Start.z);

		m_vPath.Add (m_Start);
		m_vPath.Reverse ();
	}

	/// <summary>
	/// Scans the 3x3 block around the just-closed parent, which itself is skipped as closed;
	/// diagonals count only after SetDirection(true).
	/// </summary>
	void CheckAdjacent(int parentXval, int parentZval)
	{
		for (int j = parentZval - 1; j <= parentZval + 1; j++) 
		{
			for (int i = parentXval - 1; i <= parentXval + 1; i++)
			{
				if (i >= 0 && j >= 0 && i < m_iMapWidth && j < m_iMapHeight) {
					if (m_whichList.GetCell_Value (i, j) != m_onClosedList) {
						if ((m_bEnableAllDirect == true) || ((j != parentZval - 1 || i != parentXval - 1) &&
							(j != parentZval - 1 || i != parentXval + 1) &&
							(j != parentZval + 1 || i != parentXval - 1) &&
							(j != parentZval + 1 || i != parentXval + 1))) {
							// Both orthogonal cells between the parent and this neighbour must be
							// walkable as well, so a diagonal move cannot cut a blocked corner.
							if (m_PathMap.GetCell_Value (parentXval, j) == m_walkable && m_PathMap.GetCell_Value (i, parentZval) == m_walkable && (m_PathMap.GetCell_Value (i, j) == m_walkable)) {
								if (m_whichList.GetCell_Value (i, j) != m_onOpenList) {
									m_numOfOpenListItems = m_numOfOpenListItems + 1;
									m_newOpenListItemID = m_newOpenListItemID + 1;

									AddToOpenList (m_newOpenListItemID, m_numOfOpenListItems, i, j, parentXval, parentZval);
								} else if (m_OptionG == Pricise_G) {
									CheckItemGValue (i, j, parentXval, parentZval);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Sifts down toward the cheaper child; with &gt;= ties also move down, stopping when every
	/// child costs strictly more or none exists.
	/// </summary>
	void DownHeap(int pos)
	{
		int value;
		int cPos = pos;
		while (cPos * 2 <= m_numOfOpenListItems)
		{
			// compare sub-nodes
			pos = cPos;
			if (2 * pos + 1 <= m_numOfOpenListItems)
			{
				if (m_Fcost[m_openList[pos]] >= m_Fcost[m_openList[2 * pos]])
				{
					cPos = 2 * pos;
				}
				if (m_Fcost[m_openList[cPos]] >= m_Fcost[m_openList[2 * pos + 1]])
				{
					cPos = 2 * pos + 1;
				}

			}
			else
			{
				if (2 * pos <= m_numOfOpenListItems)
				{
					if (m_Fcost[m_openList[pos]] >= m_Fcost[m_openList[2 * pos]])
					{
						cPos = 2 * pos;
					}
				}
			}

			if (pos == cPos)
				break;

			// swap if parent > child
			value = m_openList[pos];
			m_openList[pos] = m_openList[cPos];
			m_openList[cPos] = value;
		}
	}
	/// <summary>
	/// Sifts up while the item's F is not above its parent's, ending at the root.
	/// </summary>
	void UpHeap(int pos)
	{
		int parentNode;
		int value;
		for (; pos != 1; pos /= 2)
		{
			parentNode = m_openList[pos/2];
			value = m_openList[pos];
			if (m_Fcost[value] > m_Fcost[parentNode])
			{
				break;
			}
			value = m_openList[pos/2];
			m_openList[pos/2] = m_openList[pos];
			m_openList[pos] = value;
		}
	}
	void ReorderAllHeap()
	{
		for (int i = m_numOfOpenListItems / 2; i > 0; i--)
		{
			DownHeap(i);
		}
	}
	/// <summary>
	/// pos is the heap slot, newItemID the item slot; a straight step from a parent with G 20 gives
	/// G 30, and F = G + H.
	/// </summary>
	void AddToOpenList(int newItemID, int pos, int X, int Z, int parentXval, int parentZval)
	{
		m_openList[pos] = newItemID;
		m_openX[newItemID] = X;
		m_openZ[newItemID] = Z;

		int newGCost = Convert.ToInt32 (GCost (X, Z, parentXval, parentZval));
		int parentGCost = m_Gcost.GetCell_Value (parentXval, parentZval);
		int currGCost = parentGCost + newGCost;
		m_Gcost.SetCell (X, Z, currGCost);

		// figure out H and F cost of this node
		m_Hcost[newItemID] = HCost (X, Z);
		m_Fcost[newItemID] = m_Gcost.GetCell_Value (X, Z) + m_Hcost[newItemID];

		m_parentX.SetCell(X, Z, parentXval);
		m_parentZ.SetCell(X, Z, parentZval);

		m_whichList.SetCell(X, Z, m_onOpenList);
		UpHeap(pos);
	}
	/// <summary>
	/// If this parent gives a cheaper G, reparents the cell; H is unchanged, so F only falls and
	/// sifting up suffices.
	/// </summary>
	void CheckItemGValue(int X, int Z, int parentXval, int parentZval)
	{
		int newGCost = Convert.ToInt32(GCost (X, Z, parentXval, parentZval));
		int parentGCost = m_Gcost.GetCell_Value(parentXval, parentZval);
		int currGCost = parentGCost + newGCost;
		// Check If this is a better path to this node
		if (currGCost < m_Gcost.GetCell_Value(X, Z)) {
			// The new path is better - entered its parent and
			// make sure this node is in on the open list
			m_parentX.SetCell(X, Z, parentXval);
			m_parentZ.SetCell(X, Z, parentZval);
			m_Gcost.SetCell(X, Z, currGCost);
			int location = LookForItem(X, Z);
			int itemID = m_openList[location];
			m_Fcost[itemID] = m_Gcost.GetCell_Value(X, Z) + m_Hcost[itemID];
			// Rearrange the open list since one thing changed
			UpHeap(location);
		}
	}


	// Gcost is generally the distance between parent 
	// node and child node: 10(horiz/vert), 14(diag) when
	// m_bEnableAllDirect==true, otherwise 100(diag)
	int GCost(int X, int Z, int parentX, int parentZ)
	{
		int tmpGCost;
		//  figure out what the G cost would be
		if ((Math.Abs(X - parentX) == 1) && (Math.Abs(Z - parentZ) == 1))
		{
			if (m_bEnableAllDirect == false)
				tmpGCost = Convert.ToInt32(100);
			else
				tmpGCost = Convert.ToInt32(14);
		}
		else
		{
			tmpGCost = Convert.ToInt32(10);
		}
		return tmpGCost;
	}

	// HCost is the estimated distance between current node and
	// target.  H is 'heuristic' meaning it is a guess.

	int HCost(int X, int Z)
	{
		// From (2,3) to target (5,1): 10*(3+2) = 50.
		int cost = 10 * (Math.Abs(X - m_Target.x) + Math.Abs(Z - m_Target.z));
		return cost;
	}

	/// <summary>
	/// Linear scan of the heap; returns 1 when (X, Z) is not on the open list.
	/// </summary>
	int LookForItem(int X, int Z)
	{
		for (int i = 1; i <= m_numOfOpenListItems; i++)
		{
			int itemID = m_openList[i];
			if (m_openX[itemID] == X && m_openZ[itemID] == Z)
			{
				return Convert.ToInt32(i);
			}
		}
		return Convert.ToInt32(1);
	}

	public void SetDirection(bool Rs)
	{
		m_bEnableAllDirect = Rs;
	}
};
