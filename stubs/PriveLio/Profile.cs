// Replacement for the framework's profile: the app version the save folder was first run with.
using UnityEngine;

namespace PriveLio
{
	public static class Profile
	{
		public const string AppVersion = "1.1.0";
		public static bool IsEnableCheat; // a development build: the player's --cheat

		public static string InstallVersion
		{
			get
			{
				if (!PlayerPrefs.HasKey("Profile_InstallVersion"))
				{
					PlayerPrefs.SetString("Profile_InstallVersion", AppVersion);
					PlayerPrefs.Save();
				}
				return PlayerPrefs.GetString("Profile_InstallVersion");
			}
		}
	}
}
