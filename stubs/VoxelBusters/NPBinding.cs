// Stand-in for VoxelBusters Cross Platform Native Plugins (VoxelBusters.NativePlugins.NPBinding): the
// native game services and sharing are not available on this machine; a mail composer is only logged.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
	public static class NPBinding
	{
		public static GameServices GameServices { get; } = new GameServices();
		public static Sharing Sharing { get; } = new Sharing();
	}

	public class GameServices
	{
		public LocalUser LocalUser { get; } = new LocalUser();
		public bool IsAvailable() => false;
	}

	public class LocalUser
	{
		public bool IsAuthenticated => false;
		public string Identifier => "";
		public void Authenticate(Action<bool, string> onCompletion) => onCompletion?.Invoke(false, "game services are not available");
	}

	public class MailShareComposer
	{
		public string Subject { get; set; }
		public string Body { get; set; }
		public bool IsHTMLBody { get; set; }
		public string[] ToRecipients { get; set; }
	}

	public class Sharing
	{
		public bool IsFBShareServiceAvailable() => false;
		public void ShowView(MailShareComposer composer) => Debug.Log("Sharing not available: mail to " + string.Join(",", composer.ToRecipients ?? new string[0]) + ": " + composer.Subject);
	}
}
