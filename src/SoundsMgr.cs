/*
 * Plays the interface click sounds on an AudioSource that Awake adds to this object, taking the
 * clips from the synthesizer held by ConfigData.
 */
using UnityEngine;

public class SoundsMgr : MonoBehaviour
{
    public enum e_SoundEvents
    {
        CLICK_BUTTON,
        CLICK_BACK
    }
    AudioSource m_audioSource;

    void Awake()
    {
        m_audioSource = gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Takes the event as an int; values outside the enum play nothing.
    /// </summary>
    public void SoundEvent(int soundEvent)
    {
        switch (soundEvent)
        {
            case (int)e_SoundEvents.CLICK_BUTTON:
                m_audioSource.PlayOneShot(Singleton<ConfigData>.Get().m_synth.GetAudioClip(1));
                break;
            case (int)e_SoundEvents.CLICK_BACK:
                m_audioSource.PlayOneShot(Singleton<ConfigData>.Get().m_synth.GetAudioClip(3));
                break;
        }
    }
}
