/*
 * One sound's clip with its id, volume, pitch, looping and default volume.
 */
using UnityEngine;

[System.Serializable]
public class Sound
{
    public string id;
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
    public bool loop;
    public float defaultVolume;
}
