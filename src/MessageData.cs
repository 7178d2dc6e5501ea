///<summary>
///主訊息資料
///</summary>
public class MessageData
{
	public enum CallbackResult:int
	{
		Cancel				= 0,
		OK					= 1,
	}

	public enum DataType:int
	{
		NormalMessage				= 0,	//一般提示訊息
	}

	/// <summary>
	/// Handlers receive the result together with the message itself, so one callback can serve
	/// several messages.
	/// </summary>
	public delegate void Callback(CallbackResult result , MessageData  message);

	public DataType		type {get;private set;}
	public string		message{get;private set;}	//訊息內容
	public Callback		callback{get;private set;}
	
	/// <summary>
	/// The properties have private setters, so the values are fixed once constructed.
	/// </summary>
	public MessageData(DataType type,string message, Callback callback)
	{
		this.type = type;
		this.message = message;
		this.callback = callback;
	}
	
}
