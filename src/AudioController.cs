using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and sounds on AudioSources it adds to its own persistent object. Each group keeps
/// its sources, one per sound playing at once, so a group can be stopped together.
/// </summary>
public class AudioController : MonoBehaviour
{
	public enum StreamGroup
	{
		FX,
		VOICE,
	}

	public static AudioController Instance;

	AudioSource m_Music;
	Dictionary<StreamGroup, List<AudioSource>> m_Groups = new Dictionary<StreamGroup, List<AudioSource>>();

	void Awake()
	{
		Instance = this;
		m_Music = gameObject.AddComponent<AudioSource>();
		m_Music.loop = true;
		foreach (StreamGroup group in System.Enum.GetValues(typeof(StreamGroup)))
		{
			m_Groups[group] = new List<AudioSource>();
		}
	}

	public static float PlaySound(string name, StreamGroup group, float volume = 1f, bool loop = false, float pitch = 1f)
	{
		return PlaySound(LanguageAudio.GetSoundByName(name), group, volume, loop, pitch);
	}

	/// <summary>
	/// A negative volume plays at full volume. Returns the clip's length in seconds.
	/// </summary>
	public static float PlaySound(AudioClip clip, StreamGroup group, float volume = 1f, bool loop = false, float pitch = 1f)
	{
		AudioSource source = Instance.FreeSource(group);
		source.clip = clip;
		source.volume = volume < 0 ? 1f : volume;
		source.loop = loop;
		source.pitch = pitch;
		source.Play();
		return clip.length;
	}

	/// <summary>
	/// A negative volume keeps the music volume last set.
	/// </summary>
	public static void PlayMusic(string name, float volume)
	{
		AudioSource music = Instance.m_Music;
		music.clip = LanguageAudio.GetSoundByName(name);
		if (volume >= 0)
		{
			music.volume = volume;
		}
		music.Play();
	}

	public static void SetMusicVolume(float volume)
	{
		Instance.m_Music.volume = volume;
	}

	public static void StopSound(StreamGroup group)
	{
		foreach (AudioSource source in Instance.m_Groups[group])
		{
			source.Stop();
		}
	}

	public static void StopSound(string name)
	{
		foreach (List<AudioSource> sources in Instance.m_Groups.Values)
		{
			foreach (AudioSource source in sources)
			{
				if (source.clip.name == name)
				{
					source.Stop();
				}
			}
		}
	}

	AudioSource FreeSource(StreamGroup group)
	{
		List<AudioSource> sources = m_Groups[group];
		foreach (AudioSource source in sources)
		{
			if (!source.isPlaying)
			{
				return source;
			}
		}
		AudioSource added = gameObject.AddComponent<AudioSource>();
		sources.Add(added);
		return added;
	}
}
