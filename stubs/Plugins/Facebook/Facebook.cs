// Stand-in for the Facebook SDK for Unity (Facebook.Unity) and its Facebook.MiniJSON.Json: nobody is ever
// signed in. Init calls back; log-in, Graph API, app requests and feed shares call back with an error result.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
	public interface IGraphResult : IResult { }
	public interface IShareResult : IResult { }
	public interface IAppInviteResult : IResult { }
	public interface IAppRequestResult : IResult { }

	class ErrorResult : ILoginResult, IGraphResult, IShareResult, IAppInviteResult, IAppRequestResult
	{
		public string Error { get { return "not signed in"; } }
		public string RawResult { get { return "{\"error\":\"not signed in\"}"; } }
		public bool Cancelled { get { return true; } }
		public AccessToken AccessToken { get { return null; } }
		public override string ToString() { return RawResult; }
	}

	public class AccessToken
	{
		public string UserId { get; private set; }
		public static AccessToken CurrentAccessToken { get { return null; } }
	}

	public static class FB
	{
		public static bool IsLoggedIn { get { return false; } }
		public static string AppId { get { return string.Empty; } }

		public static void Init(InitDelegate onInitComplete)
		{
			Debug.Log("Facebook stand-in: Init");
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Debug.Log("Facebook stand-in: LogInWithReadPermissions -> not signed in");
			Answer(callback);
		}

		public static void LogOut()
		{
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Answer(callback);
		}

		public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
			int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			Answer(callback);
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
			Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			Answer(callback);
		}

		static void Answer<T>(FacebookDelegate<T> callback) where T : IResult
		{
			if (callback != null) callback((T)(IResult)new ErrorResult());
		}
	}
}

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			object v;
			return JsonText.TryParse(json, out v) ? v : null;
		}
	}
}
