using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One game table: rows of T keyed by their GUID, kept in the order they were added. Making a
/// table registers it with GameDataDB under its file name.
/// </summary>
public class T_GameDB<T> : I_GameDB
{
	private string m_FileName;
	private Dictionary<int, T> m_Data = new Dictionary<int, T>();
	private List<T> m_Order = new List<T>();
	private int m_OrderIndex = 0;

	public T_GameDB(string FileName)
	{
		m_FileName = FileName;
		GameDataDB.AddGameDB(this, FileName);
	}

	/// <summary>
	/// Each string is one JSON row; rows that do not parse are logged and skipped.
	/// </summary>
	public void AddDataFromString(List<string> Content)
	{
		foreach (string str in Content)
		{
			object Row = GameDataDB.CovertDataToObject<T>(m_FileName, str);
			if (Row is T)
			{
				AddData((T)Row);
			}
		}
	}

	/// <summary>
	/// A row whose GUID is already in the table replaces the old row in its place. Rows are
	/// I_BaseDBF, which gives the GUID.
	/// </summary>
	public void AddData(T Row)
	{
		int GUID = ((I_BaseDBF)Row).GetGUID();
		T Old;
		if (m_Data.TryGetValue(GUID, out Old))
		{
			Debug.LogWarning("[" + m_FileName + "] GUID " + GUID + " is in the table twice; the later row is kept");
			m_Order[m_Order.IndexOf(Old)] = Row;
		}
		else
		{
			m_Order.Add(Row);
		}
		m_Data[GUID] = Row;
	}

	/// <summary>
	/// Null when no row has this GUID.
	/// </summary>
	public T GetData(int GUID)
	{
		T Row;
		m_Data.TryGetValue(GUID, out Row);
		return Row;
	}

	public int GetDataSize()
	{
		return m_Order.Count;
	}

	/// <summary>
	/// Walks the rows in table order through a shared cursor that ResetByOrder puts back at the
	/// start; past the last row it gives null.
	/// </summary>
	public T GetDataByOrder()
	{
		if (m_OrderIndex >= m_Order.Count)
		{
			return default(T);
		}
		return m_Order[m_OrderIndex++];
	}

	public void ResetByOrder()
	{
		m_OrderIndex = 0;
	}

	public void Clear()
	{
		m_Data.Clear();
		m_Order.Clear();
		m_OrderIndex = 0;
	}
}
