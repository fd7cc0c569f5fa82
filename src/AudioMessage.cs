using UnityEngine;

/// <summary>
/// An audio message bubble: tapping it plays the sound named in the story line.
/// </summary>
public class AudioMessage : MonoBehaviour
{
    public string audioFileName;

    public void OnPlayClick()
    {
        AudioSource source = GetComponent<AudioSource>();
        source.clip = Resources.Load<AudioClip>("Audio/" + audioFileName);
        source.Play();
    }
}
