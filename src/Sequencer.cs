/*
 * Turns a level's MIDI file into a time-sorted list of balls and runs the rhythm game over them.
 * LoadSong parses every track into balls, merges near-simultaneous ones, gives each a left or
 * right side and may repeat the song. Update then reads taps or arrow keys, judges them against
 * the next unjudged ball, and advances a game clock whose speed eases toward a target. Results go
 * out through OnBallHit.
 */
using UnityEngine;
using CSharpSynth.Midi;
using System.Collections.Generic;
using System;

public class Sequencer : MonoBehaviour
{
	/// <summary>
	/// The index is that of the ball judged, or -1 (right) and -2 (left) for a tap that matched no
	/// ball; bOk is true only for a correct hit.
	/// </summary>
	public delegate void OnBallHitDelegate(int ballIndex, bool bOk);
	public event OnBallHitDelegate OnBallHit;

	//ball balls keep the ball order sorted by time.
	public List<Ball> m_balls;
	public float m_fGameTime;
	public bool m_bPausedTime;
	public bool m_bPausedGame;

	private MidiFile midi;

	static private byte[] instruments;

	private int m_lastNote = 0;
	private bool m_bLastRight = false;

	/// <summary>
	/// Index of the last ball already hit or missed; the ball to judge next is always this plus
	/// one, starting from -1 after LoadSong.
	/// </summary>
	private int lastActiveBallIndex;
	private int m_nNotesDone;
	private float m_fNotesProgression;

	private float m_fMidiSpeed;

	private float m_midiSpeedModifierTarget = 0.5f;
	private float m_midiSpeedModifier = 0.5f;

	public void SetMidiSpeed(float midiSpeed)
	{
		m_fMidiSpeed = midiSpeed;
	}

	public float GetProgress()
	{
		return m_nNotesDone / (float)m_balls.Count;
	}

	public int GetLastBallIndex()
	{
		return lastActiveBallIndex;
	}

	void Awake ()
	{
	}

	public void LoadSong(int level)
	{
		instruments = new byte[16];
		m_balls = new List<Ball>();
		m_lastNote = 0;
		m_bLastRight = false;

		LoadBalls(level);

		// Starting at -3 gives three seconds of game time before a ball at time 0 becomes due.
		m_fGameTime = -3.0f;
		//reset values
		lastActiveBallIndex = -1;
		m_bPausedTime = false;
		m_bPausedGame = false;

		m_nNotesDone = 0;
		m_fNotesProgression = 0;
	}

	void Update ()
	{
		if(m_bPausedGame)
			return;

		CheckHit();
		PlaySong();
	}

	public void PlaySong()
	{
		if(m_bPausedTime)
			return;
		m_fGameTime += Time.deltaTime * GetGameTimeModifier();

		// At most one ball is judged per frame. A ball whose time passes without a hit becomes
		// HIT_ERROR and is reported as a miss.
		if(lastActiveBallIndex + 1 < m_balls.Count)
		{
			int newIndex = lastActiveBallIndex + 1;
			m_balls[newIndex].m_bLastBall = true;

			if(m_balls[newIndex].fTimeToPlay <= m_fGameTime)
			{
				lastActiveBallIndex = newIndex;
				m_balls[newIndex].m_state = Ball.e_State.HIT_ERROR;
				if(OnBallHit != null)
					OnBallHit(newIndex, false);
			}
		}
	}

	private void CheckHit()
	{
		if(Input.touchCount > 0)
		{
			for(int n = 0; n < Input.touchCount; n++)
			{
				if(Input.GetTouch(n).phase == TouchPhase.Began)
				{
					// A tap right of world x = 0 counts as right. Touches take precedence over the
					// mouse, and the mouse over the arrow keys.
					bool bRight = Camera.main.ScreenToWorldPoint(Input.GetTouch(n).position).x > 0;
					InputHit(bRight);
				}
			}
		}
		else
		{
			if(Input.GetMouseButtonDown(0))
			{
				bool bRight = Camera.main.ScreenToWorldPoint(Input.mousePosition).x > 0;
				InputHit(bRight);
			}
			else if (Input.GetKeyDown(KeyCode.LeftArrow))
			{
				InputHit(false);
			}
			else if (Input.GetKeyDown(KeyCode.RightArrow))
			{
				InputHit(true);
			}
		}
	}

