/*
 * Routes messages by ID to one Publisher per ID, either at once or by queuing them until the next
 * Update call. Listeners register per ID. The first registration for an ID creates its Publisher,
 * and removing the last handler deletes it again. Only the message queue is guarded by a lock, and
 * queued messages are dispatched while that lock is held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



namespace GameFramework
{
    public class MessageService : IMessageService
    {
        private Queue<Message> events;

        private Dictionary<ENUM_MessageID, Publisher> publishers;

        public MessageService()
        {
            events = new Queue<Message>();
            publishers = new Dictionary<ENUM_MessageID, Publisher>();
        }

        /// <summary>
        /// Only queues the message; listeners see it when Update next drains the queue.
        /// </summary>
        public void SendAsynMessage(Message e)
        {
            lock (events)
            {
                events.Enqueue(e);
            }
        }

        /// <summary>
        /// Scans the pending queue without removing anything, so it reports only messages not yet
        /// dispatched by Update.
        /// </summary>
        public bool HasAsynMessage(ENUM_MessageID emMessageID)
        {
            lock(events)
            {
                foreach (Message msg in events)
                {
                    if (msg.emMessageID == emMessageID)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Drains in first-in, first-out order while holding the lock. The lock is re-entrant, so a
        /// handler that calls SendAsynMessage on the same thread adds to the queue, and that
        /// message is delivered in this same loop. Other threads block until the drain ends.
        /// </summary>
        public void Update()
        {
            lock (events)
            {
                while (events.Count > 0)
                {
                    Message e = events.Dequeue();
                    SendSynMessage(e);
                }
            }
        }

        /// <summary>
        /// Delivers immediately to the ID's handlers; a message whose ID has no Publisher is
        /// dropped without error.
        /// </summary>
        public void SendSynMessage(Message e)
        {
            if (publishers.ContainsKey(e.emMessageID))
                publishers[e.emMessageID].Send(e);
        }

        public void RegisterListener(ENUM_MessageID emMessageID, Publisher.SendMessageDelegate eventHandler)
        {
            Publisher publisher;

            if (!publishers.ContainsKey(emMessageID))
            {
                publisher = new Publisher();
                publishers.Add(emMessageID, publisher);
            }
            else
            {
                publisher = publishers[emMessageID];
            }

            publisher.sendMessageHandler += eventHandler;
        }

		/// <summary>
		/// Checks only that a Publisher entry exists, not how many handlers it holds.
		/// </summary>
		public bool HasListener(ENUM_MessageID emMessageID)
		{
			if (publishers.ContainsKey (emMessageID) && publishers [emMessageID] != null) {
				return true;
			}
			return false;
		}

        /// <summary>
        /// After unsubscribing, deletes the Publisher once its handler chain is empty, so
        /// HasListener then returns false for that ID.
        /// </summary>
        public void RemoveListener(ENUM_MessageID emMessageID, Publisher.SendMessageDelegate eventHandler)
        {
            if (publishers.ContainsKey(emMessageID))
            {
                Publisher publisher = publishers[emMessageID];

                publisher.sendMessageHandler -= eventHandler;

                if (!publisher.HasMessageHandler())
                {
                    publishers.Remove(emMessageID);
                }
            }
        }

    }
}
