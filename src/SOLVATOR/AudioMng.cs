/*
 * Plays music on one looping source, UI sounds on a second source, positional one-shots at world
 * points, and per-channel sounds on sources made on first use. Each clip is loaded by name from
 * the audio bundle through WWWResourceMng; an empty name, a missing clip or a disabled switch
 * means no sound. m_curBGName keeps the requested track even while music is off. Clear stops the
 * channel sounds and the music.
 */
namespace SOLVATOR {
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// 背景音乐与音效: clips come from the AUDIO bundle
	/// </summary>
	[AddComponentMenu("MonoSingletons/AudioMng")]
	public class AudioMng : MonoSingleton<AudioMng>
	{
		private AudioSource m_bgSource;
		private AudioSource m_uiSource;
		private Dictionary<int, AudioSource> m_uniqueSources = new Dictionary<int, AudioSource>();
		private string m_curBGName = null;
		private bool m_enableBG = true;
		private bool m_enableSE = true;

		public bool EnableBG
		{
			get { return m_enableBG; }
			set
			{
				// Clearing m_curBGName before playBG defeats its same-track check, so turning
				// music on restarts the remembered track and turning it off stops it.
				m_enableBG = value;
				string bgName = m_curBGName;
				m_curBGName = null;
				playBG(bgName);
			}
		}

		public bool EnableSE
		{
			get { return m_enableSE; }
			set
			{
				// Turning effects off stops only the channel sources; one-shots already started
				// keep playing.
				m_enableSE = value;
				if (!value)
					stopUniqueSE();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			m_bgSource = gameObject.AddComponent<AudioSource>();
			m_bgSource.loop = true;
			m_uiSource = gameObject.AddComponent<AudioSource>();
		}

		private AudioClip loadClip(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			return MonoSingleton<WWWResourceMng>.Instance.getObjFromRes(WWWResourceMng.K_AUDIO, name, typeof(AudioClip)) as AudioClip;
		}

		// null stops the music
		public void playBG(string name)
		{
			// A repeated request for the track already playing keeps it running rather than
			// restarting it.
			if (name == m_curBGName && m_bgSource.isPlaying)
				return;
			m_curBGName = name;
			m_bgSource.Stop();
			m_bgSource.clip = m_enableBG ? loadClip(name) : null;
			if (m_bgSource.clip != null)
				m_bgSource.Play();
		}

		public void playSE(string name, Vector3 pos, float volume = -1f)
		{
			AudioClip clip = m_enableSE ? loadClip(name) : null;
			if (clip != null)
				AudioSource.PlayClipAtPoint(clip, pos, volume < 0f ? 1f : volume);
		}

		public void playUISE(string name, float volume = -1f)
		{
			AudioClip clip = m_enableSE ? loadClip(name) : null;
			if (clip != null)
				m_uiSource.PlayOneShot(clip, volume < 0f ? 1f : volume);
		}

		// one sound at a time on a channel (voices): a playing one is replaced if interrupt, else the new one is dropped
		public void playUniqueSE(string name, int channel = 1, Vector3 pos = default(Vector3), bool interrupt = true, float volume = -1f)
		{
			AudioSource source;
			if (!m_uniqueSources.TryGetValue(channel, out source))
			{
				GameObject go = new GameObject("UniqueSE_" + channel);
				go.transform.parent = m_cachedTransform;
				source = go.AddComponent<AudioSource>();
				m_uniqueSources.Add(channel, source);
			}
			// A busy channel without interrupt returns before loading anything and keeps its
			// current sound.
			if (source.isPlaying && !interrupt)
				return;

			AudioClip clip = m_enableSE ? loadClip(name) : null;
			if (clip == null)
				return;
			source.Stop();
			source.transform.position = pos;
			source.clip = clip;
			source.volume = volume < 0f ? 1f : volume;
			source.Play();
		}

		private void stopUniqueSE()
		{
			foreach (AudioSource source in m_uniqueSources.Values)
				source.Stop();
		}

		public override void Clear()
		{
			base.Clear();
			stopUniqueSE();
			playBG(null);
		}
	}
}
