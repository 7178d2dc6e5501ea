/*
 * Declares a two-field grid coordinate and plain per-tile records; BFSTileInfo.Reset sets tileID
 * and parentTileID to -1 and clears every other field.
 */
using System;

public struct S_Coor<T>
{
	public T x;
	public T z;
	public S_Coor(T _x, T _z)
	{
		x = _x;
		z = _z;
	}
};

public class BFSTileInfo
{
	public int tileID;
	public int type;
	public int status;
	public int score;
	public int parentTileID;
	public bool occupied;
	public BFSTileInfo()
	{
		Reset();
	}
	public void Reset()
	{
		tileID = -1;
		type = 0;
		status = 0;
		score = 0;
		parentTileID = -1;
		occupied = false;
	}
};

public class AdvanceInfo
{
	public int tileID;
	public int score;
	public AdvanceInfo()
	{
		tileID = Convert.ToInt32(-1);
		score = Convert.ToInt32(0);
	}
}
