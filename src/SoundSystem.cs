/*
 * A lazily created singleton that plays a one-shot clip loaded from Resources under Sound, named
 * after the enum member's name.
 */
using UnityEngine;

public class SoundSystem : MonoBehaviour
{
    public AudioSource audioSource;

    private static SoundSystem instance;

    public static SoundSystem Instance
    {
        get
        {
            if (instance == null)
                new GameObject("SoundSystem").AddComponent<SoundSystem>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void PlayUISFX(sfxClipName clip)
    {
        Play(clip.ToString());
    }

    public void PlayNPCSound(npcClipName clip)
    {
        Play(clip.ToString());
    }

    private void Play(string clipName)
    {
        // This class never sets audioSource, so an instance made by Instance needs one assigned
        // before anything is played.
        audioSource.PlayOneShot(Resources.Load<AudioClip>("Sound/" + clipName));
    }
}
