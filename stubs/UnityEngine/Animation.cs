// Stand-in for the Unity engine (UnityEngine): animation, audio and particles — Animation/AnimationState/AnimationClip/AnimationEvent,
// Animator, AudioSource/AudioClip, ParticleSystem. They keep their state (playing, clip, speed, volume) and animate nothing.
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

	// A clip "plays" from Play until its length has passed (a clip of length 0 for the rest of that frame) or until Stop.
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_states = new List<AnimationState>();
		AnimationState m_playing;
		double m_endTime;
		int m_playFrame = -1;

		public AnimationClip clip { get; set; }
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
		public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public string currentState { get; private set; }
		public void SetBool(string name, bool value) { m_params[name] = value; }
		public void SetFloat(string name, float value) { m_params[name] = value; }
		public float GetFloat(string name) { return m_params.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void Play(string stateName) { currentState = stateName; }
		public void Play(string stateName, int layer) { currentState = stateName; }
		public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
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
