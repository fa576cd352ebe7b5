/*
 * A Unity component that gives each assigned clip its own AudioSource on one shared emitter object
 * and reaches those sources through a dictionary keyed by clip. Start builds the sources, and
 * Update pushes the public muted and masterVolume fields through the properties every frame, so
 * inspector edits reach every source. One-shot clips play in coroutines that wait for the clip's
 * length. Looping ambience fades in, holds until StopLoopAudio clears a shared flag, then fades
 * out. Callers run these methods with StartCoroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * Class responsible for audio off all sound in the game
 */
public class TheatreAudioHandler : MonoBehaviour
{
    private bool isAudioLoop;
    public GameObject theatreSoundEmitter; // All sounds on the game are positionally played on this emitter
    public bool muted;
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so assigning the same clip to two fields makes
    /// Start throw.
    /// </summary>
    private Dictionary<AudioClip, AudioSource> audioDict; //associating key audio and gameObject

    /// <summary>
    /// The backing fields let the setters act only on a real change, even though Update assigns the
    /// properties every frame.
    /// </summary>
    private bool _muted;
    /// <summary>Mutes all sound on the game</summary>
    public bool Muted
    {
        get { return _muted; }
        set
        {
            if (value != _muted)
            {
                muted = value;
                _muted = value;
                ChangeMute(_muted);
            }
        }
    }

    private float _masterVolume = 1.0f;
    public float masterVolume = 1.0f;
    public float soundFadeInTime = 4.0f;
    public float soundFadeOutTime = 1.0f;
    /// <summary>Sets the volume of all the sounds</summary>
    public float MasterVolume
    {
        get { return _masterVolume; }
        set
        {
            if (value != _masterVolume)
            {
                masterVolume = value;
                _masterVolume = value;
                ChangeVolume(_masterVolume);
            }
        }
    }

    //all the sound in the game
    public AudioClip rehearsalStart;
    public AudioClip performanceStart;
    public AudioClip performanceCancelledAmbience;
    public AudioClip performanceAudienceAmbience;
    public AudioClip achievementUnlocked;

    /**
     * Create the link for all clips in the current level of the game
     */
    void Start()
    {
        isAudioLoop = false;
        audioDict = new Dictionary<AudioClip, AudioSource>();
        SetupAudioSource(rehearsalStart, false, masterVolume);
        SetupAudioSource(performanceStart, false, masterVolume);
        SetupAudioSource(performanceCancelledAmbience, true, masterVolume);
        SetupAudioSource(performanceAudienceAmbience, true, masterVolume);
        SetupAudioSource(achievementUnlocked, false, masterVolume);
        Muted = muted;
        MasterVolume = masterVolume;
    }
    void Update()
    {
        MasterVolume = masterVolume;
        Muted = muted;
    }

    private void ChangeVolume(float volume)
    {
        foreach (KeyValuePair<AudioClip, AudioSource> elem in audioDict)
        {
            elem.Value.volume = volume;
        }
    }

    private void ChangeMute(bool shouldMute)
    {
        foreach (KeyValuePair<AudioClip, AudioSource> elem in audioDict)
        {
            elem.Value.mute = shouldMute;
        }
    }
    /** 
     * Setups the emitter receives an audioClip and configures it 
    */
    private void SetupAudioSource(AudioClip clip, bool loop, float volume)
    {
        // Null clips get no source, so playing one later makes the dictionary indexer throw
        // KeyNotFoundException.
        if (clip != null)
        {
            AudioSource audioSource = theatreSoundEmitter.AddComponent<AudioSource>();
            audioSource.clip = clip;
            audioSource.loop = loop;
            audioSource.volume = volume;
            audioSource.playOnAwake = false;
            audioDict.Add(clip, audioSource);
        }
        
    }

    private IEnumerator StartLoopAudio(AudioClip loopClip)
    {
        AudioSource audioSource = audioDict[loopClip];
        // For example, soundFadeInTime 4 gives a step of 0.25 per second, so i reaches 1 and the
        // volume reaches MasterVolume after about 4 seconds.
        float i = 0.0f;
        float step = (1.0f / soundFadeInTime);

        // This flag is shared by all loops, so one StopLoopAudio call ends every running loop.
        isAudioLoop = true;
        audioSource.Play();
        audioSource.volume = 0.0f;


        while (isAudioLoop)
        {
            // If MasterVolume rises during the hold, the fade resumes from the current i toward
            // the new value.
            if (audioSource.volume < MasterVolume)
            {
                i += step * Time.deltaTime;
                audioSource.volume = Mathf.Lerp(0.0f, MasterVolume, i);
            }
            yield return null;
        }

        step = (1.0f / soundFadeOutTime);
        i = 0.0f;

        // Lerp clamps i to 1, so the volume reaches exactly 0 and the loop ends, for example after
        // 1 second with soundFadeOutTime 1.
        while (audioSource.volume > 0.0f)
        {
            i += step * Time.deltaTime;
            audioSource.volume = Mathf.Lerp(MasterVolume, 0.0f, i);
            yield return null;
        }

        audioSource.Stop();
        // Restoring the volume after Stop means the next plain Play starts at master level and not
        // at silence.
        audioSource.volume = MasterVolume;
    }

    public IEnumerator StopLoopAudio()
    {
        // Only the flag is cleared here. The fade-out itself runs over later frames inside
        // StartLoopAudio.
        isAudioLoop = false;

        yield return null;
    }

    public IEnumerator PlayRehearsalStart()
    {
        audioDict[rehearsalStart].Play();
        // Waiting for the clip's length lets a caller that yields on this coroutine continue only
        // when the sound has finished.
        yield return new WaitForSeconds(rehearsalStart.length);
    }

    public IEnumerator PlayPerformanceStart()
    {
        audioDict[performanceStart].Play();
        yield return new WaitForSeconds(performanceStart.length);
    }

    public IEnumerator PlayLoopPerformanceCancelled()
    {
        // Yielding on the nested coroutine holds the caller through the fade-in, the hold and the
        // fade-out until the source stops.
        yield return StartCoroutine(StartLoopAudio(performanceCancelledAmbience));
    }

    public IEnumerator PlayLoopPerformanceAudience()
    {
        yield return StartCoroutine(StartLoopAudio(performanceAudienceAmbience));
    }

    public IEnumerator PlayAchievementUnlocked()
    {
        audioDict[achievementUnlocked].Play();
        yield return new WaitForSeconds(achievementUnlocked.length);
    }

}