	private void InputHit(bool bRightInput)
	{
		// No more balls to hit
		if(lastActiveBallIndex + 1 < m_balls.Count)
		{
			int nextIndex = lastActiveBallIndex + 1;
			float fDiff = m_balls[nextIndex].fTimeToPlay - m_fGameTime;

			// Only an upper bound is checked here: a tap less than TIME_DISTANCE_HIT seconds
			// before the ball's time is judged.
			if(fDiff < ConfigData.TIME_DISTANCE_HIT)
			{
				//good hit
				if((bRightInput &&  m_balls[nextIndex].bRight) ||			// right hit 						
				   (!bRightInput && !m_balls[nextIndex].bRight))			// left hit
				{
					m_balls[nextIndex].m_state = Ball.e_State.HIT_OK;
					lastActiveBallIndex = nextIndex;
					if(OnBallHit != null)
					{
						OnBallHit(nextIndex, true);
						m_nNotesDone ++;
						// Accuracy peaks when the tap lands half a window early. With T as
						// TIME_DISTANCE_HIT, fDiff = T/2 gives 1, fDiff = T/4 gives 0.5 and then
						// 0.0625 after the fourth power, and fDiff = 0 gives 0.
						float progression = Mathf.Abs((fDiff-(ConfigData.TIME_DISTANCE_HIT/2))/(ConfigData.TIME_DISTANCE_HIT/2));
						progression = 1-progression;
						progression = progression*progression*progression*progression;
						m_fNotesProgression += progression;
					}
				}
				else
				{
					if(OnBallHit != null)
						OnBallHit(bRightInput? -1 : -2, false);
				}

			}
			else
			{
				if(OnBallHit != null)
					OnBallHit(bRightInput? -1 : -2, false);
			}
		}
	}

	private float DeltaTimetoSecs(uint DeltaTime)
	{
		return DeltaTimetoMs(DeltaTime)/1000.0f;
	}

	private int DeltaTimetoMs(uint DeltaTime)
	{
		// Converts ticks to milliseconds as ticks * 60000 / (BPM * ticks per beat), scaled by
		// m_fMidiSpeed and rounded. For example, 480 ticks at 120 BPM with 480 ticks per beat and
		// speed 1 give 500 ms.
		return (int)Math.Round(m_fMidiSpeed*((float)DeltaTime * (60000f / ((long)midi.BeatsPerMinute * midi.MidiHeader.DeltaTiming))));
	}

	private float DeltaTimetoSecsNoMidiSpeed(uint DeltaTime)
	{
		return DeltaTimetoMsNoMidiSpeed(DeltaTime)/1000.0f;
	}

	private int DeltaTimetoMsNoMidiSpeed(uint DeltaTime)
	{
		return (int)Math.Round((float)DeltaTime * (60000f / ((long)midi.BeatsPerMinute * midi.MidiHeader.DeltaTiming)));
	}

