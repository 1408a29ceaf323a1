// Stand-in for Prime31's Facebook plug-in for Android (FacebookAndroid, FacebookManager, FacebookSessionDefaultAudience, P31Error), written for Full Blast from its callers; not Prime31's code.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public enum FacebookSessionDefaultAudience { Everyone }

	/// <summary>An error reported by a Prime31 plug-in.</summary>
	public class P31Error
	{
		public string message;
	}

	/// <summary>The plug-in's events, raised by FacebookAndroid as its calls complete.</summary>
	public static class FacebookManager
	{
#pragma warning disable 0414	// some events are subscribed to but never raised: logins and posts never fail here
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		public static event Action<P31Error> dialogFailedEvent;
		public static event Action<bool> facebookComposerCompletedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;
		public static event Action<Dictionary<string, object>> shareDialogSucceededEvent;
		public static event Action<P31Error> shareDialogFailedEvent;
#pragma warning restore 0414

		internal static void RaiseSessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
		internal static void RaiseReauthorizationSucceeded() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
		internal static void RaiseShareDialogSucceeded(Dictionary<string, object> result) { if (shareDialogSucceededEvent != null) shareDialogSucceededEvent(result); }

		internal static void ClearEvents()
		{
			sessionOpenedEvent = null;
			loginFailedEvent = null;
			dialogCompletedWithUrlEvent = null;
			dialogFailedEvent = null;
			facebookComposerCompletedEvent = null;
			reauthorizationSucceededEvent = null;
			reauthorizationFailedEvent = null;
			shareDialogSucceededEvent = null;
			shareDialogFailedEvent = null;
		}
	}

	/// <summary>Facebook with one local user, not the real service: logging in always succeeds with
	/// the permissions asked for, and a share dialog is printed ("[Facebook] ...") and reported as
	/// posted; their events are raised before the call returns.</summary>
	public static class FacebookAndroid
	{
		static bool sessionValid;
		static readonly List<object> permissions = new List<object>();
		static int postCount;

		/// <summary>Closes the session and drops the event subscribers (for a fresh run; call it before building a new world).</summary>
		public static void Reset()
		{
			sessionValid = false;
			permissions.Clear();
			postCount = 0;
			FacebookManager.ClearEvents();
		}

		public static void init(bool printDebugOutput) { }

		public static bool isSessionValid() { return sessionValid; }

		public static List<object> getSessionPermissions() { return new List<object>(permissions); }

		public static void loginWithReadPermissions(string[] readPermissions)
		{
			sessionValid = true;
			Grant(readPermissions);
			Console.WriteLine("[Facebook] Logged in (" + string.Join(", ", readPermissions) + ")");
			FacebookManager.RaiseSessionOpened();
		}

		public static void reauthorizeWithPublishPermissions(string[] publishPermissions, FacebookSessionDefaultAudience audience)
		{
			Grant(publishPermissions);
			Console.WriteLine("[Facebook] Publish permissions granted (" + string.Join(", ", publishPermissions) + ")");
			FacebookManager.RaiseReauthorizationSucceeded();
		}

		/// <summary>Prints the post and reports it as posted (the completion gesture "post").</summary>
		public static void showFacebookShareDialog(Dictionary<string, object> parameters)
		{
			List<string> fields = new List<string>();
			foreach (KeyValuePair<string, object> p in parameters) fields.Add(p.Key + "=" + p.Value);
			Console.WriteLine("[Facebook] Post: " + string.Join(", ", fields));
			FacebookManager.RaiseShareDialogSucceeded(new Dictionary<string, object>
			{
				{ "com.facebook.platform.extra.COMPLETION_GESTURE", "post" },
				{ "com.facebook.platform.extra.POST_ID", "post" + (++postCount) }
			});
		}

		static void Grant(string[] asked)
		{
			foreach (string p in asked) if (!permissions.Contains(p)) permissions.Add(p);
		}
	}
}
