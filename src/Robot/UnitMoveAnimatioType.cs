namespace Robot
{
    /// <summary>
    /// Animation states of a moving unit, the keys of PrefabManager.UnitMoveAniName.
    /// </summary>
    public enum UnitMoveAnimatioType
    {
        Idle = 0,
        Run = 1,
        Attack = 2
    }
}
