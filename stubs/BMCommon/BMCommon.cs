// Replacement for the studio's BMCommon helpers: A/B bucket, random numbers, share/feedback, platform info.
using UnityEngine;

namespace BMCommon
{
	public static class BMTool
	{
		// A bucket 0..count-1 drawn once per save folder.
		public static int GetUniqueIndex(int count)
		{
			string key = "BMTool_UniqueIndex" + count;
			int index = PlayerPrefs.GetInt(key, -1);
			if (index < 0)
			{
				index = UnityEngine.Random.Range(0, count);
				PlayerPrefs.SetInt(key, index);
				PlayerPrefs.Save();
			}
			return index;
		}

		// min inclusive, max exclusive.
		public static int Rand(int min, int max) { return UnityEngine.Random.Range(min, max); }
	}

	public static class Share
	{
		public static void SendFeedback() { Engine.Log("[share] feedback mail opened"); }
		public static void ShowPrivacyPolicyNotice() { Engine.Log("[share] privacy policy shown"); }
	}
}

public static class BMPlatform
{
	public const string appID = "com.example.bubbleshooter";

	static bool? firstRun;
	static BMPlatform() { Engine.OnReset += Reset; }

	// True only on the first start of a save folder; decided at the first read after a start.
	public static bool isFirstRun
	{
		get
		{
			if (firstRun == null)
			{
				firstRun = PlayerPrefs.GetInt("BMPlatform_HasRun", 0) == 0;
				PlayerPrefs.SetInt("BMPlatform_HasRun", 1);
				PlayerPrefs.Save();
			}
			return firstRun.Value;
		}
	}

	// A new process start (called on Engine.Reset).
	public static void Reset() { firstRun = null; }
}