	private void LoadBalls(int level)
	{
		int trackIx = 0;
		string path = "Midis/midi"+(level+1)+".mid";
		float fCurrentTime = 0.0f;

		midi = new MidiFile(path);
		// Channel names are cleared first, because Sequence_Or_Track_Name events met during
		// parsing map tracks to sounds again.
		Singleton<ConfigData>.Get().m_synth.ResetChannelNames();

		//run all tracks
		foreach(MidiTrack track in midi.Tracks)
		{
			// Each track restarts at time 0. A tempo event changes BeatsPerMinute for every
			// conversion after it, including those in later tracks.
			fCurrentTime = 0.0f;
			for(int i = 0; i < track.MidiEvents.Length; i++)
			{
				MidiEvent midiEvent = track.MidiEvents[i];
				fCurrentTime += DeltaTimetoSecs(midiEvent.deltaTime);
				ProcessMidiEvent(midiEvent, fCurrentTime, i, track, trackIx);
			}
			trackIx ++;
		}
		
		//sort the balls by start time to maintain consistency
		m_balls.Sort((Ball p1, Ball p2) => { return p1.fTimeToPlay.CompareTo(p2.fTimeToPlay); });

		// Collapsing, side assignment and duplication all rely on the list being sorted by time.
		CollapseBallNotes();
		SetLeftRight();
		DuplicateDuration(level);
	}

	private void DuplicateDuration(int level)
	{
		// The song length is the last ball's time, so the list must not be empty. For levels from
		// 4 up, a song of at most 55 s is played twice: with a duration of 40, a ball at 0.2 is
		// copied to 40.7, and the copies stay sorted after the originals.
		float duration = m_balls[m_balls.Count-1].fTimeToPlay;

		if(level < 4 || duration > 55.0f)
			return;

		List<Ball> newBalls = new List<Ball>();

		for(int i = 0; i < m_balls.Count; i++)
		{
			Ball ball = new Ball(m_balls[i]);
			ball.fTimeToPlay += duration+0.5f;
			newBalls.Add(ball);
		}

		m_balls.AddRange(newBalls);
	}

	private void SetLeftRight()
	{
		for(int i=1;i<m_balls.Count;++i)
		{
			int nNotes;
			float fAvgCurrentNote = 0;
			float fAvgLastNote = 0;

			// Side follows pitch direction, with parameter1 as the note number. Previous notes 60
			// and 64 (average 62) followed by 65 put a ball on the right, and equal averages keep
			// the previous side. Ball 0 keeps the side chosen in ProcessMidiEvent.
			nNotes = 0;
			for(int j=0;j<m_balls[i-1].m_nNotes;++j)
			{
				nNotes ++;
				fAvgLastNote += m_balls[i-1].m_notes[j].midiEvent.parameter1;
			}
			fAvgLastNote /= nNotes;
			nNotes = 0;
			for(int j=0;j<m_balls[i].m_nNotes;++j)
			{
				nNotes ++;
				fAvgCurrentNote += m_balls[i].m_notes[j].midiEvent.parameter1;
			}
			fAvgCurrentNote /= nNotes;
			if(fAvgCurrentNote > fAvgLastNote)
			{
				m_balls[i].bRight = true;
			}
			else if(fAvgCurrentNote < fAvgLastNote)
			{
				m_balls[i].bRight = false;
			}
			else
			{
				m_balls[i].bRight = m_balls[i-1].bRight;
			}
		}
	}

	/*
	 * Collapsed notes will be shown as two notes
	 */
	private void CollapseBallNotes()
	{
		for(int i=1;i<m_balls.Count;++i)
		{
			// A ball within 0.05 s of its predecessor is merged into it, and i-- makes the next
			// comparison against the kept ball. Balls at 0.00, 0.03 and 0.06 therefore become one
			// ball at 0.00 with both earlier notes, plus a separate ball at 0.06.
			if(m_balls[i].fTimeToPlay - m_balls[i-1].fTimeToPlay < 0.05f)
			{
				for(int j=0;j<m_balls[i].m_nNotes; ++j)
				{
					m_balls[i-1].AddBallNote(m_balls[i].m_notes[j].midiEvent, m_balls[i].m_notes[j].instrument, m_balls[i].m_notes[j].fDuration, m_balls[i].m_notes[j].nTrack);
				}
				m_balls.RemoveAt(i);
				i--;
			}
		}
	}

