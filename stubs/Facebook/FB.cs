// Stand-in for the Facebook SDK for Unity (Facebook.Unity): no sign-in service is reached. Init succeeds;
// a login answers with the user id and token set in the environment variables FB_STANDIN_USER_ID and
// FB_STANDIN_TOKEN (FB_STANDIN_NAME: the name that /me gives), and is cancelled where no user id is set;
// the graph answers /me with that user and /me/friends with the friends of FB_STANDIN_FRIENDS ("id:name,id:name",
// none of whom has the game), an app request goes to the friends it names or else to all of them, and every
// other query and app link gets an empty result.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { Texture2D Texture { get; } }
	public interface IAppRequestResult : IResult { }
	public interface IAppLinkResult : IResult { }

	sealed class StandInResult : ILoginResult, IGraphResult, IAppRequestResult, IAppLinkResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; } = "{}";
		public Texture2D Texture => null;
		public override string ToString() => RawResult;
	}

	public class AccessToken
	{
		public AccessToken(string userId, IEnumerable<string> permissions)
		{
			UserId = userId;
			Permissions = new List<string>(permissions ?? new string[0]);
		}

		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; }
		public IEnumerable<string> Permissions { get; }
	}

	public static class FB
	{
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
		{
			onInitComplete?.Invoke();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) => LogIn(permissions, callback);

		static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string userId = Environment.GetEnvironmentVariable("FB_STANDIN_USER_ID");
			var result = new StandInResult();
			if (string.IsNullOrEmpty(userId))
			{
				result.RawResult = "{\"cancelled\":true}";
			}
			else
			{
				string token = Environment.GetEnvironmentVariable("FB_STANDIN_TOKEN") ?? "";
				AccessToken.CurrentAccessToken = new AccessToken(userId, permissions);
				result.RawResult = "{\"user_id\":" + Quote(userId) + ",\"access_token\":" + Quote(token) + "}";
			}
			// The SDK answers a login after its dialog, on a later frame, never inside the call.
			if (callback != null)
				Later.Post(() => callback(result));
		}

		sealed class Later : MonoBehaviour
		{
			static Later s_Runner;
			readonly Queue<Action> m_Calls = new Queue<Action>();

			public static void Post(Action call)
			{
				if (s_Runner == null)
				{
					var go = new GameObject("FacebookSDK");
					DontDestroyOnLoad(go);
					s_Runner = go.AddComponent<Later>();
				}
				s_Runner.m_Calls.Enqueue(call);
			}

			void Update()
			{
				while (m_Calls.Count > 0)
					m_Calls.Dequeue()();
			}
		}

		public static void LogOut() => AccessToken.CurrentAccessToken = null;

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			var result = new StandInResult();
			string path = query.Split('?')[0].TrimEnd('/');
			if (!IsLoggedIn)
				result.Error = "not logged in";
			else if (path == "/me" || path == "me")
				result.RawResult = "{\"id\":" + Quote(AccessToken.CurrentAccessToken.UserId) + ",\"name\":" + Quote(Environment.GetEnvironmentVariable("FB_STANDIN_NAME") ?? "") + "}";
			else if (path.EndsWith("/friends"))
			{
				List<string> friends = new List<string>();
				foreach (KeyValuePair<string, string> f in Friends())
					friends.Add("{\"id\":" + Quote(f.Key) + ",\"name\":" + Quote(f.Value) + "}");
				result.RawResult = "{\"data\":[" + string.Join(",", friends) + "]}";
			}
			callback?.Invoke(result);
		}

		// The signed-in user's friends, from FB_STANDIN_FRIENDS ("id:name,id:name").
		static List<KeyValuePair<string, string>> Friends()
		{
			var friends = new List<KeyValuePair<string, string>>();
			foreach (string entry in (Environment.GetEnvironmentVariable("FB_STANDIN_FRIENDS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] idName = entry.Split(':', 2);
				friends.Add(new KeyValuePair<string, string>(idName[0].Trim(), idName.Length > 1 ? idName[1].Trim() : ""));
			}
			return friends;
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			var result = new StandInResult();
			var recipients = new List<string>();
			if (!IsLoggedIn)
				result.Error = "not logged in";
			else if (to != null)
				recipients.AddRange(to);
			else
				foreach (KeyValuePair<string, string> f in Friends())
					if (excludeIds == null || !new List<string>(excludeIds).Contains(f.Key)) recipients.Add(f.Key);
			if (recipients.Count > 0)
				result.RawResult = "{\"request\":" + Quote((++s_Requests).ToString()) + ",\"to\":[" + string.Join(",", recipients.ConvertAll(Quote)) + "]}";
			callback?.Invoke(result);
		}
		static int s_Requests;

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback) => callback?.Invoke(new StandInResult());

		public static void ActivateApp() { }

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }

		static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

		public static class Mobile
		{
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null) => callback?.Invoke(new StandInResult());
		}
	}
}

namespace Facebook.Unity.Example
{
	// Stand-in for the SDK example scenes' MenuBase and Constants, which AppLinks.cs builds on.
	public abstract class MenuBase : MonoBehaviour
	{
		protected abstract void GetGui();

		protected bool Button(string label) => false;

		protected void HandleResult(IResult result) => Debug.Log(result == null ? "Null Response" : result.RawResult);
	}

	public static class Constants
	{
		public static bool IsMobile => Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
	}
}
