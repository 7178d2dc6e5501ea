/// <summary>
/// A plain data record for one command entry: ID, display order, type, command text, parameter and
/// description.
/// </summary>
public class S_GMCommand
{
	public int guid = 0;                                    //指令GUID
	public int order = 0;                                   //顯示順序
	public ENUM_GMCommandType type;                         //類別
	public string Command;                                  //命令內容
	public string Parameter;                                //參數
	public string Description;                              //說明
}
