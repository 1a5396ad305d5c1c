// Stand-ins for the Facebook, Firebase, AppsFlyer, Playtomic and DWATT analytics SDKs and the consent/quit helpers: they print, no network.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		static FB() { Engine.OnReset += () => IsInitialized = false; }

		public static void Init(Action onInitComplete)
		{
			// Init completes at once here: IsInitialized is set and onInitComplete runs before
			// Init returns, whereas the Facebook SDK finishes initializing and calls it later.
			IsInitialized = true;
			Engine.Log("[analytics] FB.Init");
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp() { Engine.Log("[analytics] FB.ActivateApp"); }
	}
}

namespace Firebase
{
	public class FirebaseApp : IDisposable
	{
		public static readonly FirebaseApp DefaultInstance = new FirebaseApp();
		public void Dispose() { Engine.Log("[analytics] Firebase disposed"); }
	}
}

namespace Firebase.Messaging
{
	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; private set; }
		public TokenReceivedEventArgs(string token) { Token = token; }
	}

	public static class FirebaseMessaging
	{
		// No push service here, so no token ever arrives.
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			// The handler passed to add is not kept, so removing it does nothing either; Firebase
			// stores it and calls it when a token arrives.
			add { Engine.Log("[analytics] Firebase messaging: waiting for a token"); }
			remove { }
		}
	}
}

public static class AppsFlyer
{
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		var values = new List<string>();
		foreach (var pair in eventValues) values.Add(pair.Key + "=" + pair.Value);
		Engine.Log("[analytics] AppsFlyer " + eventName + " " + string.Join(" ", values));
	}

	public static void updateServerUninstallToken(string token) { Engine.Log("[analytics] AppsFlyer uninstall token " + token); }
}

public static class Playtomic
{
	public static void Initialize(string gameId, string privateKey, string apiUrl) { Engine.Log("[analytics] Playtomic " + gameId + " " + apiUrl); }
}

public static class DWATTHelper
{
	public static void logEvent(string eventName, params object[] args) { Engine.Log("[analytics] logEvent " + eventName + " " + string.Join(" ", args)); }
	public static void startStageEvent(string stageName) { Engine.Log("[analytics] startStage " + stageName); }
	public static void endStageEvent(bool isClear, int starCount = 0) { Engine.Log("[analytics] endStage " + (isClear ? "clear " + starCount : "fail")); }
}

public static class DWATTLight
{
	public static void logEvent(string eventName, string value, string tag) { Engine.Log("[analytics] logEvent " + eventName + " " + value + " " + tag); }
}

// Terms of service (Korean players): the terms screen is agreed once and remembered.
public static class BMTerms
{
	public static bool IsTermsAgree() { return PlayerPrefs.GetInt("BMTermsAgree", 0) == 1; }

	public static void ShowTerms()
	{
		Engine.Log("[terms] terms shown and agreed");
		PlayerPrefs.SetInt("BMTermsAgree", 1);
		PlayerPrefs.Save();
	}
}

public static class BMGDPR
{
	static readonly string[] EU = { "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE",
		"IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE" };
	// The device's region setting: the process's culture (LANG=de_DE.UTF-8 is in the EU)
	public static bool IsEU() { return Array.IndexOf(EU, System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName) >= 0; }
}

public static class NativeInterface
{
	public static void ApplicationQuit() { Application.Quit(); }
}
