/*
 * Holds the MIDI notes that sound together at fTimeToPlay on the left or right side, plus how the
 * player's tap on it was judged. The note-taking constructor stores the first note through
 * AddBallNote, and later calls can append more notes to the same ball. The copy constructor copies
 * the used note slots into a new array of its own.
 */
using CSharpSynth.Midi;
using UnityEngine;

public class Ball
{
    public enum e_State
    {
        WAITING,
        HIT_OK,
        HIT_ERROR
    }

    public struct s_note
    {
        public MidiEvent midiEvent;
        public float fDuration;
        public byte instrument;
        public int nTrack;
    }

    public float fTimeToPlay;
    public bool m_bLastBall;
    public e_State m_state;
    /// <summary>
    /// Room for 20 notes; m_nNotes counts the slots in use from index 0, so a ball never holds more
    /// than 20.
    /// </summary>
    public s_note[] m_notes = new s_note[20];
    public int m_nNotes;
    public bool bRight;

    //create 'jumped' copy
    public Ball(Ball clone)
    {
        fTimeToPlay = clone.fTimeToPlay;
        m_bLastBall = clone.m_bLastBall;
        m_state = clone.m_state;
        // A new array, so adding notes to the copy does not change the source; s_note is a struct,
        // so each assignment below copies its fields.
        m_notes = new s_note[20];
        for (int i = 0; i < clone.m_nNotes; ++i)
        {
            m_notes[i] = clone.m_notes[i];
        }
        m_nNotes = clone.m_nNotes;
        bRight = clone.bRight;
    }

    public Ball(MidiEvent _midiEvent, byte _instrument, float _fDuration, float _fTimeToPlay,  bool _bRight, int _nTrack)
    {
        bRight = _bRight;
        m_nNotes = 0;
        m_state = e_State.WAITING;
        fTimeToPlay = _fTimeToPlay;
        m_bLastBall = false;

        AddBallNote(_midiEvent, _instrument, _fDuration, _nTrack);
    }

    public void AddBallNote(MidiEvent _midiEvent, byte _instrument, float _fDuration, int _nTrack)
    {
        // Writes into the first free slot, m_nNotes, then advances the count; e.g. a ball with 1
        // note gets its second in slot 1.
        m_notes[m_nNotes].midiEvent = _midiEvent;
        m_notes[m_nNotes].instrument = _instrument;
        m_notes[m_nNotes].fDuration = _fDuration;
        m_notes[m_nNotes].nTrack = _nTrack;
        m_nNotes++;
    }

    public void SetState(e_State state)
    {
        m_state = state;
    }
}
