using MsgPack.Serialization;

///<summary>
///遊客 - 資料庫設計 (流浪NPC)
///</summary>
public class TouristTemplete
{
	/// <summary>
	/// The member keys are positional in MessagePack. Keep 0 and 1 stable for stored data.
	/// </summary>
	[MessagePackMember(0)] public int TempleteID;	// 模板ID 
	[MessagePackMember(1)] public string ResourceID;	//動畫資源ID
	
}
