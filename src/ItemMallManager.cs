using System.Collections.Generic;

/// <summary>
/// Runs purchases that carry a follow-up. A purchase sent through AddUseDataAndItemMallBuy is kept
/// with its use type (sent as the packet's value3 and echoed back by the server); when its result
/// arrives, ProcessUseData does the step the player asked for: build the new building, upgrade the
/// building, or buy the goods once the missing gold or soul has been bought.
/// </summary>
public class ItemMallManager
{
    class S_UseData
    {
        public int itemDBFID;
        public int value1;
        public ENUM_ItemMallUseType useType;
    }

    List<S_UseData> m_UseDataList = new List<S_UseData>();

    /// <summary>
    /// Checks the values that a follow-up needs: for the building steps value1 is a building still
    /// being built or upgraded; for the goods steps value1 is the goods and value2 the shortfall.
    /// A plain purchase (use type 0) always passes.
    /// </summary>
    public static bool CheckCanItemMallBuy(int itemDBFID, int count, int value1, int value2, ENUM_ItemMallUseType useType)
    {
        switch (useType)
        {
            case ENUM_ItemMallUseType.BuildingCompleteThenBulidNewConfirm:
            case ENUM_ItemMallUseType.BuildingCompleteThenBuildingUpgrad:
                {
                    S_BuildingData buildingData = null;
                    Project2App.instance.roleSystem.GetRoleData().buildingData.TryGetValue(value1, out buildingData);
                    if (buildingData == null)
                        return false;
                    return buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Build || buildingData.state == ENUM_BuildingState.ENUM_BuildingState_Upgrade;
                }
            case ENUM_ItemMallUseType.ItemMallBuyGoldGoods:
            case ENUM_ItemMallUseType.ItemMallBuySoulGoods:
                return GameDataDB.ItemMallDB.GetData(value1) != null && value2 > 0;
        }
        return true;
    }

    /// <summary>
    /// Sends the purchase; only a purchase that was sent is kept for its follow-up.
    /// </summary>
    public void AddUseDataAndItemMallBuy(int itemDBFID, int count, int value1, int value2, ENUM_ItemMallUseType useType)
    {
        if (!JsonSlot_ItemMall.ItemMallBuy(itemDBFID, count, value1, value2, (int)useType, 0))
            return;

        S_UseData useData = new S_UseData();
        useData.itemDBFID = itemDBFID;
        useData.value1 = value1;
        useData.useType = useType;
        m_UseDataList.Add(useData);
    }

    /// <summary>
    /// Called with the values of a successful purchase result. A result that matches no kept
    /// purchase (a plain purchase) does nothing.
    /// </summary>
    public void ProcessUseData(int itemDBFID, int count, int value1, int value2, ENUM_ItemMallUseType useType, int value4)
    {
        int index = m_UseDataList.FindIndex(d => d.itemDBFID == itemDBFID && d.value1 == value1 && d.useType == useType);
        if (index < 0)
            return;
        m_UseDataList.RemoveAt(index);

        switch (useType)
        {
            case ENUM_ItemMallUseType.BuildingCompleteThenBulidNewConfirm:
                // The finished building freed its worker, who now takes the new building.
                if (Project2App.instance.mapManager != null)
                    Project2App.instance.mapManager.CheckLeftWorkerAndBulidNewBuildingConfirm();
                break;
            case ENUM_ItemMallUseType.BuildingCompleteThenBuildingUpgrad:
                if (Singleton<GUIInfoAndUpgrade>.m_IsAwake && Singleton<GUIInfoAndUpgrade>.instance.gameObject.activeInHierarchy)
                    Singleton<GUIInfoAndUpgrade>.instance.UpgradeButtonClick();
                break;
            case ENUM_ItemMallUseType.ItemMallBuyGoldGoods:
            case ENUM_ItemMallUseType.ItemMallBuySoulGoods:
                // The shortfall is bought; the goods themselves are bought now.
                JsonSlot_ItemMall.ItemMallBuy(value1, 1, 0, 0, 0, 0);
                break;
        }
    }
}
