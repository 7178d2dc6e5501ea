/*
 * Base for packet handlers: the constructor stores the application and then calls
 * initServerHandler, where a subclass registers its listeners before its own constructor body
 * runs.
 */
using System;

namespace GameFramework
{
	public abstract class BaseHandler
	{
		public BaseHandler(NetGameApplication gameApplication)
		{
			this.gameApplication = gameApplication;

			initServerHandler();
		}

		protected void registerServerListener(PacketID id,Type type,SwdServerService.ReceivedDataDelegate handler)
		{
			this.gameApplication.serverSevice.registerListener(id,type,handler);
		}

		protected GameFramework.NetGameApplication gameApplication;

		protected abstract void initServerHandler();
	}
}
