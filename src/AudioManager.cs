/*
 * Plays character voice clips through one shared AudioSource: each Play method takes a clip by
 * index from its character's array, assigns it as the source's clip and starts it, so a clip
 * already playing on that source is cut off and replaced.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Every Play method writes to this one source, so only one character clip sounds at a time.
    /// </summary>
    public AudioSource CharactersAudioSource;

    public AudioClip[] KleeAudioClips;

    public AudioClip[] DilucAudioClips;

    public AudioClip[] JeanAudioClips;

    public AudioClip[] LisaAudioClips;

    public AudioClip[] KeayaAudioClips;

    public AudioClip[] XierAudioClips;

    public AudioClip[] KafukaAudioClips;

    public AudioClip[] QingQueAudioClips;

    public void PlayKleeAudio(int Index)
    {
        // Index must lie within the array, e.g. 0 to 2 for a three-clip array, or the array access
        // throws.
        CharactersAudioSource.clip = KleeAudioClips[Index];
        CharactersAudioSource.Play();
    }

    public void PlayDilucAudio(int Index)
    {
        CharactersAudioSource.clip = DilucAudioClips[Index];
        CharactersAudioSource.Play();
    }

    public void PlayJeanAudio(int Index)
    {
        CharactersAudioSource.clip = JeanAudioClips[Index];
        CharactersAudioSource.Play();
    }

    public void PlayLisaAudio(int Index)
    {
        CharactersAudioSource.clip = LisaAudioClips[Index];
        CharactersAudioSource.Play();
    }

    public void PlayKeayaAudio(int Index)
    {
        CharactersAudioSource.clip = KeayaAudioClips[Index];
        CharactersAudioSource.Play();
    }

    public void PlayXierAudio(int Index)
    {
        CharactersAudioSource.clip = XierAudioClips[Index];
        CharactersAudioSource.Play();
    }

    public void PlayKafukaAudio(int Index)
    {
        CharactersAudioSource.clip = KafukaAudioClips[Index];
        CharactersAudioSource.Play();
    }

    public void PlayQingQueAudio(int Index)
    {
        CharactersAudioSource.clip = QingQueAudioClips[Index];
        CharactersAudioSource.Play();
    }
}
