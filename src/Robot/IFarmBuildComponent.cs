namespace Robot
{
    // A building part of the farm, listed in PrefabManager.farmBuildComponents. No code calls a member.
    public interface IFarmBuildComponent
    {
    }
}
