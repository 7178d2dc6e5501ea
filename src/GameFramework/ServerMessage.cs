/*
 * A Message that also carries a payload of any type, set once when constructed.
 */
namespace GameFramework
{
	public class ServerMessage:Message
	{
		public object data { get; private set; }

		public ServerMessage(ENUM_MessageID emMessageID, object sender, object data)
			: base(emMessageID, sender)            
		{
			this.data = data;
        }
	}
}
