namespace Robot
{
    /// <summary>
    /// 對本地 client 要呈現的網路現象
    /// </summary>
    public abstract class NetConnectionBase
    {

    }
}