	/*find duration by reading this notes as off, but from the current time*/
	private float FindNoteDuration(MidiEvent midiEvent,int trackIndex, MidiTrack track)
	{
		// Sums delta ticks from the following event up to a Note_Off on the same channel and note,
		// then converts them without m_fMidiSpeed. If no matching Note_Off is found, the duration
		// is 0.
		uint deltaTimeAcc = 0;
		float fDuration;
		/* loop for following midi events*/
		for(int i = trackIndex+1; i < track.MidiEvents.Length; i++)
		{
			MidiEvent crtMidiEvent = track.MidiEvents[i];
			deltaTimeAcc += crtMidiEvent.deltaTime;
			if(crtMidiEvent.midiChannelEvent == MidiHelper.MidiChannelEvent.Note_Off &&
			   crtMidiEvent.channel == midiEvent.channel &&
			   crtMidiEvent.parameter1 == midiEvent.parameter1)
			{
				fDuration = DeltaTimetoSecsNoMidiSpeed(deltaTimeAcc);
				return fDuration;
			}
		}

		return 0;
	}

	public void SetGameTimeModifier(float modifier)
	{
		m_midiSpeedModifierTarget = modifier;
	}

	private float GetGameTimeModifier()
	{
		// The modifier eases toward the target: going from 0.5 toward 1, it reaches about 0.54
		// after a 1/60 s frame. The returned speed maps a modifier of 0, 0.5 and 1 to 0.7, 1.0 and
		// 1.3.
		float transitionSpeed = Mathf.Min(Time.deltaTime*5, 1);
		m_midiSpeedModifier += (m_midiSpeedModifierTarget - m_midiSpeedModifier)*transitionSpeed;
		return 1.0f + m_midiSpeedModifier*0.6f - 0.3f;
	}

	private void ProcessMidiEvent(MidiEvent midiEvent, float fCurrentTime, int trackIndex, MidiTrack track, int nTrack)
	{
		if(midiEvent.midiChannelEvent != MidiHelper.MidiChannelEvent.None)
		{
			switch(midiEvent.midiChannelEvent)
			{
			case MidiHelper.MidiChannelEvent.Program_Change:
				//set the instrument
				Debug.Log("program change :" + (midiEvent.parameter1 )+ "channel" + midiEvent.channel);
				if(midiEvent.channel != 9)
				{
					instruments[midiEvent.channel] = midiEvent.parameter1;
				}
				else
				{
					instruments[midiEvent.channel] = midiEvent.parameter1;
				}
				break;
			case MidiHelper.MidiChannelEvent.Note_On:
				float fDuration = FindNoteDuration(midiEvent,trackIndex, track);
				bool bRight;

				// This first side compares the note with the previous Note_On of any track in this
				// load. SetLeftRight later overwrites it for every ball except the first.
				if(midiEvent.parameter1 > m_lastNote)
				{
					bRight = true;
				}
				else if(midiEvent.parameter1 == m_lastNote)
				{
					bRight = m_bLastRight;
				}
				else
				{
					bRight = false;
				}

				m_balls.Add(new Ball(midiEvent, instruments[midiEvent.channel], fDuration, fCurrentTime, bRight, nTrack));
				
				m_lastNote = midiEvent.parameter1;
				m_bLastRight = bRight;
				break;
			case MidiHelper.MidiChannelEvent.Note_Off:
				break;
			}
		}
		else
		{
			switch(midiEvent.midiMetaEvent)
			{
			case MidiHelper.MidiMetaEvent.Tempo:
				// The tempo parameter is microseconds per quarter note, so 500000 gives 120 BPM.
				midi.BeatsPerMinute = 60000000 / Convert.ToUInt32(midiEvent.Parameters[0]);
				Debug.Log(" BEAT CHANGE!!!!!!!!!!! " + midi.BeatsPerMinute);
				break;
			case MidiHelper.MidiMetaEvent.Sequence_Or_Track_Name:
				//sequence name for the _UNITY file sequence names are used to assign the correct sound clip for each channel
				Singleton<ConfigData>.Get().m_synth.SetChannelName(midiEvent.Parameters[1].ToString(),nTrack);
				break;
			}
		}
	}




}
