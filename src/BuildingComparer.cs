/*
 * Orders building tiles by their data value, so ascending sorts put smaller values first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuildingComparer : IComparer<S_BuildingTile>
{
	public int Compare(S_BuildingTile x, S_BuildingTile y)
	{ 
		if (x.data > y.data)
			return 1;
		if (x.data == y.data)
			return 0;
		else
			return -1;
	}
}
