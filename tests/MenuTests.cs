/*
 * Checks the level menu and the pre-play screen as a user meets them. Each test starts a run from
 * a fresh prefs file, types commands and reads the screens as text dumps. StartSaved writes the
 * saved progress and gold, then restarts so the menu is built from them. The second test walks the
 * menu, pre-play, back, and then pre-play again, and checks that the analytics screen hits came in
 * that order.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void StartShowsTheLevelMenuWithTheSavedProgress()
    {
        Run.StartSaved(0, 0.95f, 0.5f);
        Run.Type("wait 2");
        string screen = Run.Show();
        Assert.Contains("button1 sprite=unlocked", screen);
        Assert.Contains("stars3 sprite=stars3", screen);
        Assert.Contains("button2 sprite=unlocked", screen);
        Assert.Contains("button3 sprite=lastUnlocked", screen);
        Assert.Contains("button4 sprite=locked", screen);
        Assert.Equal(Engine.Find("button3").transform.position, Engine.Find("UserPointer").transform.position);
        Assert.Contains("GoldText text=\"0\"", screen);
        Assert.Matches("MenuPath mesh=[1-9][0-9]+ vertices", screen);
        Assert.Contains("sprite=nota_clavedesol", screen);
        Assert.Contains("FPS text=\"60.00 FPS\"", screen);
        Assert.Matches("AudioSources sounds=[1-9]", screen);
    }

    [Fact]
    public void ChoosingALevelOpensThePrePlayScreenAndBackReturnsToTheMenu()
    {
        // Only level 1 has saved progress here, so button3 is locked and clicking it must open no
        // PrePlay screen.
        Run.StartSaved(0, 0.5f);
        Run.Type("click button3");
        Assert.Null(Engine.Find("PrePlay"));

        Run.Type("click button1", "wait 0.5");
        Assert.Contains("LevelNumber text=\"1\"", Run.Show("PrePlay"));
        float angle = Engine.Find("Roulette").transform.localEulerAngles.z;
        Run.Type("wait 0.5");
        Assert.NotEqual(angle, Engine.Find("Roulette").transform.localEulerAngles.z);
        Assert.True(NotesLauncher.m_bPausedNotes);

        Run.Type("click BackButton");
        Assert.Null(Engine.Find("PrePlay"));
        Assert.False(NotesLauncher.m_bPausedNotes);

        // The user pointer stands on the last unlocked button, button2 here, so clicking it opens
        // level 2.
        Run.Type("click UserPointer");
        Assert.Contains("LevelNumber text=\"2\"", Run.Show("PrePlay"));
        Assert.Equal(new[] { "screen PRE_PLAY 0", "screen MAIN_MENU", "screen PRE_PLAY 1" },
            Engine.Find("GameManagers").GetComponent<GoogleAnalyticsV3>().m_hits.FindAll(h => h.StartsWith("screen")));
    }
}
