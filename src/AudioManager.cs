using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the music and sound clips by name. One instance lasts the whole run, so the volumes set in
/// the options stay across scenes.
/// </summary>
public class AudioManager : GenericSingleTon<AudioManager>
{
    [Header("Sources")]
    [SerializeField] private AudioSource musicSource;
    [SerializeField] private AudioSource soundSource;

    [Header("Clips")]
    [SerializeField] private List<AudioClip> bgmClips;
    [SerializeField] private List<AudioClip> sfxClips;

    public float MusicVolume
    {
        get => musicSource.volume;
        set => musicSource.volume = value;
    }

    public float SoundVolume
    {
        get => soundSource.volume;
        set => soundSource.volume = value;
    }

    protected override void Awake()
    {
        base.Awake();
        if (Inst == this)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    public void PlayBGM(string name)
    {
        musicSource.clip = bgmClips.Find(clip => clip.name == name);
        musicSource.loop = true;
        musicSource.Play();
    }

    public void PlaySFX(string name)
    {
        soundSource.PlayOneShot(sfxClips.Find(clip => clip.name == name));
    }

    /// <summary>
    /// Plays one clip of a numbered group, e.g. "Pop" with 4 plays one of Pop1 to Pop4.
    /// </summary>
    public void PlayRandomSFX(string name, int count)
    {
        PlaySFX(name + Random.Range(1, count + 1));
    }
}
