// Stand-in for Flurry's Android analytics plug-in (FlurryAndroid), written for Full Blast from its callers; not Flurry's code.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Analytics: each session and event is written to the log as "[Flurry] ...".</summary>
public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool initializeInAppPurchaseSupport, bool enableTestAds)
	{
		Debug.Log("[Flurry] session started");
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
		string args = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
		Debug.Log("[Flurry] event " + eventName + " {" + args + "}");
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Debug.Log("[Flurry] event " + eventName + (isTimed ? " (timed, started)" : ""));
	}

	public static void endTimedEvent(string eventName)
	{
		Debug.Log("[Flurry] event " + eventName + " (timed, ended)");
	}
}
