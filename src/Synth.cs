/*
 * Plays notes through a fixed set of AudioSources, pitch-shifting one sample per instrument. Init
 * must run first: it loads a clip for each sound name from Resources/audio and creates 15 pooled
 * sources. While a song loads, ResetChannelNames and SetChannelName link each track index to the
 * sound whose name matches the track name. PlayBall then plays each note of a ball on the next
 * pooled source.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CSharpSynth.Midi;

public class Synth : MonoBehaviour
{
	public GameObject m_audioSourcesGO;

    private const int MAX_AUDIO_SOURCES = 15;
    
    public float m_errorPitch = 1.5f;
    public int m_errorSOund = 18;

	float[] sampleBuffer;

	AudioClip[] clip_start;
	AudioClip clip_loop;
	AudioSource m_audioSource;
    /// <summary>
    /// Keys and values are both strings: a track index maps to an index into m_sounds.
    /// </summary>
    private Hashtable m_instrumentsMap = new Hashtable(); //tracks to instruments map

	/// <summary>
	/// Sources are reused in rotation, so the sixteenth note played restarts the source that played
	/// the first.
	/// </summary>
	private LimitedPool<AudioSource> m_audioSourceQ = new LimitedPool<AudioSource>();

	private int[] m_instrumentTranspose;
	private List<string> m_sounds = new List<string>();

	public AudioClip GetAudioClip(int clipIndex)
	{
		return clip_start[clipIndex];
	}

	void Awake()
	{
			m_audioSource = gameObject.AddComponent<AudioSource>();
			m_audioSource.playOnAwake = false;
	}

	void OnEnable()
	{
	}

	void OnDisable()
	{
		ClearActiveSounds();
	}

	private void ClearActiveSounds()
	{

  }

  public void ResetChannelNames()
  {
      //Reset the sequence name
      m_instrumentsMap.Clear();

      m_instrumentTranspose = new int[m_sounds.Count];

      ClearActiveSounds();
	}

  public void SetChannelName(string name, int index)
	{
		for(int i = 0; i < m_sounds.Count; ++i)
		{
			// Only an unmapped track gets linked. A track that is already mapped keeps its first
			// sound, and the call ends with the warning.
			if(m_sounds[i].CompareTo(name) == 0 && !m_instrumentsMap.Contains("" + index))
			{
				m_instrumentsMap.Add("" + index, "" + i);
				return;
			}
		}

		Debug.LogWarning("No sound found for track :" + name + "FIN");
	}

	public void Init()
	{
		m_sounds = new List<string>(new string[]{"Atari",
			"Bamboo Chimes",
			"Bombo",
			"Bongo",
			"Cencerro",
			"Drum",
			"Glass Marimba",
			"Glock",
			"Marimba",
			"Metal Agudo",
			"PIANO56_loop",
			"Rototoms",
			"Snare",
			"Taikos",
			"Tambor",
			"Temple Block",
			"Toms Futuro",
			"Wood Perc",
			"Error"});
        
        //Load the start portion of the clips.
		clip_start = new AudioClip[m_sounds.Count];
		for(int i = 0; i < m_sounds.Count; ++i)
		{
			clip_start[i] = Resources.Load("audio/"+m_sounds[i]) as AudioClip;
		}

		m_instrumentTranspose = new int[m_sounds.Count];
		for(int i = 0; i < m_sounds.Count; ++i)
		{
			m_instrumentTranspose[i] = 0;
		}

        clip_loop = null;

		//preallocate audio sources for sound pool
		for(int i = 0; i < MAX_AUDIO_SOURCES; i++)
		{
			AudioSource audioSource = m_audioSourcesGO.AddComponent<AudioSource>();
			audioSource.clip = null;
			audioSource.playOnAwake = false;
			m_audioSourceQ.Push(audioSource);
			audioSource.enabled = false;
		}
	}

	public void PlayError()
	{
		m_audioSource.pitch = m_errorPitch;
		// m_errorSOund indexes clip_start; 18 is the position of Error in Init's list.
		m_audioSource.PlayOneShot(clip_start[m_errorSOund]);
	}

	public void PlayBall(Ball ball)
	{
        for(int i = 0; i < ball.m_nNotes; i++)
        {
            // A track that had no sound assigned from its name stays silent.
            if (!m_instrumentsMap.Contains("" + ball.m_notes[i].nTrack))
                continue;
			AudioSource audioSource = m_audioSourceQ.Pop();
			audioSource.enabled = true;
            int instrumentIndex = int.Parse("" + m_instrumentsMap["" + ball.m_notes[i].nTrack]);//parse track number index into an instrument by the name


			//first time play the note at the original note pitch
			if(m_instrumentTranspose[instrumentIndex] == 0)
			{
				// The first note an instrument plays sets its transpose to minus that note, so it
				// sounds at the sample's own pitch and later notes are shifted relative to it. A
				// first note of 60 followed by 67 gives a pitch of 2^(7/12), about 1.50. Index 10
				// is PIANO56_loop, which is pinned to -64 so that note 64 plays unshifted.
				m_instrumentTranspose[instrumentIndex] = -ball.m_notes[i].midiEvent.parameter1;
			}


			int transpose = m_instrumentTranspose[instrumentIndex];

			//HACK for piano
			if(instrumentIndex == 10)
				transpose = -64;

			//Transpose the pitch
            audioSource.pitch = Mathf.Pow(2, ((float)ball.m_notes[i].midiEvent.parameter1 + transpose) / 12.0f);
			audioSource.loop = false;
			audioSource.clip = clip_start[instrumentIndex];
			audioSource.Play();
            
            if(clip_loop == null)//no loop for now
            {
                continue;
            }
        }
	}
}
