/*
 * Drives level 10 into the replay screen by pressing the wrong side on every ball, then checks
 * what that screen offers. StartLevel10 saves 0.5 progress for the nine levels before it so
 * button10 is open, and MissUntilReplay plays until Replay shows. The tests cover lives running
 * out, buying a redo with gold, the rewarded video, giving up, and the redo price table.
 */
using UnityEngine;
using Xunit;

public class ReplayTests
{
    // Level 10, with 5 free lives, unlocked by the saved progress of the nine before it.
    static void StartLevel10(int money)
    {
        Run.StartSaved(money, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f);
        Run.Type("click button10", "click PlayButton");
    }

    // Played on the wrong side until the replay screen opens.
    static void MissUntilReplay(int money)
    {
        StartLevel10(money);
        Run.PlayLevel(wrong: i => true);
    }

    [Fact]
    public void MissesUseTheFreeLivesThenTheReplayScreenOpens()
    {
        StartLevel10(20);
        Run.PlayLevel(wrong: i => true, untilBall: 0);
        Run.Type("wait 0.1");
        Assert.Contains("LivesText text=\"3\"", Run.Show("Hud"));
        Run.PlayLevel(wrong: i => true);
        // With no lives left, the game is paused before the replay screen shows.
        Assert.True(Run.Sequencer.m_bPausedGame);
        Run.Type("wait 0.1");
        string replay = Run.Show("Replay");
        Assert.Contains("ReplayGold text=\"20\"", replay);
        Assert.Contains("RedoPrice text=\"7\"", replay);
        Assert.Contains("ReplayProgress sprite=progress fill=0.00", replay);
        // The buy button stays locked for about a second, so every test waits 1.1 s before
        // clicking on this screen.
        Assert.Contains("BuyRedoButton sprite=BuyRedoButton (locked)", replay);
        Run.Type("wait 1.1");
        Assert.DoesNotContain("(locked)", Run.Show("Replay"));
    }

    [Fact]
    public void BuyingARedoTakesThePriceAndPlayGoesOnOrOpensTheShopWithoutGold()
    {
        MissUntilReplay(20);
        Run.Type("wait 1.1", "click BuyRedoButton");
        Assert.Null(Engine.Find("Replay"));
        Assert.False(Run.Sequencer.m_bPausedGame);
        // The first redo costs 7, so 20 - 7 = 13 gold remains.
        Assert.Equal(13, Singleton<SaveData>.Get().m_money);
        Run.Type("wait 0.02");
        Assert.Contains("GoldText text=\"13\"", Run.Show("Hud"));
        Run.PlayLevel(wrong: i => true);
        Run.Type("wait 1.1");
        // The next redo costs 15. With only 13 gold, buying opens the shop, takes nothing and
        // leaves Replay open underneath.
        Assert.Contains("RedoPrice text=\"15\"", Run.Show("Replay"));
        Assert.DoesNotContain("AdRedoButton", Run.Show("Replay"));

        Run.Type("click BuyRedoButton");
        Assert.NotNull(Engine.Find("Shop"));
        Assert.Equal(13, Singleton<SaveData>.Get().m_money);
        Assert.NotNull(Engine.Find("Replay"));
    }

    [Fact]
    public void TheRewardedVideoGivesALifeBackAndResumes()
    {
        MissUntilReplay(0);
        Run.Type("wait 1.1", "click AdRedoButton");
        Assert.Null(Engine.Find("Replay"));
        Assert.False(Run.Sequencer.m_bPausedGame);
        Run.Type("wait 0.1");
        Assert.Contains("LivesText text=\"1\"", Run.Show("Hud"));
        // The analytics hit records the give-up by video on level 10, logged under the zero-based
        // index 9.
        Assert.Contains("event GivenUp GU level9 ad 0", Engine.Find("GameManagers").GetComponent<GoogleAnalyticsV3>().m_hits);
    }

    [Fact]
    public void GivingUpReturnsToTheMenuAndShowsTheInterstitial()
    {
        MissUntilReplay(0);
        int shown = HZInterstitialAd.shownCount;
        Run.Type("wait 1.1", "click ExitReplayButton");
        Assert.NotNull(Engine.Find("LevelMenu"));
        Assert.Null(Engine.Find("InGame"));
        Assert.Null(Engine.Find("Replay"));
        Assert.Equal(shown + 1, HZInterstitialAd.shownCount);
        Assert.Contains("event Exit_Fail ELevel9 progress0 0", Engine.Find("GameManagers").GetComponent<GoogleAnalyticsV3>().m_hits);
    }

    [Fact]
    public void RedoPricesRiseWithTheRedoCountAndAVideoNeverTakesLivesBelowZero()
    {
        MissUntilReplay(0);
        ReplayMgr replay = Engine.Find("Replay").GetComponent<ReplayMgr>();
        // The shown price follows m_redos as an index into this table and is re-read each frame.
        int[] prices = { 7, 15, 25, 40, 80, 128 };
        for (int redos = 0; redos < prices.Length; redos++)
        {
            Singleton<SaveData>.Get().m_redos = redos;
            Run.Type("wait 0.02");
            Assert.Equal("" + prices[redos], replay.m_price.text);
        }
        // With no free redos left, a video event must leave the count at 0 rather than below it.
        Singleton<SaveData>.Get().m_freeRedos = 0;
        Singleton<AdsMgr>.Get().AdEventOcurred(AdsMgr.e_adEvent.PLAY_VIDEO);
        Assert.Equal(0, Singleton<SaveData>.Get().m_freeRedos);
    }
}
