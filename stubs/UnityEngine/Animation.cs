// Stand-in for the Unity engine (UnityEngine): animation, audio and particles — Animation/AnimationState/AnimationClip/AnimationEvent,
// Animator, AudioSource/AudioClip, ParticleSystem. They keep their state (playing, clip, speed, volume) and animate nothing.
// The clips' events are the game's asset data: <ResourcesPath>/Animation/clips.txt names each clip the game plays by name,
// its length and its events, one clip a line: "<clip> <length> [<time>=<method>]...". An Animation holds those clips; playing
// one (Animation.Play, Animator.Play of that state) sends each event's method to the object's behaviours at its time, unless
// the Animator or Animation has played another clip by then; Animator.SetBool(name, true) where a clip has that name runs
// that clip's events while the bool stays set.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{

	public class AnimationClip : Object
	{
		public float length { get; set; }
	}

	public class AnimationState
	{
		internal AnimationState(AnimationClip clip, string name) { this.clip = clip; this.name = name; }
		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float normalizedTime { get; set; }
		public bool enabled { get; set; }
		public float length { get { return clip.length; } }
	}

	public sealed class AnimationEvent
	{
		public string stringParameter { get; set; } = "";
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public float time { get; set; }
	}

	static class Clips
	{
		static string s_from;
		static readonly Dictionary<string, KeyValuePair<float, List<KeyValuePair<float, string>>>> s_clips = new Dictionary<string, KeyValuePair<float, List<KeyValuePair<float, string>>>>();
		static readonly List<KeyValuePair<double, Action>> s_due = new List<KeyValuePair<double, Action>>();
		internal static Dictionary<string, KeyValuePair<float, List<KeyValuePair<float, string>>>> All
		{
			get
			{
				if (s_from != Engine.ResourcesPath)
				{
					s_from = Engine.ResourcesPath;
					s_clips.Clear();
					string f = string.IsNullOrEmpty(s_from) ? null : System.IO.Path.Combine(s_from, "Animation", "clips.txt");
					if (f != null && System.IO.File.Exists(f))
						foreach (string line in System.IO.File.ReadAllLines(f))
						{
							string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
							if (w.Length < 2 || w[0].StartsWith("#")) continue;
							List<KeyValuePair<float, string>> ev = new List<KeyValuePair<float, string>>();
							for (int i = 2; i < w.Length; i++)
							{
								string[] e = w[i].Split('=');
								ev.Add(new KeyValuePair<float, string>(float.Parse(e[0], System.Globalization.CultureInfo.InvariantCulture), e[1]));
							}
							s_clips[w[0]] = new KeyValuePair<float, List<KeyValuePair<float, string>>>(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), ev);
						}
				}
				return s_clips;
			}
		}
		// Schedules the events of clip name on c's object; still() tells whether the clip is still the one playing.
		internal static void Play(Component c, string name, float speed, Func<bool> still)
		{
			KeyValuePair<float, List<KeyValuePair<float, string>>> clip;
			if (name == null || !All.TryGetValue(name, out clip)) return;
			foreach (KeyValuePair<float, string> e in clip.Value)
			{
				string method = e.Value;
				s_due.Add(new KeyValuePair<double, Action>(Engine.s_time + e.Key / (speed > 0 ? speed : 1f), () =>
				{
					if (c != null && still() && c.gameObject.activeInHierarchy) c.gameObject.SendMessage(method);
				}));
			}
		}
		internal static void Run()
		{
			List<KeyValuePair<double, Action>> due = s_due.FindAll(d => d.Key <= Engine.s_time + 1e-6);
			s_due.RemoveAll(d => d.Key <= Engine.s_time + 1e-6);
			foreach (KeyValuePair<double, Action> d in due) d.Value();
		}
	}

	// A clip "plays" from Play until its length has passed (a clip of length 0 for the rest of that frame) or until Stop.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();
		int m_plays;
		AnimationState m_playing;
		double m_endTime;
		int m_playFrame = -1;

		public AnimationClip clip { get; set; }
		// The prefab's "Play Automatically": its clip plays each time the object becomes active (Engine.Sync).
		public bool playAutomatically { get; set; }
		bool m_active;
		internal void SyncActive()
		{
			bool on = gameObject.activeInHierarchy;
			if (on && !m_active && playAutomatically) Play();
			m_active = on;
		}
		public AnimationState this[string name] { get { return State(name); } }
		AnimationState State(string name)
		{
			foreach (AnimationState s in m_states) if (s.name == name) return s;
			AnimationClip c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
			AnimationState n = new AnimationState(c, name);
			m_states.Add(n);
			return n;
		}
		public bool Play() { return clip != null ? Play(clip.name) : Start(null); }
		public bool Play(string animation) { return Start(State(animation)); }
		bool Start(AnimationState s)
		{
			int play = ++m_plays;
			if (s != null && Clips.All.TryGetValue(s.name, out var known) && s.clip.length == 0) s.clip.length = known.Key;
			if (s != null) Clips.Play(this, s.name, s.speed, () => m_plays == play);
			m_playing = s;
			m_playFrame = Engine.FrameCount;
			float len = s != null ? s.clip.length : 0f;
			float speed = s != null && s.speed > 0 ? s.speed : 1f;
			m_endTime = Engine.s_time + len / speed;
			if (s != null) { s.enabled = true; s.time = 0; }
			return true;
		}
		public void Stop() { m_playFrame = -1; m_endTime = 0; m_playing = null; }
		public void Stop(string name) { if (m_playing != null && m_playing.name == name) Stop(); }
		public bool isPlaying { get { return m_playFrame == Engine.FrameCount || Engine.s_time < m_endTime; } }
		public IEnumerator GetEnumerator() { foreach (string c in Clips.All.Keys) State(c); return m_states.ToArray().GetEnumerator(); }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public string currentState { get; private set; }
		int m_plays;
		void Enter(string state) { currentState = state; int play = ++m_plays; Clips.Play(this, state, speed, () => m_plays == play); }
		// A bool's clip runs its events while the bool stays set (the state machine goes back to it after other clips).
		public void SetBool(string name, bool value)
		{
			bool was = m_params.TryGetValue(name, out object v) && v is bool b && b;
			m_params[name] = value;
			if (value && !was && Clips.All.ContainsKey(name)) Clips.Play(this, name, speed, () => m_params[name] is bool on && on);
		}
		public void SetFloat(string name, float value) { m_params[name] = value; }
		public float GetFloat(string name) { return m_params.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void Play(string stateName) { Enter(stateName); }
		public void Play(string stateName, int layer) { Enter(stateName); }
		public void Play(string stateName, int layer, float normalizedTime) { Enter(stateName); }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
		public int channels { get; set; } = 1;
	}

	public class AudioSource : Behaviour
	{
		bool m_playing;
		double m_start;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying
		{
			get
			{
				if (m_playing && !loop && Engine.s_unscaled - m_start > (clip != null ? clip.length : 0f) + Engine.Step / 2) m_playing = false;
				return m_playing;
			}
		}
		public float time { get { return m_playing ? (float)(Engine.s_unscaled - m_start) : 0f; } set { m_start = Engine.s_unscaled - value; } }
		public void Play() { m_playing = true; m_start = Engine.s_unscaled; }
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { m_playing = false; }
		public void Pause() { m_playing = false; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public class ParticleSystem : Component
	{
		bool m_playing;
		public int maxParticles { get; set; } = 1000;
		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public bool isPlaying { get { return m_playing; } }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_playing = true;
			if (withChildren && m_go != null) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.m_playing = true;
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			m_playing = false;
			if (withChildren && m_go != null) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) p.m_playing = false;
		}
		public void Pause() { m_playing = false; }
		public void Clear() { }
	}
}
