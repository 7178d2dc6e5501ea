/// <summary>
/// A purchased item mall entry and how many were bought.
/// </summary>
public class S_ItemMallBuyHistory
{
    public int itemDBFID;
    public int count;
}
