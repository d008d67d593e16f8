/*
 * Plays game audio: one-shot effects through a capped pool, and background music through the
 * component's inherited audio source. SetMusic and PlayMusicOnRepeat record currentMusic, which
 * PlayMusic() and re-enabling MusicEnabled replay. Every music start is gated on musicEnabled and
 * IsUserMusicPlaying, and CheckUserMusic polls that check once per second to stop or resume music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AudioManager : Singleton<AudioManager>
{

    /// <summary>
    /// Caps the entries in Clips; a non-forced effect requested while 30 are still playing is
    /// dropped.
    /// </summary>
    private const int SoundPoolMaxSize = 30;

    private bool sfxEnabled = true;
    private bool musicEnabled = true;

    private AudioSource audioSource;
    /// <summary>
    /// Static so callers reach clip fields without an instance; it refers to the loaded prefab
    /// asset, not a scene copy.
    /// </summary>
    public static AudioList SoundList;

    private AudioClip currentMusic;
    /// <summary>
    /// One entry per playing effect, duplicates included, each removed after its clip's length.
    /// </summary>
    private List<AudioClip> Clips = new List<AudioClip>();

    #region Getters / Setters

    public bool SfxEnabled
    {
        get { return sfxEnabled; }
        set { sfxEnabled = value; }
    }

    public bool MusicEnabled
    {
        get { return musicEnabled; }
        set
        {
            musicEnabled = value;
            // Re-enabling restarts currentMusic from the beginning, looping; nothing plays if no
            // track was ever stored.
            if (!value)
            {
                audio.Stop();
            }
            else
            {
                PlayMusic(currentMusic, true);
            }
        }
    }

    #endregion

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);

        GameObject list = Resources.Load<GameObject>("Prefabs/AudioList");
        SoundList = list.GetComponent<AudioList>();
        audioSource = this.gameObject.AddComponent<AudioSource>();
    }

    protected AudioClip GetMusicByName(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>("Music/"+name);
        return clip;
    }

    public void SetMusic(string name)
    {
        currentMusic = GetMusicByName(name);
    }

    public void PlayMusic()
    {
        PlayMusic(currentMusic, true);
    }

    public void PauseMusic()
    {
        audio.Pause();
    }

    public void ResumeMusic()
    {
        if (musicEnabled && !IsUserMusicPlaying())
        {
            audio.Play();
        }
    }

    public void PlaySfx(AudioClip clip, bool force = false)
    {
        if (clip == null)
        {
            return;
        }

        if (sfxEnabled)
        {
            // force skips the cap, so Clips can grow past 30.
            if (Clips.Count < SoundPoolMaxSize || force)
            {
                Clips.Add(clip);
                AudioSource.PlayClipAtPoint(clip, Vector3.zero);
                StartCoroutine(RemoveClipFromPool(clip));
            }
        }
    }

    IEnumerator RemoveClipFromPool(AudioClip clip)
    {
        // WaitForSeconds uses scaled time, so while the game is paused the entry stays counted.
        yield return new WaitForSeconds(clip.length);
        Clips.Remove(clip);
    }

    public void PlayMusic(AudioClip clip, bool loop)
    {
        if (clip == null)
        {
            return;
        }

        if(musicEnabled && !IsUserMusicPlaying()){
            audio.Stop();
            audio.clip = clip;
            audio.loop = loop;
            audio.Play();
        }
    }

    public void StopMusic()
    {
        audio.Stop();
    }

    /// <summary>
    /// Leaves currentMusic unchanged, so a later PlayMusic() or re-enable returns to the stored
    /// track.
    /// </summary>
    public void PlayMusicOnce(string name)
    {
        AudioClip clip = GetMusicByName(name);
        PlayMusic(clip, false);
    }

    public void PlayMusicOnRepeat(AudioClip clip)
    {
        currentMusic = clip;
        PlayMusic(clip,true);
    }

    public bool IsUserMusicPlaying()
    {
        return false;
    }

    bool user_music_playing = false;
    float check_user_music_time = 0f;
    public void CheckUserMusic()
    {
        // Accumulates frame time; at 60 fps, about 60 calls pass before the check runs.
        check_user_music_time += Time.deltaTime;

        if (check_user_music_time >= 1.0f)
        {
            check_user_music_time = 0f;

            if (musicEnabled)
            {
                bool isPlaying = IsUserMusicPlaying();
                // Only a change of state acts: user music starting stops ours, and its ending
                // resumes it.
                if (user_music_playing != isPlaying)
                {
                    user_music_playing = isPlaying;

                    if (user_music_playing)
                    {
                        StopMusic();
                    }
                    else
                    {
                        ResumeMusic();
                    }
                }
            }
        }
    }
}
