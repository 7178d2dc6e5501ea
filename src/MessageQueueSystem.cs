using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MessageQueueSystem
{
	/// <summary>
	/// This is null until getInstance is called. Show depends on getInstance and initialize having
	/// run first.
	/// </summary>
	private static MessageQueueSystem instance;

	private GameFramework.IMessageService messageService;
	private Queue<MessageData> messageQueue;
	private MessageData currentMessage;

	/// <summary>
	/// 顯示Message
	/// </summary>
	public static void Show(MessageData messageData)
	{
		instance.addNewMessage(messageData);
	}






	public static MessageQueueSystem getInstance()
	{
		if (instance == null)
		{
			instance = new MessageQueueSystem();
		}
		return instance;
	}

	private MessageQueueSystem()
	{

	}

	public void initialize(GameFramework.IMessageService messageService)
	{
		this.messageService = messageService;
		// The queue is created here, so addNewMessage and removeAll need initialize to have run.
		messageQueue = new Queue<MessageData>();

		messageService.RegisterListener(ENUM_MessageID.MESSAGE_QUEUE_CLOSE_UI, closeUIHandler);
	}

	private void addNewMessage(MessageData messageObject)
	{
        Debug.Log("addNewMessage");
		//加入queue list
		messageQueue.Enqueue(messageObject);

		//沒有正在執行的 message
		if (currentMessage == null)
		{
			nextMessage();
		}
	}


	public void removeAll()
	{
		messageQueue.Clear();
		// After clearing, this sends MESSAGE_QUEUE_IS_EMPTY and resets currentMessage.
		nextMessage();
	}

	//交由update轉換
	public void update()
	{
		//messageData 不為空 , 存在queue , 且沒有目前顯示的訊息
		//則顯示messageData
		if (messageQueue != null && messageQueue.Count > 0 && currentMessage == null)
		{
			nextMessage();
		}

	}

	//===========================================================

	//顯示使用api
	private void nextMessage()
	{
		//結束queue內所有訊息顯示 , 將目標訊息清空
		if (messageQueue.Count == 0)
		{
			currentMessage = null;
			// The message is sent synchronously, so listeners run before this returns.
			messageService.SendSynMessage(new MessageQueueMessage(ENUM_MessageID.MESSAGE_QUEUE_IS_EMPTY,this));
		}
		else  //取出下一個message , 並發送出子系統通知 , 將message顯示出來
		{
			// Peek, not Dequeue, is used here. closeUIHandler removes the message once its box
			// closes.
			currentMessage = messageQueue.Peek();
			messageService.SendSynMessage(new MessageQueueMessage(ENUM_MessageID.MESSAGE_QUEUE_SHOW_MESSAGE, this, MessageData.CallbackResult.Cancel, currentMessage ));
		}
	}

	//接到message_queue_close_ui → 移除message並呼叫nextMessage()
	// -- > 代表 MessagBox正常關閉了 , 接下來請求下一個msg顯示 
	private void closeUIHandler(GameFramework.Message message)
	{
		// The queue may already be empty if removeAll ran while a box was shown. Dequeue on
		// an empty queue throws InvalidOperationException.
		if (messageQueue.Count > 0)
		{
			messageQueue.Dequeue();
		}
		currentMessage = null;
		nextMessage();
	}


}
