/*
 * Keeps one audio hub that survives scene loads and turns each configured Sound into its own
 * AudioSource on this object, keyed by id. Other scripts play, stop, pause or query those sources
 * by id. A master volume saved in PlayerPrefs multiplies every source's base volume, so the
 * loudness heard and the stored setting stay in step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    private float masterVolume = 1f;

    [Header("Все звуки игры")]
    public List<Sound> sounds = new List<Sound>();
    /// <summary>
    /// Filled once in Awake and read by every by-id method; unknown ids are ignored, and only Play
    /// logs a warning for them.
    /// </summary>
    private Dictionary<string, AudioSource> sources =
        new Dictionary<string, AudioSource>();

    void Awake()
    {
        // A second copy, for example from reloading a scene that holds this object, destroys
        // itself and returns before adding sources, so the first instance's registry stays.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        foreach (Sound sound in sounds)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();

            source.clip = sound.clip;
            source.volume = sound.volume;
            // The unscaled volume is kept so SetMasterVolume can rescale from it instead of
            // compounding on already scaled values.
            sound.defaultVolume = sound.volume;
            source.pitch = sound.pitch;
            source.loop = sound.loop;

            // Ids must be unique, because Dictionary.Add throws on a repeated key.
            sources.Add(sound.id, source);
            Instance.Play("NightTheme1");
        }

        masterVolume = PlayerPrefs.GetFloat("MasterVolume", 1f);

        foreach (AudioSource source in sources.Values)
        {
            source.volume *= masterVolume;
        }
    }

    public void SetMasterVolume(float volume)
    {
        masterVolume = Mathf.Clamp01(volume);

        foreach (Sound sound in sounds)
        {
            if (sources.TryGetValue(sound.id, out AudioSource source))
            {
                // Rebuilt from the base volume each time, so calling this with 0.5 twice leaves a
                // 0.8 sound at 0.4, not 0.2.
                source.volume = sound.defaultVolume * masterVolume;
            }
        }

        PlayerPrefs.SetFloat("MasterVolume", masterVolume);
    }

    public void Play(string id)
    {
        if (sources.TryGetValue(id, out AudioSource source))
        {
            source.Play();
            return;
        }

        Debug.LogWarning($"Sound '{id}' not found.");
    }

    public void Stop(string id)
    {
        if (sources.TryGetValue(id, out AudioSource source))
        {
            source.Stop();
        }
    }

    // ПАУЗА
    public void Pause(string id)
    {
        if (sources.TryGetValue(id, out AudioSource source))
        {
            source.Pause();
        }
    }

    // ПРОДОЛЖИТЬ
    public void UnPause(string id)
    {
        if (sources.TryGetValue(id, out AudioSource source))
        {
            source.UnPause();
        }
    }

    public bool IsPlaying(string id)
    {
        return sources.TryGetValue(id, out AudioSource source) && source.isPlaying;
    }

    public void SetVolume(string id, float volume)
    {
        if (sources.TryGetValue(id, out AudioSource source))
        {
            source.volume = volume;
        }
    }

    public void PlayOneShot(AudioClip clip, float volume = 1f)
    {
        // Plays through a temporary object at the main camera's position, so Camera.main must
        // exist when this is called.
        AudioSource.PlayClipAtPoint(
            clip,
            Camera.main.transform.position,
            volume
        );
    }

    public void PlayRandomSegment(string id, float duration = 1f)
    {
        if (sources.TryGetValue(id, out AudioSource source))
        {
            if (source.clip == null)
                return;

            // A 5 second clip with duration 1 starts somewhere between 0 and 4 seconds; a clip
            // shorter than duration always starts at 0.
            float maxTime = Mathf.Max(
                0f,
                source.clip.length - duration
            );

            source.Stop();

            // Случайная позиция
            source.time = Random.Range(
                0f,
                maxTime
            );

            source.Play();

            // Остановка через duration секунд
            StartCoroutine(
                StopAfter(source, duration)
            );
        }
    }

    private IEnumerator StopAfter(AudioSource source, float time)
    {
        yield return new WaitForSeconds(time);

        if (source != null)
        {
            source.Stop();
        }
    }
}
