// Stand-in for the Unity engine (UnityEngine): sound clips and the speaker (AudioSource prints what it plays).
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;

		// The length from a WAV header: data bytes / (rate x channels x bytes per sample).
		internal static AudioClip FromWav(string name, byte[] wav)
		{
			int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24), bits = BitConverter.ToInt16(wav, 34);
			int at = 12, size = 0;
			while (at + 8 <= wav.Length)
			{
				size = BitConverter.ToInt32(wav, at + 4);
				if (wav[at] == 'd' && wav[at + 1] == 'a' && wav[at + 2] == 't' && wav[at + 3] == 'a') break;
				at += 8 + size + (size & 1);
				size = 0;
			}
			return new AudioClip { name = name, length = (float)size / (rate * channels * bits / 8) };
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1, pitch = 1;
		public bool loop;
		[NonSerialized] double m_Until = -1;

		public bool isPlaying => m_Until >= 0 && (loop || Time.now < m_Until);

		public void Play()
		{
			Engine.Print("[speaker] play " + clip?.name);
			m_Until = Time.now + (clip == null ? 0 : clip.length / Math.Abs(pitch));
		}
		public void Stop()
		{
			if (isPlaying) Engine.Print("[speaker] stop " + clip?.name);
			m_Until = -1;
		}
	}
}
