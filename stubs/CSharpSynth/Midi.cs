// Stand-in for the CSharpSynth MIDI reader (CSharpSynth.Midi): reads MIDI files with NAudio.Midi.
using System;
using System.IO;
using N = NAudio.Midi;

namespace CSharpSynth.Midi
{
    public static class MidiHelper
    {
        public enum MidiChannelEvent { None, Note_On, Note_Off, Program_Change }
        public enum MidiMetaEvent { None, Tempo, Sequence_Or_Track_Name }
    }

    public class MidiHeader
    {
        public int DeltaTiming; // ticks per quarter note
    }

    public class MidiEvent
    {
        public uint deltaTime; // ticks since the previous event of the same track
        public MidiHelper.MidiChannelEvent midiChannelEvent = MidiHelper.MidiChannelEvent.None;
        public MidiHelper.MidiMetaEvent midiMetaEvent = MidiHelper.MidiMetaEvent.None;
        public byte parameter1;
        public byte parameter2;
        public byte channel; // 0-based
        public object[] Parameters;
    }

    public class MidiTrack
    {
        public MidiEvent[] MidiEvents;
    }

    public class MidiFile
    {
        public MidiTrack[] Tracks;
        public MidiHeader MidiHeader;
        public uint BeatsPerMinute { get; set; } = 120;

        /// <summary>Reads path relative to the Resources folder beside the binaries.</summary>
        public MidiFile(string path)
        {
            N.MidiFile file = new N.MidiFile(Path.Combine(AppContext.BaseDirectory, "Resources", path), false);
            MidiHeader = new MidiHeader { DeltaTiming = file.DeltaTicksPerQuarterNote };
            Tracks = new MidiTrack[file.Tracks];
            for (int t = 0; t < file.Tracks; t++)
            {
                var source = file.Events[t];
                MidiEvent[] events = new MidiEvent[source.Count];
                long lastTime = 0;
                for (int i = 0; i < source.Count; i++)
                {
                    events[i] = Convert(source[i]);
                    events[i].deltaTime = (uint)(source[i].AbsoluteTime - lastTime);
                    lastTime = source[i].AbsoluteTime;
                }
                Tracks[t] = new MidiTrack { MidiEvents = events };
            }
        }

        private static MidiEvent Convert(N.MidiEvent source)
        {
            MidiEvent e = new MidiEvent();
            N.MidiCommandCode code = source.CommandCode;
            // Only note, program change, tempo and track-name events are carried over. Any other
            // event comes back with both kinds None, whereas CSharpSynth's reader also reads
            // controller, aftertouch and pitch bend events.
            if (source is N.NoteEvent note && (code == N.MidiCommandCode.NoteOn || code == N.MidiCommandCode.NoteOff))
            {
                // A Note_On with velocity 0 is a Note_Off.
                bool on = code == N.MidiCommandCode.NoteOn && note.Velocity > 0;
                e.midiChannelEvent = on ? MidiHelper.MidiChannelEvent.Note_On : MidiHelper.MidiChannelEvent.Note_Off;
                e.parameter1 = (byte)note.NoteNumber;
                e.parameter2 = (byte)note.Velocity;
                e.channel = (byte)(note.Channel - 1);
            }
            else if (source is N.PatchChangeEvent patch)
            {
                e.midiChannelEvent = MidiHelper.MidiChannelEvent.Program_Change;
                e.parameter1 = (byte)patch.Patch;
                e.channel = (byte)(patch.Channel - 1);
            }
            else if (source is N.TempoEvent tempo)
            {
                e.midiMetaEvent = MidiHelper.MidiMetaEvent.Tempo;
                e.Parameters = new object[] { (uint)tempo.MicrosecondsPerQuarterNote };
            }
            else if (source is N.TextEvent text && text.MetaEventType == N.MetaEventType.SequenceTrackName)
            {
                e.midiMetaEvent = MidiHelper.MidiMetaEvent.Sequence_Or_Track_Name;
                e.Parameters = new object[] { text.Text.Length, text.Text };
            }
            return e;
        }
    }
}
