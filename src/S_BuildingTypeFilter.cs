/// <summary>
/// The building list's filter: the build type shown and the six checkbox filters.
/// </summary>
public class S_BuildingTypeFilter
{
    public ENUM_BuildingListBuildingSortType m_Type;
    public bool[] type = new bool[(int)ENUM_BuildingListBuildingSortType.Max];
}

/// <summary>
/// The building list's sort key and direction.
/// </summary>
public class S_BuildingAttributeSort
{
    public ENUM_BuildingListAttributeSortType sortType;
    public bool reverseSort;
}
