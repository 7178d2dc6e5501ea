/*
 * Holds the handler chain for one message ID; Send calls each subscribed handler in subscription
 * order and does nothing when none are subscribed.
 */
using UnityEngine;



namespace GameFramework
{
    public class Publisher
    {
        public delegate void SendMessageDelegate(Message message);

        public event SendMessageDelegate sendMessageHandler;

        public void Send(Message message)
        {
            if (sendMessageHandler != null)
                sendMessageHandler(message);
        }

        internal bool HasMessageHandler()
        {
            if (sendMessageHandler == null)
                return false;

            return true;
        }
    }
}
