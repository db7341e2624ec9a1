using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds sounds by name in Resources/Sounds. With cached true a clip loaded before is reused.
/// </summary>
public static class LanguageAudio
{
	static Dictionary<string, AudioClip> m_Clips = new Dictionary<string, AudioClip>();

	public static AudioClip GetSoundByName(string name, bool cached = false)
	{
		AudioClip clip;
		if (!cached || !m_Clips.TryGetValue(name, out clip))
		{
			clip = Resources.Load("Sounds/" + name, typeof(AudioClip)) as AudioClip;
			m_Clips[name] = clip;
		}
		return clip;
	}
}
