// Stand-in for the ad SDK: banner and interstitial print; a rewarded video plays while online and reports watched.
using System;
using UnityEngine;

namespace PriveLio
{
	public static class AdManager
	{
		static float skipUntil;
		static AdManager() { Engine.OnReset += () => skipUntil = 0; }

		public static void Run(int id) { Engine.Log("[ads] banner " + id + " shown"); }
		public static void Stop() { Engine.Log("[ads] banner removed"); }

		// No interstitial for the next `seconds`.
		public static void SkipInterstitial(int seconds)
		{
			skipUntil = Time.realtimeSinceStartup + seconds;
			Engine.Log("[ads] interstitials skipped for " + seconds + " s");
		}

		public static void ShowInterstitial(string zoneId, bool flag, Action<bool> callback)
		{
			bool shown = Time.realtimeSinceStartup >= skipUntil;
			Engine.Log("[ads] interstitial " + zoneId + (shown ? " shown" : " skipped"));
			if (callback != null) callback(shown);
		}

		public static bool IsPossibleToShowVideo() { return Application.internetReachability != NetworkReachability.NotReachable; }

		public static void ShowVideo(string zoneId, Action<bool> callback)
		{
			bool watched = IsPossibleToShowVideo();
			Engine.Log("[ads] video " + zoneId + (watched ? " watched" : " not available"));
			if (callback != null) callback(watched);
		}
	}

	// The ad service behind PriveLio.Context.AdManager.
	public class AdService
	{
		public bool IsPossibleToShowVideo() { return AdManager.IsPossibleToShowVideo(); }
		public void ShowVideo(string zoneId, Action<bool> callback) { AdManager.ShowVideo(zoneId, callback); }
		public void ShowInterstitial(string zoneId, bool flag, Action<bool> callback) { AdManager.ShowInterstitial(zoneId, flag, callback); }
	}
}
