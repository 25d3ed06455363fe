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

    public static void Type(params string[] commands)
    {
        foreach (string command in commands) Program.Command(command);
    }

    public static string Show(string name = null) { return Program.Show(name); }
}
