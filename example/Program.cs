// The start: builds the scene Just2D (or TestLaunch) and plays the engine's part, running frames on
// the commands typed one a line: wait S, left, right, click NAME, show [NAME], focus, quit.
using System;
using System.Globalization;
using System.Linq;
using JalmeRa.Utils;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        // The builders for both "Just2D" and "TestLaunch" are added by Scenes.Register, so it has
        // to run before either LoadScene call.
        Scenes.Register();
        if (args.Length > 0 && args[0] == "TestLaunch") return RunTestLaunch();
        Engine.LoadScene("Just2D");
        // One frame runs before the prompt, so the first command meets a scene that has already
        // been stepped once.
        Engine.Frame();
        Console.WriteLine("Just2D started. Commands: wait S, left, right, click NAME, show [NAME], focus, quit");
        string line;
        // The loop ends on end of input (ReadLine gives null) or when Command returns false for
        // quit; Engine.Quit runs in both cases.
        while ((line = Console.ReadLine()) != null && Command(line.Trim())) { }
        Engine.Quit();
        return 0;
    }

    static int RunTestLaunch()
    {
        Engine.LoadScene("TestLaunch");
        // Runs at most 60 * 120 = 7200 frames, and stops as soon as IntegrationTest.Passed is set
        // to either value.
        for (int frame = 0; frame < 60 * 120 && IntegrationTest.Passed == null; frame++) Engine.Frame();
        bool passed = IntegrationTest.Passed == true;
        // For example, a timeout prints "FAIL: no result", a failure with message m prints "FAIL:
        // m", and a pass with no message prints just "PASS".
        Console.WriteLine((passed ? "PASS" : "FAIL") + (IntegrationTest.Message != null ? ": " + IntegrationTest.Message : IntegrationTest.Passed == null ? ": no result" : ""));
        Engine.Quit();
        return passed ? 0 : 1;
    }

    // Runs one command; false on quit.
    public static bool Command(string line)
    {
        // A count of 2 keeps everything after the first word as one argument, so "click Level
        // Button 3" gives words ["click", "Level Button 3"] and a name may contain spaces.
        string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank line is ignored and keeps the loop going.
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? words[1] : null;
        switch (words[0])
        {
            case "wait":
                float seconds;
                // A missing argument makes TryParse fail too. The invariant culture means "0.5"
                // parses on any machine locale and "0,5" does not.
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) { Console.WriteLine("wait needs a number of seconds"); break; }
                Engine.RunSeconds(seconds);
                break;
            // Each key press is followed by one frame, so the scene gets a frame in which to react
            // to it.
            case "left": Engine.PressKey(KeyCode.LeftArrow); Engine.Frame(); break;
            case "right": Engine.PressKey(KeyCode.RightArrow); Engine.Frame(); break;
            case "click":
                GameObject target = Engine.Find(arg);
                if (target == null) { Console.WriteLine("no active object " + arg); break; }
                Engine.PressObject(target);
                Engine.Frame();
                break;
            // With no argument, Show gets null and lists every root object.
            case "show": Console.Write(Show(arg)); break;
            case "focus": Engine.Focus(true); Engine.Frame(); break;
            case "quit": return false;
            default: Console.WriteLine("unknown command " + words[0]); break;
        }
        return true;
    }

    // The active objects under NAME (or all), one a line, with text, fill amount, sprite and position.
    public static string Show(string name)
    {
        GameObject root = name == null ? null : Engine.Find(name);
        // A name that is given but not found gives an error line instead of a listing.
        if (name != null && root == null) return "no active object " + name + "\n";
        var output = new System.Text.StringBuilder();
        // With no name, the walk starts at each object that has no parent, so every object is
        // reached once through Describe's recursion.
        foreach (GameObject go in root == null ? Engine.AllObjects().Where(g => g.transform.parent == null) : new[] { root })
            Describe(go, 0, output);
        return output.ToString();
    }

    static void Describe(GameObject go, int depth, System.Text.StringBuilder output)
    {
        // Children are reached only through this recursion, so an inactive object hides its whole
        // subtree.
        if (!go.activeSelf) return;
        output.Append(new string(' ', depth * 2)).Append(go.name);
        Text text = go.GetComponent<Text>();
        if (text != null) output.Append(" text=\"" + text.text + "\"");
        TextMesh mesh = go.GetComponent<TextMesh>();
        if (mesh != null) output.Append(" text=\"" + mesh.text + "\"");
        Image image = go.GetComponent<Image>();
        // Fill is printed only below 1; for example, 0.5 appends " fill=0.50".
        if (image != null) output.Append(" sprite=" + (image.sprite != null ? image.sprite.name : "none") + (image.fillAmount < 1 ? " fill=" + image.fillAmount.ToString("F2", CultureInfo.InvariantCulture) : ""));
        SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
        if (sprite != null) output.Append(" sprite=" + (sprite.sprite != null ? sprite.sprite.name : "none"));
        MeshFilter filter = go.GetComponent<MeshFilter>();
        if (filter != null && filter.sharedMesh != null) output.Append(" mesh=" + filter.sharedMesh.vertices.Length + " vertices");
        AudioSource[] played = go.GetComponents<AudioSource>().Where(a => a.playCount > 0).ToArray();
        if (played.Length > 0) output.Append(" sounds=" + played.Sum(a => a.playCount) + " (" + string.Join(", ", played.Select(a => a.lastPlayed.name + "@" + a.pitch.ToString("F2", CultureInfo.InvariantCulture)).Distinct()) + ")");
        Button button = go.GetComponent<Button>();
        if (button != null && !button.interactable) output.Append(" (locked)");
        output.Append(" at " + go.transform.position).Append('\n');
        for (int i = 0; i < go.transform.childCount; i++) Describe(go.transform.GetChild(i).gameObject, depth + 1, output);
    }
}
