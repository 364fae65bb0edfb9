/*
 * Plays sound effects through the AudioSource on the object named "Main Camera". Init must run
 * first, because the other methods use the source it stores.
 */
using UnityEngine;
public class AudioManager : Singleton<AudioManager>
{
    private AudioSource audio;

    public void Init()
    {
        audio = GameObject.Find("Main Camera").GetComponent<AudioSource>();
    }

    public void PlayMusic(string name)
    {

    }

    public void PlayEffect(string name)
    {
        // Each call loads the clip from Resources under the Audio folder by name. PlayOneShot
        // layers it over sounds already playing instead of replacing them.
        AudioClip clip = Resources.Load<AudioClip>("Audio/" + name);
        audio.clip = clip;
        audio.PlayOneShot(clip);
    }

    public void PlayClickEffect()
    {
        PlayEffect("1001");
    }

    public void CloseEffect()
    {
        audio.mute = true;
    }

    public void OpenEffect()
    {
        audio.mute = false;
    }
}
