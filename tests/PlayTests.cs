/*
 * Plays level 1 from start to finish, then checks the game rules piece by piece. The long test
 * keeps one prefs file and restarts on it to show that progress and gold survive a restart.
 * PlayRulesTests instead set the sequencer's game time directly and read ball states, hit events,
 * hit points, loaded songs, prize slots and finish-screen stars.
 */
using UnityEngine;
using Xunit;

public class PlayTests
{
    [Fact]
    public void PlayingTheFirstLevelToItsEndUnlocksTheNextAndPaysThePrizeAndKeepsThemAfterARestart()
    {
        string prefs = Run.NewPrefs();
        Run.Start(prefs);
        Run.Type("click button1", "click PlayButton", "wait 1");
        Assert.Contains("HandRight", Run.Show("InGame"));
        Hands hands = Singleton<Hands>.Get();
        // Balls 1 and 2 sit on different sides, so the hand check below covers both hands.
        Assert.NotEqual(Run.Sequencer.m_balls[1].bRight, Run.Sequencer.m_balls[2].bRight);
        for (int ball = 1; ball <= 2; ball++)
        {
            // Each pass plays up to the ball before, then runs one short frame. After that, only
            // the hand on the next ball's side may be animating.
            Run.PlayLevel(untilBall: ball - 1);
            Run.Type("wait 0.02");
            bool right = Run.Sequencer.m_balls[ball].bRight;
            Assert.True(hands.m_handsScaleR[0].m_bAnimated == right && hands.m_handsScaleL[0].m_bAnimated == !right, "ball " + ball);
        }
        Assert.Contains("BallPrefab(Clone) sprite=ball", Run.Show("InGame"));
        // After ball 2 is hit, that hit shows 10 points. The HUD shows 30 points for three hits,
        // and the progress fill is 30 / 100 = 0.30, the same points-over-100 rule checked as saved
        // progress below.
        Run.PlayLevel(untilBall: 2);
        Assert.Contains("HitOk(Clone) sprite=hitOk", Run.Show("InGame"));
        Assert.Contains("Points text=\"10\"", Run.Show("InGame"));
        Run.Type("wait 0.1");
        Assert.Contains("Progress sprite=progress fill=0.30", Run.Show("Hud"));
        Assert.Contains("PointsText text=\"30\"", Run.Show("Hud"));
        Assert.Contains("LivesText text=\"20\"", Run.Show("Hud"));
        Run.PlayLevel();
        int points = Singleton<SaveData>.Get().m_levelPoints;
        Assert.True(points > 50, "points " + points);

        // The stars show after 3 s; 15 s later the continue button is no longer locked and gold
        // has been paid.
        Run.Type("wait 3");
        Assert.Contains("StarsPoints text=\"", Run.Show("Finish"));
        Run.Type("wait 15");
        Assert.DoesNotContain("ContinueButton sprite=ContinueButton (locked)", Run.Show("Finish"));
        int gold = Singleton<SaveData>.Get().m_money;
        Assert.True(gold > 0);
        Assert.Contains("text=\"0\"", Run.Show("FinishRoulette"));

        Run.Type("click ContinueButton");
        Assert.Null(Engine.Find("Finish"));
        Assert.Null(Engine.Find("InGame"));
        string menu = Run.Show("LevelMenu");
        Assert.Contains("button2 sprite=lastUnlocked", menu);
        Assert.Contains("button1 sprite=unlocked", menu);
        Assert.Contains("GoldText text=\"" + gold + "\"", Run.Show("Hud"));
        // Saved progress is the level points over 100, within three decimals; for example, 62
        // points save as 0.62.
        Assert.Equal(points / 100f, Singleton<SaveData>.Get().GetProgressionLevels(0), 3);

        // Restarting on the same prefs must rebuild the same unlocks and gold from the save.
        Run.Start(prefs);
        Assert.Contains("button2 sprite=lastUnlocked", Run.Show("LevelMenu"));
        Assert.Contains("GoldText text=\"" + gold + "\"", Run.Show("Hud"));
        Run.Type("click button1");
        Assert.Contains("text=\"0\"", Run.Show("Roulette"));
    }
}

public class PlayRulesTests
{
    /// <summary>
    /// A fresh run with no saves, so only level 1 is open; returns the sequencer that runs it.
    /// </summary>
    static Sequencer StartLevel1()
    {
        Run.Start();
        Run.Type("click button1", "click PlayButton");
        return Run.Sequencer;
    }

    [Fact]
    public void SequencerJudgesTheNextBall()
    {
        Sequencer seq = StartLevel1();
        var hits = new System.Collections.Generic.List<string>();
        seq.OnBallHit += (index, ok) => hits.Add(index + ":" + ok);
        Ball next = seq.m_balls[0];

        // Pressing the wrong side first must not judge the ball; only the right side marks it
        // HIT_OK.
        Run.Type(next.bRight ? "left" : "right");
        Run.Type(next.bRight ? "right" : "left");
        Assert.Equal(Ball.e_State.HIT_OK, next.m_state);
        Assert.Equal(0, seq.GetLastBallIndex());

        // A press 8 before ball 1's time is too early: it is not counted as a hit, and the last
        // index stays 0.
        seq.m_fGameTime = seq.m_balls[1].fTimeToPlay - 8;
        Run.Type(seq.m_balls[1].bRight ? "right" : "left");
        Assert.Equal(0, seq.GetLastBallIndex());

        // At ball 1's exact time with no press, one frame marks it HIT_ERROR.
        seq.m_fGameTime = seq.m_balls[1].fTimeToPlay;
        Run.Type("wait 0.02");
        Assert.Equal(Ball.e_State.HIT_ERROR, seq.m_balls[1].m_state);
        // A stray right press logs -1 and a stray left press logs -2. So the wrong-side press for
        // ball 0 and the early press for ball 1 each log one of these, while judged balls log
        // their own index.
        string wrong = next.bRight ? "-2:False" : "-1:False", early = seq.m_balls[1].bRight ? "-1:False" : "-2:False";
        Assert.Equal(new[] { wrong, "0:True", early, "1:False" }, hits);
        Assert.Equal(3, Singleton<SaveData>.Get().m_freeRedos);
        Assert.Equal(10, Singleton<SaveData>.Get().m_levelPoints);
        Assert.Contains("HitWrong(Clone) sprite=hitWrong", Run.Show("InGame"));
        Assert.Contains("Error@1.50", Run.Show("GameManagers"));
    }

