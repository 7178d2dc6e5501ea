/*
 * Message-service payload that carries a MessageData and a CallbackResult; the two-argument
 * constructor leaves result at Cancel, the zero value, and messageData null.
 */
using UnityEngine;

public class MessageQueueMessage : GameFramework.Message
{

	public MessageData.CallbackResult result
	{
		get;
		private set;
	}

	public MessageData messageData
	{
		get;
		private set;
	}


	public MessageQueueMessage(ENUM_MessageID emMessageID, object sender) : base(emMessageID, sender)
	{}

	public MessageQueueMessage(ENUM_MessageID emMessageID, object sender, MessageData.CallbackResult result, MessageData messageData) : base(emMessageID, sender)
	{
		this.messageData = messageData;
		this.result = result;

	}
}
