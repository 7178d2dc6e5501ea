/// <summary>
/// Stores a rectangular grid of T values and guards each single-cell read and write with a bounds
/// check. CreateCell must run before use: it discards the old grid, returns false without
/// allocating if either size is 0, and fills each cell with the given value. Out-of-range SetCell
/// calls return false and change nothing, while GetCell_Value and GetCell_Point return default(T)
/// instead of throwing. Clone copies another grid cell by cell, and ResetCell refills every cell.
/// </summary>
public class AStarCell<T>
{
	T[,] m_CellSlot;

    // Attributes
    int m_Rows;
	int m_Cols;

	// Methods        
	public AStarCell()
	{
		Reset();
	}        

	public void Reset() 
	{
		m_CellSlot = null;
		m_Rows = 0;
		m_Cols = 0;
	}

	public bool CreateCell(int Rows, int Cols, T InitValue)
	{
		Reset();

		if(Rows == 0 || Cols == 0) return false;

		m_Rows = Rows;
		m_Cols = Cols;

		m_CellSlot = new T[Rows,Cols];

		for(int i = 0; i < m_Rows; i++)    
		{
			for(int j = 0; j < m_Cols; j++) 
			{
				m_CellSlot[i,j] = InitValue;
			}
		}
		return true;
	}

	// Access
	//
	public int GetRows() 
	{
		return m_Rows;
	}
	public int GetCols() 
	{
		return m_Cols;
	}

	// Imlementation
	//
	public bool SetCell(int Row, int Col, T Value) 
	{
		if(Row < 0 || Row >= m_Rows || Col < 0 || Col >= m_Cols) 
		{
			return false;
		}

		m_CellSlot[Row, Col] = Value;

		return true;
	}
	public void ResetCell(T Value) 
	{
		for(int i = 0; i < m_Rows; i++) 
		{
			for(int j = 0; j < m_Cols; j++)
			{
				m_CellSlot[i, j] = Value;
			}
		}
	}        
	public bool SetCell_Row(int Row, T[] Data)
	{
		if(Row < 0 || Row >= m_Rows) return false;    
		if(Data == null) return false;

		for(int i = 0; i < m_Cols; i++) 
		{
			m_CellSlot[Row, i] = Data[i];
		}        
		return true;
	}

	public T GetCell_Point(int Row, int Col) 
	{
		if(Row < 0 || Row >= m_Rows || Col < 0 || Col >= m_Cols) 
		{
			return default(T);
		}
		return m_CellSlot[Row, Col];
	}
	public T GetCell_Value(int Row, int Col) 
	{
		if(Row < 0 || Row >= m_Rows || Col < 0 || Col >= m_Cols) 
		{
			return default (T);
		}
		return m_CellSlot[Row, Col];
	}
	public void Clone(AStarCell<T> Source)
	{
		if(Source == null) return;

		CreateCell(Source.GetRows(), Source.GetCols(), default(T));

		for(int i = 0; i < m_Rows; i++)
		{
			for(int j = 0; j < m_Cols; j++)
			{
				SetCell(i, j, Source.GetCell_Value(i, j));
			}
		}
	}

	AStarCell(AStarCell<T> rhs) {}
}
