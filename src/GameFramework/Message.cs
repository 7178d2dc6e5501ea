/*
 * Carries a message ID and the object that sent it; the parameterless constructor leaves both
 * unset, and only subclasses can later set the ID.
 */
using UnityEngine;


namespace GameFramework
{
    public class Message
    {
        public ENUM_MessageID emMessageID
        {
            get;
            protected set;
        }

        public object sender { get; private set; }

        public Message(ENUM_MessageID emMessageID, object sender)
        {
            this.sender = sender;
            this.emMessageID = emMessageID;
        }

        public Message()
        {

        }
    }
}