    [Fact]
    public void SongsLoadAsBallsSidedByPitchCollapsedAndPlayedTwiceFromLevel4()
    {
        StartLevel1();
        Sequencer seq = Run.Sequencer;
        bool chords = false;
        // Every level must load its saved ball count, with balls at least 0.05 apart. Each ball's
        // side comes from its average pitch: higher than the previous ball goes right, lower goes
        // left, and equal keeps the previous side.
        for (int level = 0; level < SaveData.MAX_LEVELS; level++)
        {
            seq.SetMidiSpeed(Singleton<ConfigData>.Get().m_levelsConf[level].midiSpeed);
            seq.LoadSong(level);
            Assert.Equal(Singleton<SaveData>.Get().GetLevelBallsCount(level), seq.m_balls.Count);
            int half = seq.m_balls.Count / 2;
            for (int i = 1; i < seq.m_balls.Count; i++)
            {
                if (level >= 4 && i == half) continue; // the copy starts on the first ball's side
                Ball ball = seq.m_balls[i], previous = seq.m_balls[i - 1];
                Assert.True(ball.fTimeToPlay - previous.fTimeToPlay >= 0.05f);
                chords |= ball.m_nNotes > 1;
                float pitch = Average(ball), previousPitch = Average(previous);
                Assert.Equal(pitch == previousPitch ? previous.bRight : pitch > previousPitch, ball.bRight);
            }
            // From level 4 on, the second half starts at the first ball's time plus the first
            // half's last time plus 0.5; for example, 1 + 20 + 0.5 = 21.5.
            if (level >= 4)
                Assert.Equal(seq.m_balls[0].fTimeToPlay + seq.m_balls[half - 1].fTimeToPlay + 0.5f, seq.m_balls[half].fTimeToPlay, 3);
        }
        Assert.True(chords);
    }

    static float Average(Ball ball)
    {
        float sum = 0;
        // A chord averages the MIDI parameter1 of all its notes.
        for (int j = 0; j < ball.m_nNotes; j++) sum += ball.m_notes[j].midiEvent.parameter1;
        return sum / ball.m_nNotes;
    }

    [Fact]
    public void HitPointsFollowTheRhythmAndAMissStartsItAgain()
    {
        Sequencer seq = StartLevel1();
        BallViewer viewer = BallViewer.m_instance;
        float gap = seq.m_balls[2].fTimeToPlay - seq.m_balls[1].fTimeToPlay;
        // Hits that keep the previous gap score 1.
        seq.m_fGameTime = 1;
        Assert.Equal(1f, viewer.GetHitPoints(1));
        seq.m_fGameTime = 1 + gap;
        Assert.Equal(1f, viewer.GetHitPoints(2));
        // Being 0.5 s off the expected gap drops the score to about 0.1327.
        seq.m_fGameTime = 1 + gap + seq.m_balls[3].fTimeToPlay - seq.m_balls[2].fTimeToPlay + 0.5f;
        Assert.Equal(0.1327f, viewer.GetHitPoints(3), 3);

        // A miss restarts the rhythm, so the next hit scores 1 again even 3 s later.
        viewer.OnBallHit(-1, false);
        seq.m_fGameTime += 3;
        Assert.Equal(1f, viewer.GetHitPoints(4));
    }

    [Fact]
    public void APrizeSlotIsPaidOncePerLevel()
    {
        Run.Start();
        // Paying slot 1 of level 0 shows 1 on prize1 and 0 on prize2, and the same slot of level 1
        // stays unpaid.
        Singleton<SaveData>.Get().SetPrizeGiven(0, 1);
        Run.Type("click button1");
        Assert.Contains("prize1 text=\"1\"", Run.Show("PrePlay"));
        Assert.Contains("prize2 text=\"0\"", Run.Show("PrePlay"));
        Assert.False(Singleton<SaveData>.Get().IsPrizeGiven(1, 1));
    }

    [Fact]
    public void ThreeStarsAreMirroredLikeTwo()
    {
        Run.Start();
        PointsAndStars stars = Singleton<ConfigData>.Get().m_scrFinish.GetComponent<FinishMgr>().m_pointsndStars;
        // With three stars, the outer two are tilted to 325 and 35 degrees, 35 either side of
        // upright.
        stars.SetInfo(3, 120);
        Assert.Equal(325f, stars.m_stars[0].localEulerAngles.z, 2);
        Assert.Equal(35f, stars.m_stars[1].localEulerAngles.z, 2);
        Assert.Equal("120", stars.m_pointsText.text);
    }
}
