using MsgPack.Serialization;

///<summary>
///遊客 - 資料 (流浪NPC)
///</summary>
public class TouristData
{
	//流客 GUID : 一個遊客顯示的時候 , 建一個唯一的ID 方便之後互動
	[MessagePackMember(0)] public int GUID;
	/// <summary>
	/// The MessagePack member keys 0 and 1 define the serialized layout, so renumbering them breaks
	/// existing data.
	/// </summary>
	[MessagePackMember(1)] public int TempleteID;	//遊客的外觀模板ID , 指定哪一個Npc
}
