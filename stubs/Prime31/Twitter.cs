// Stand-in for Prime31's Twitter plug-in for Android (TwitterAndroid, TwitterManager), written for Full Blast from its callers; not Prime31's code.
using System;
using System.Collections.Generic;

namespace Prime31
{
	/// <summary>The plug-in's events, raised by TwitterAndroid as its calls complete.</summary>
	public static class TwitterManager
	{
#pragma warning disable 0414	// some events are subscribed to but never raised: logins and posts never fail here
		public static event Action<string> loginSucceededEvent;
		public static event Action<string> loginFailedEvent;
		public static event Action<object> requestDidFinishEvent;
		public static event Action<string> requestDidFailEvent;
		public static event Action<bool> tweetSheetCompletedEvent;
#pragma warning restore 0414

		internal static void RaiseLoginSucceeded(string username) { if (loginSucceededEvent != null) loginSucceededEvent(username); }
		internal static void RaiseRequestDidFinish(object result) { if (requestDidFinishEvent != null) requestDidFinishEvent(result); }

		internal static void ClearEvents()
		{
			loginSucceededEvent = null;
			loginFailedEvent = null;
			requestDidFinishEvent = null;
			requestDidFailEvent = null;
			tweetSheetCompletedEvent = null;
		}
	}

	/// <summary>Twitter with one local account, not the real service: logging in always succeeds
	/// and a status update is printed ("[Twitter] ..."); their events are raised before the call returns.</summary>
	public static class TwitterAndroid
	{
		const string Username = "LocalPlayer";

		static bool loggedIn;

		/// <summary>Logs out and drops the event subscribers (for a fresh run; call it before building a new world).</summary>
		public static void Reset()
		{
			loggedIn = false;
			TwitterManager.ClearEvents();
		}

		public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme) { }

		public static bool isLoggedIn() { return loggedIn; }

		public static void showLoginDialog(bool useExternalBrowserForAuthentication)
		{
			loggedIn = true;
			Console.WriteLine("[Twitter] Logged in as " + Username);
			TwitterManager.RaiseLoginSucceeded(Username);
		}

		/// <summary>Prints the tweet and raises requestDidFinishEvent with the posted status.</summary>
		public static void postStatusUpdate(string status)
		{
			Console.WriteLine("[Twitter] Tweet: " + status);
			TwitterManager.RaiseRequestDidFinish(new Dictionary<string, object> { { "text", status }, { "screen_name", Username } });
		}
	}
}
