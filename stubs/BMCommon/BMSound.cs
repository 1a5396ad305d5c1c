// Replacement for the studio's sound helper: BGM/SFX switches kept in PlayerPrefs; a played clip prints "[sound] name".
using System.Collections.Generic;
using UnityEngine;

public class BMSound
{
	public static BMSound Instance = new BMSound();
	public bool warnOnSkip = true;
}

public static class BMSoundHelper
{
	static string bgm;
	static readonly Dictionary<string, int> maxChannels = new Dictionary<string, int>();
	// Copies of a clip started in the current frame: clips have no length here, so "at once" is one frame.
	static readonly Dictionary<string, int> playedInFrame = new Dictionary<string, int>();
	static int frame = -1;

	static BMSoundHelper()
	{
		Engine.OnReset += () => { bgm = null; maxChannels.Clear(); playedInFrame.Clear(); frame = -1; BMSound.Instance = new BMSound(); };
	}

	public static bool EnableBGM
	{
		get { return PlayerPrefs.GetInt("BMSound_BGM", 1) == 1; }
		set { PlayerPrefs.SetInt("BMSound_BGM", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static bool EnableSFX
	{
		get { return PlayerPrefs.GetInt("BMSound_SFX", 1) == 1; }
		set { PlayerPrefs.SetInt("BMSound_SFX", value ? 1 : 0); PlayerPrefs.Save(); }
	}

	public static void Play(string clipName, bool loop = false, float volume = 1)
	{
		if (!EnableSFX)
			return;
		if (frame != Time.frameCount) { frame = Time.frameCount; playedInFrame.Clear(); }
		int played, max;
		playedInFrame.TryGetValue(clipName, out played);
		if (maxChannels.TryGetValue(clipName, out max) && played >= max)
		{
			if (BMSound.Instance.warnOnSkip) Engine.Log("[sound] skipped " + clipName);
			return;
		}
		playedInFrame[clipName] = played + 1;
		Engine.Log("[sound] " + clipName);
	}

	public static void PlayBGM(string clipName)
	{
		bgm = clipName;
		Engine.Log("[sound] bgm " + clipName);
	}

	public static void StopBGM(int channel = 0, bool fade = false, float fadeTime = 0)
	{
		if (bgm == null)
			return;
		Engine.Log("[sound] bgm " + bgm + " stopped");
		bgm = null;
	}

	// Only the BGM lasts; effects end at once.
	public static bool IsPlaying(string clipName) { return bgm == clipName; }

	public static void SetMaxChannelForClip(string clipName, int maxChannel) { maxChannels[clipName] = maxChannel; }
}
