/*
 * Keeps one AudioSource per configured sound on a single persistent object and plays or stops them
 * by name. Only the surviving instance builds sources in Awake, so calls must go through instance.
 * A shared multiplier scales each sound's volume at the moment it starts.
 */
using UnityEngine;

/// <summary>
/// Plays the game's named sounds. The first copy survives scene loads; any later copy removes
/// itself.
/// </summary>
public class AudioManager : MonoBehaviour
{
    [System.Serializable]
    public class Sound
    {
        public string name;
        public AudioClip clip;
        [Range(0, 1)]
        public float volume = 1;
        public bool loop;
        [System.NonSerialized]
        public AudioSource source;
    }

    public static AudioManager instance;

    [SerializeField]
    private Sound[] sounds;

    private float multiplier = 1;

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        foreach (Sound sound in sounds)
        {
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;
            sound.source.loop = sound.loop;
        }
    }

    public void PlaySound(string name)
    {
        Sound sound = FindSound(name);
        if (sound != null)
        {
            // The multiplier is applied only when a sound starts, so changing it leaves a playing
            // sound as it is. For example, volume 0.8 with multiplier 0.5 plays at 0.4.
            sound.source.volume = sound.volume * multiplier;
            sound.source.Play();
        }
    }

    public void StopSound(string name)
    {
        Sound sound = FindSound(name);
        if (sound != null)
        {
            sound.source.Stop();
        }
    }

    public float GetMultiplier()
    {
        return multiplier;
    }

    public void SetMultiplier(float sfxMultiplier)
    {
        multiplier = sfxMultiplier;
    }

    Sound FindSound(string name)
    {
        // The first sound with a matching name wins, so later duplicates are never reached. No
        // match logs a warning and returns null, which both callers skip.
        Sound sound = System.Array.Find(sounds, s => s.name == name);
        if (sound == null)
        {
            Debug.LogWarning("Sound not found: " + name);
        }
        return sound;
    }
}
