using System.Collections.Generic;

/// <summary>
/// Everything a combat replay needs: the result, both sides' role data, the defender's map and
/// the recorded actions.
/// </summary>
public class ReplayData
{
    public JSONPG_StoC_PrepareCombatResult pvpPrepareCombatResult;
    public int completeGold;
    public int completeSP;
    public int completeStar;
    public int completePercentage;

    public S_BaseRoleData offenseSideBaseRoleData;
    public int offenseSideDefaultEnergyPoint;
    public List<S_CitizenData> offenseSideCitizenData;
    public S_BarrackData offenseSideBarrackData;

    public S_BaseRoleData defenseSideBaseRoleData;
    public List<S_RoadData> defenseSideRoadData;
    public List<S_BuildingData> defenseSideBuildingData;
    public List<S_TrapData> defenseSideTrapData;
    public List<S_CitizenData> defenseSideCitizenData;
    public List<S_BuildingCombatData> defenseSideBuildingCombatData;

    public List<ReplayKeyData> replayKeyData;
}
