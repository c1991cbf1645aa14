/*
 * Keeps one shared instance that loads every AudioClip under the Musics resources folder into a
 * name-keyed dictionary on first access. PlayMusic finds or creates the AudioSource object and
 * plays a clip by name, recording it in currentMusic so repeat requests are skipped. StopMusic and
 * SetMusicMute clear that record, and SetMusicMute saves the flag and, on unmute, resumes the
 * existing source or starts the default track.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager
{
    #region Declarations
    private const string CACHE_SOUND_STATUS = "SoundStatus";
    private static AudioManager _instance;
    /// <summary>
    /// The saved mute state is read once, when the singleton is first built and before the clips
    /// load.
    /// </summary>
    public bool isMusicMute = CacheHelper.GetBool(CACHE_SOUND_STATUS);

    public const string BGM_MUSIC_01 = "bgm_01";
    public const string BGM_MUSIC_02 = "bgm_02";

    private Dictionary<string, AudioClip> audioDictionary = new Dictionary<string, AudioClip>();

    private GameObject musicSource;

    private string currentMusic = string.Empty;
    #endregion Declarations

    #region Constructors
    private AudioManager()
    {
        LoadAll("Musics");
    }

    public static AudioManager Instance()
    {
        if (_instance == null)
        {
            _instance = new AudioManager();
        }

        return _instance;
    }

    #endregion Constructors

    #region Methods
    #region Init
    void LoadAll(string path)
    {
        AudioClip[] clips = Resources.LoadAll<AudioClip>(path);
        foreach (AudioClip ac in clips)
        {
            // If two clips share a name, the first one loaded is kept.
            if (!audioDictionary.ContainsKey(ac.name))
                audioDictionary.Add(ac.name, ac);
        }
    }
    #endregion

    #region Play
    public void PlayMusic(string name, bool loop = false)
    {
        if (isMusicMute)
            return;

        // Because a repeated name returns here, a second call for the playing track cannot change
        // its loop setting.
        if (currentMusic == name)
            return;

        // A scene object named AudioSource is reused before falling back to the prefab.
        if (musicSource == null)
            musicSource = GameObject.Find("AudioSource");

        if (musicSource == null)
        {
            GameObject go = (GameObject)Resources.Load("Prefabs/AudioSource", typeof(GameObject));
            musicSource = GameObject.Instantiate(go);
            musicSource.transform.localPosition = Vector3.zero;
        }

        // Unknown names are ignored, although the audio object is still created.
        if (audioDictionary.ContainsKey(name))
        {
            currentMusic = name;
            AudioSource audioSource = musicSource.GetComponent<AudioSource>();
            audioSource.loop = loop;
            audioSource.clip = audioDictionary[name];
            audioSource.Play();
        }
    }

    public void StopMusic()
    {
        if (musicSource != null)
        {
            currentMusic = string.Empty;
            musicSource.GetComponent<AudioSource>().Stop();
        }
    }

    #endregion

    #region Set
    public bool SetMusicMute(bool mute)
    {
        isMusicMute = mute;
        if (musicSource != null)
        {
            if (isMusicMute)
            {
                currentMusic = string.Empty;
                musicSource.GetComponent<AudioSource>().Stop();
            }
            else
            {
                AudioSource source = musicSource.GetComponent<AudioSource>();
                // Resuming forces looping and plays whatever clip is already assigned.
                source.loop = true;
                if (!source.isPlaying)
                    source.Play();
            }
        }
        else
        {
            if (!isMusicMute)
                PlayMusic(BGM_MUSIC_01, true);
        }

        CacheHelper.Save(CACHE_SOUND_STATUS, isMusicMute);

        return isMusicMute;
    }
    #endregion
    #endregion Methods
}
