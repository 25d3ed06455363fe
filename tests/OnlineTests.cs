/*
 * Drives the online queue of OnlineMgr against the server and checks what each action leaves
 * behind. LogIn and WaitForQueue are the shared path: queue the login and the data retrieval, then
 * run frames until the queue stays idle. Some tests go through the queue, and others call the
 * request object m_parse directly and wait on its result or its score event. The tests also check
 * how SaveData merges local and server progress, and how failed requests retry or save nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalmeRa.Utils;
using Parse;
using UnityEngine;
using Xunit;
using Action = OnlineMgr.s_onlineAction.e_action;

public class OnlineTests
{
    static OnlineMgr Online { get { return Singleton<OnlineMgr>.Get(); } }
    static SaveData Save { get { return Singleton<SaveData>.Get(); } }

    // Logs in as TestLaunch does, then runs frames until the queue has done its work.
    static List<string> LogIn()
    {
        Run.Start();
        var finished = new List<string>();
        // Each finished action is logged by name, with " failed" appended when ok is false, so
        // tests can compare the order in which actions completed.
        Online.m_onActionFinished += (action, ok) => finished.Add(action.m_action + (ok ? "" : " failed"));
        Online.EnqueAction(Action.LOGIN);
        Online.EnqueAction(Action.RETRIEVE_ONLINE_DATA);
        WaitForQueue();
        return finished;
    }

    // Runs frames until no action is queued or running for a while (the server's answers come on
    // other threads).
    static void WaitForQueue()
    {
        for (int idle = 0, frame = 0; idle < 20 && frame < 1200; frame++)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(1);
            // The idle count goes back to 0 while any action other than NONE is queued or running,
            // so the loop ends after 20 quiet frames in a row, or after 1200 frames even if the
            // queue never empties.
            idle = Enum.GetValues<Action>().Any(a => a != Action.NONE && Online.IsOnqueue(a)) ? 0 : idle + 1;
        }
    }

    [Fact]
    public void TheTestLaunchRunPasses()
    {
        // Quit clears the running program, and a new prefs path keeps earlier saves out. Clearing
        // Passed means a result left over from an earlier run cannot satisfy the check.
        Engine.Quit();
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Run.NewPrefs());
        IntegrationTest.Passed = null;
        Assert.Equal(0, Program.Main(new[] { "TestLaunch" }));
        Assert.True(IntegrationTest.Passed);
    }

    [Fact]
    public void FriendsStandOnTheButtonsOfTheirLevels()
    {
        List<string> finished = LogIn();
        // The first four completions must come in this order: login and data retrieval, then the
        // picture download and the score fetch that follow them.
        Assert.Equal(new[] { "LOGIN", "RETRIEVE_ONLINE_DATA", "DOWNLOAD_FB_PICTURES", "GETSCORE" }, finished.Take(4));
        string pointers = Run.Show("Pointers");
        Assert.Contains("FriendPointer(Clone) sprite=https://graph.facebook.com/1383154545341420/picture?width=100&height=100 at " + Engine.Find("button3").transform.position, pointers);
        Assert.Contains("FriendPointer(Clone) sprite=https://graph.facebook.com/1412895012358837/picture?width=100&height=100 at " + Engine.Find("button6").transform.position, pointers);
        Assert.Contains("UserPointer sprite=https://graph.facebook.com/1376855645974117/", pointers);
    }

    [Fact]
    public void TheFinishScreenShowsTheFriendsOfTheLevel()
    {
        LogIn();
        Run.Type("click button1");
        // The scores of level 1 are fetched before playing, so the finish screen has friends to
        // place.
        Online.EnqueAction(Action.GETSCORE, 1);
        WaitForQueue();
        Run.Type("click PlayButton");
        Run.PlayLevel();
        Run.Type("wait 3");
        string finish = Run.Show("FriendsPanel");
        Assert.Equal(3, finish.Split('\n').Count(l => l.Contains("FriendPointer(Clone)")));
        Assert.DoesNotContain("LoginButton", finish);
    }

    [Fact]
    public void AFailingActionGoesBackToTheHeadWithItsRetriesAndFocusRefreshes()
    {
        Run.Start();
        Online.EnqueAction(Action.RETRIEVE_ONLINE_DATA);
        Engine.Frame();
        // Without a login, the retrieval fails on the first frame but stays at the head of the
        // queue with one retry counted; each further frame adds one more.
        Assert.Equal(Action.RETRIEVE_ONLINE_DATA, Online.m_actions[0].m_action);
        Assert.Equal(1, Online.m_actions[0].m_nretries);
        Engine.Frame();
        Assert.Equal(2, Online.m_actions[0].m_nretries);

        List<string> finished = LogIn();
        finished.Clear();
        // After a login, a focus event must queue the data retrieval and a user sync again.
        Run.Type("focus");
        WaitForQueue();
        Assert.Contains("RETRIEVE_ONLINE_DATA", finished);
        Assert.Contains("SYNC_USER", finished);
    }

    [Fact]
    public void SynchUserTakesTheHigherProgressSendsTheLocalOneAndLetsL0OnlyGrow()
    {
        // Local progress is 0.5 for level 0 and 0.9 for level 1, with 50 gold. The server keys are
        // one higher: l1 is local level 0 and l2 is local level 1.
        Run.StartSaved(50, 0.5f, 0.9f);
        ParseUser user = ParseFacebookUtils.LogInAsync("sync-" + Guid.NewGuid(), "token", DateTime.UtcNow.AddHours(1)).Result;
        user["l1"] = 0.8f;
        user["l2"] = 0.3f;
        user["l0"] = 1f;
        user["p1"] = 4;
        user["money"] = 100;
        Save.m_PrizesDone[0] = 1;
        // Cleared so that only the actions queued by this sync are compared.
        Online.m_actions.Clear();
        Save.SynchUser(user);
        // l1's 0.8 beats the local 0.5 and is taken. l2's 0.3 is below the local 0.9, so the user
        // gets 0.9 and a SETSCORE for level 2 with 0.9 is queued. l0 holds 1 against a local 2, so
        // it is raised by a SETSCORE 0 2.
        Assert.Equal(0.8f, Save.GetProgressionLevels(0));
        Assert.Equal(0.9f, user.Get<float>("l2"));
        Assert.Equal(5, user.Get<int>("p1"));
        Assert.Equal(100, Save.m_money);
        Assert.Equal(new[] { "SETSCORE 2 0.9", "SETSCORE 0 2" }, Online.m_actions.Select(a => a.m_action + " " + a.m_iParam1 + " " + a.m_fParam2));

        // With l0 above the local value, the sync leaves it at 10 and queues nothing, so l0 is
        // never lowered.
        user["l0"] = 10f;
        Online.m_actions.Clear();
        Save.SynchUser(user);
        Assert.Equal(10f, user.Get<float>("l0"));
        Assert.Empty(Online.m_actions);
        ParseUser.LogOut();
    }

    [Fact]
    public void GetScoreReportsTheFriendsScoresAndQueuesTheUsersRecordWhenItDiffers()
    {
        LogIn();
        Dictionary<string, float> scores = GetScores(2);
        // Friend scores for level 2 come back keyed by friend id.
        Assert.Equal(0.55f, scores["1383154545341420"]);
        Assert.Equal(0.7f, scores["1412895012358837"]);

        // A stored level 4 row that equals the user's own record is reported as it is and queues
        // no SETSCORE.
        var row = new ParseObject("l4");
        row["fbid"] = FB.UserId;
        row["score"] = 0.42f;
        row.SaveAsync().Wait();
        ParseUser.CurrentUser["l4"] = 0.42f;
        Online.m_actions.Clear();
        Assert.Equal(0.42f, GetScores(4)[FB.UserId]);
        Assert.Empty(Online.m_actions);

        // Once the user's record differs from the stored row, a SETSCORE carrying the user's 0.5
        // for level 4 is queued.
        ParseUser.CurrentUser["l4"] = 0.5f;
        GetScores(4);
        Assert.Contains(Online.m_actions, a => a.m_action == Action.SETSCORE && a.m_iParam1 == 4 && a.m_fParam2 == 0.5f);
    }

    [Fact]
    public void EachServerRequestSetsOneResultAndAFailedUserFetchSavesNoScore()
    {
        LogIn();
        int synced = 0;
        Online.m_parse.m_synchronizeUser += user => synced++;
        // A login request returns true and raises the user-sync event exactly once.
        Assert.True(Settle(Online.m_parse.LoginParse(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt)));
        Assert.Equal(1, synced);

        // The server no longer takes the session: fetching the user fails.
        typeof(ParseUser).GetProperty("IsAuthenticated").SetValue(ParseUser.CurrentUser, false);
        // With the session refused, the fetch returns false, the score save fails too, and no l7
        // row exists for this user afterwards.
        Assert.False(Settle(Online.m_parse.SyncParseUser()));
        Assert.False(Settle(Online.m_parse.SetScore(7, 0.5f)));
        Assert.Empty(ParseObject.GetQuery("l7").WhereEqualTo("fbid", FB.UserId).FindAsync().Result);
        ParseUser.LogOut();
    }

    // Waits for a request's result, then a little longer for any late one.
    static bool Settle(ISynchronizationHelperInfo synch)
    {
        while (!synch.IsReturned()) System.Threading.Thread.Sleep(1);
        // The extra wait gives a second, late result time to overwrite the first, so a request
        // that sets two results fails the checks above.
        System.Threading.Thread.Sleep(100);
        return synch.ReturnedValue();
    }

    // Asks the server for a level's scores and waits for the answer that the listeners get.
    static Dictionary<string, float> GetScores(int level)
    {
        Dictionary<string, float> scores = null;
        // The listener is added before the request and removed once it has fired, so later score
        // answers do not write into this local.
        ParseMgr.OnGetScoreDelegate listener = (s, l) => scores = s;
        Online.m_parse.m_onGetScore += listener;
        Online.m_parse.GetScore(level);
        while (scores == null) System.Threading.Thread.Sleep(1);
        Online.m_parse.m_onGetScore -= listener;
        return scores;
    }
}
