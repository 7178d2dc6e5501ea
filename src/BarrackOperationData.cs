/// <summary>
/// One barrack change kept until it is sent to the server.
/// </summary>
public class BarrackOperationData
{
    public ENUM_BarrackDeployType DeployType;
    public int SlotID;
    public int CitizenGUID;
    public bool AutoLock;
}
