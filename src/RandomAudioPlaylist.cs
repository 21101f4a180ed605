using UnityEngine;

/// <summary>
/// Plays one of its clips at random on its AudioSource.
/// </summary>
public class RandomAudioPlaylist : MonoBehaviour
{
    [SerializeField] private AudioClip[] clips;

    public void PlayRandomClip()
    {
        PlayRandomClip(1f);
    }

    public void PlayRandomClip(float volume)
    {
        AudioSource source = GetComponent<AudioSource>();
        if (clips.Length == 0 || source == null)
        {
            return;
        }
        source.clip = clips[Random.Range(0, clips.Length)];
        source.volume = volume;
        source.Play();
    }
}
