using UnityEngine;

/// <summary>
/// An audio source of the AudioController that plays one clip at a time, chosen by name.
/// </summary>
public class SoundClip
{
	public string clipName = string.Empty;
	private AudioSource source;

	public bool isPlaying
	{
		get { return source != null && source.isPlaying; }
	}

	public void Init(GameObject owner)
	{
		source = owner.AddComponent(typeof(AudioSource)) as AudioSource;
		source.playOnAwake = false;
	}

	public void Play(string clipName)
	{
		this.clipName = clipName;
		source.clip = AssetController.get.GetAudioClipByName(clipName);
		if (source.clip != null)
		{
			source.Play();
		}
	}
}
