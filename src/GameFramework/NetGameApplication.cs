/*
 * Extends GameApplication with a server service built in initialize from the inherited message
 * service and a JSON converter, passing along the static SHOW_SERVER_JSON flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameFramework
{
	public class NetGameApplication : GameApplication
	{
		protected static bool SHOW_SERVER_JSON;
		public SwdServerService serverSevice { get; private set; }

		protected List<BaseHandler> serverReceiveHandlers = new List<BaseHandler>();

		public NetGameApplication ()
		{

		}

		override protected void initialize ()
		{
			serverSevice = new SwdServerService (messageService, new SwdJsonCovertor(), SHOW_SERVER_JSON);
		}
		
	}
}
