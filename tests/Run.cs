using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the program as the example does: the scene Just2D built and woken, frames run by the engine
// stand-in, commands typed as a user types them.
public static class Run
{
    public static string NewPrefs() { return Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt"); }

    public static void Start(string prefs = null)
    {
        Engine.Quit();
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefs ?? NewPrefs());
        Scenes.Register();
        Engine.LoadScene("Just2D");
        Engine.Frame();
    }

    // A start with the progress of the first levels and the gold that an earlier run saved.
    public static void StartSaved(int money, params float[] progress)
    {
        string prefs = NewPrefs();
        Start(prefs);
        for (int i = 0; i < progress.Length; i++) PlayerPrefs.SetFloat("progress" + i, progress[i]);
        PlayerPrefs.SetInt("m_money", money);
        Start(prefs);
    }

    public static void Type(params string[] commands)
    {
        foreach (string command in commands) Program.Command(command);
    }

    public static string Show(string name = null) { return Program.Show(name); }

    public static Sequencer Sequencer { get { return Singleton<ConfigData>.Get().m_sequencer; } }

    // Plays the running level as a player does: the side of the next ball, pressed just before its
    // time (or the other side, when wrong says so), until the finish or replay screen shows.
    public static void PlayLevel(System.Func<int, bool> wrong = null, int untilBall = int.MaxValue)
    {
        int pressed = -1;
        for (int frame = 0; frame < 60 * 120 && Engine.Find("Finish") == null && Engine.Find("Replay") == null && Sequencer.GetLastBallIndex() < untilBall; frame++)
        {
            int next = Sequencer.GetLastBallIndex() + 1;
            if (next < Sequencer.m_balls.Count && next != pressed && Sequencer.m_balls[next].fTimeToPlay - Sequencer.m_fGameTime < 0.05f)
            {
                pressed = next;
                Type(Sequencer.m_balls[next].bRight != (wrong != null && wrong(next)) ? "right" : "left");
            }
            else
                Engine.Frame();
        }
    }
}
