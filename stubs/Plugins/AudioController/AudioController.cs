// Stand-in for the ClockStone Audio Toolkit's AudioController (global namespace): nothing is heard; it keeps
// the volume of each category and the set of audio ids playing. The real toolkit takes an id's category from
// its inspector setup; here ids named "BGM..." belong to "Music" and all others to "SFX".
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
	static readonly HashSet<string> playing = new HashSet<string>();

	static string CategoryOf(string audioID)
	{
		return audioID.StartsWith("BGM") ? "Music" : "SFX";
	}

	public static void SetCategoryVolume(string category, float volume)
	{
		volumes[category] = volume;
	}

	public static void Play(string audioID)
	{
		playing.Add(audioID);
	}

	public static void Stop(string audioID)
	{
		playing.Remove(audioID);
	}

	public static void StopCategory(string category, float fadeOut)
	{
		playing.RemoveWhere(id => CategoryOf(id) == category);
	}

	public static void StopAll()
	{
		playing.Clear();
	}
}
