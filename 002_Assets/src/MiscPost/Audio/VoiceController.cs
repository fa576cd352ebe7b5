/*
 * Plays voice clips by ID through AudioController under the sound key "VoiceController", caching
 * each clip per language on first use. Play stops the current voice and caches the clip if it is
 * missing. It then starts a coroutine that waits frames until the clip is ready before playing it.
 * Caching takes the clip from LocalizationController when that has one, otherwise it streams an
 * .ogg from webURL. An empty language string selects the unlocalized table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VoiceController : MonoBehaviour
{
	public AudioClip temp;
	public string webURL = string.Empty;

	protected Dictionary<string, AudioClip> unlocalizedAudioTable = new Dictionary<string, AudioClip>();
	protected Dictionary<string, Dictionary<string, AudioClip>> localizedAudioTable = new Dictionary<string, Dictionary<string, AudioClip>>();
	protected string _currentLanguage = "English";

	#region Singleton
	private static VoiceController instance = null;
	public static VoiceController get
	{
		get
		{
			if(Application.isPlaying)
			{
				if(instance == null)
				{
					// The prefab is created only during play. Outside play mode this returns
					// whatever instance is held, which may be null.
					instance = Instantiate(Resources.Load("Standard/Instantiated/VoiceController", typeof(VoiceController))) as VoiceController;
					instance.Init();
					DontDestroyOnLoad(instance);
				}
			}

			return instance;
		}
	}

	public void Touch()
	{

	}

	private void Init()
	{
	}
	#endregion

	//-----------------
	// Public Methods
	//-----------------
	public string currentLanguage
	{
		get
		{
			return _currentLanguage;
		}
		set
		{
			PlayerPrefs.SetString("CurrentVoiceLanguage", value);
			_currentLanguage = value;
		}
	}

	//----------
	public void Play(string audioID)
	{
		Play(audioID, false);
	}

	//----------
	public void Play(string audioID, bool localized)
	{
		Play(audioID, localized ? currentLanguage : string.Empty);
	}

	//----------
	public void Play(string audioID, string language)
	{
		// Stop can be called after Cache
		Stop();

		if(!GetStoreageTable(language).ContainsKey(audioID))
		{
			CacheAudio(audioID, language);
		}

		// Assume this is correct
		PlayWhenReady(GetStoreageTable(language)[audioID]);
	}

	//----------
	public void Stop()
	{
		AudioController.get.StopSound("VoiceController");
	}

	//-----------------
	// Private Methods
	//-----------------
	protected void PlayWhenReady(AudioClip clip)
	{
		StartCoroutine(DoPlayWhenReady(clip));
	}

	protected IEnumerator DoPlayWhenReady(AudioClip clip)
	{
		// Always waits at least one frame before checking readiness.
		yield return 0;
		
		while(clip != null && !clip.isReadyToPlay)
		{
			yield return 0;
		}

		// to prevent audioClips becoming null on www errors
		if(clip != null)
		{
			AudioController.get.PlaySound("VoiceController", clip);
		}
		else
		{
			Debug.LogWarning(string.Format("AudioClip became null, this should only happen if a www error occured"));
		}
	}
	
	//----------
	// Cache the audio in the table if it isn't there
	public void CacheAudio(string audioID, bool localized)
	{
		StartCoroutine(DoCacheAudio(audioID, localized ? currentLanguage : string.Empty));
	}
	
	//----------
	public void CacheAudio(string audioID, string language)
	{
		StartCoroutine(DoCacheAudio(audioID, language));
	}
	
	//----------
	protected IEnumerator DoCacheAudio(string audioID, string language)
	{
		// For example, webURL "Base", language "English" and audioID "Intro" give
		// "base/english/Intro.ogg"; the audioID keeps its case.
		string path = (webURL.ToLower() + (language != string.Empty ? "/" + language.ToLower() : string.Empty) + "/" + audioID + ".ogg");
		Dictionary<string, AudioClip> storageTable = GetStoreageTable(language);
		if(!storageTable.ContainsKey(audioID))
		{
			if(LocalizationController.get.HasAudioClip(audioID))
			{
				storageTable.Add(audioID, LocalizationController.get.GetAudioClipByName(audioID));
				yield break;
			}
			else
			{
				WWW www = new WWW(path);
				// The streaming clip is stored before the download finishes, so Play can start
				// waiting on isReadyToPlay at once.
				storageTable.Add(audioID, www.audioClip);
				
				while(!www.isDone)
				{
					yield return 0;
				}
				
				if(www.error != null)
				{
					// Removing the entry on error lets a later Play or CacheAudio retry the fetch.
					storageTable.Remove(audioID);
					www.Dispose();
				}
			}
		}
		else
		{
			Debug.LogWarning(string.Format("The audio name {0} is already cached in the table for {1}", audioID, (language != string.Empty ? language : "globals")));
		}
	}

	//------------
	protected Dictionary<string, AudioClip> GetStoreageTable(string language)
	{
		// If no language we assume that this is not a localized audio clip
		if(language == string.Empty)
		{
			return unlocalizedAudioTable;
		}
		else
		{
			// Add language if never added
			if(!localizedAudioTable.ContainsKey(language))
			{
				// Tables are created lazily, so a non-empty language never yields a missing table.
				localizedAudioTable.Add(language, new Dictionary<string, AudioClip>());
			}

			return localizedAudioTable[language];
		}
	}
}
