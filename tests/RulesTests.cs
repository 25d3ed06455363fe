/*
 * Checks the helpers the game builds on: the response curve, the limited pool, the synchronization
 * helper, the merging in the online queue, and friend-list parsing. Most tests create the object
 * directly. The queue test starts a run to reach the OnlineMgr singleton and clears its queue
 * before each batch.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
    [Fact]
    public void ResponseCurveClampsBelowAndAboveAndInterpolatesInside()
    {
        ResponseCurve curve = new ResponseCurve();
        curve.Initialize(new[] { 0f, 10f, 20f }, new[] { 0f, 100f, 50f });
        Assert.Equal(0f, curve.GetValue(-5));
        // 2.5 lies a quarter of the way from 0 to 10, so 0 + 0.25 × 100 = 25. 15 lies halfway
        // between 10 and 20, so it falls halfway from 100 to 50, giving 75.
        Assert.Equal(25f, curve.GetValue(2.5f), 3);
        Assert.Equal(75f, curve.GetValue(15f), 3);
        Assert.Equal(50f, curve.GetValue(30f));
    }

    [Fact]
    public void LimitedPoolHandsOutTheOldestAndKeepsIt()
    {
        LimitedPool<string> pool = new LimitedPool<string>();
        pool.Push("a");
        pool.Push("b");
        pool.Push("c");
        // Pop hands items out in push order and wraps round instead of emptying, so five pops over
        // three items give a b c a b.
        Assert.Equal("a b c a b", string.Join(" ", Enumerable.Range(0, 5).Select(i => pool.Pop())));
    }

    class Pooled : ILimitedPoolObj
    {
        public string calls = "";
        public void Pushed() { calls += "pushed "; }
        public void Popped() { calls += "popped "; }
    }

    [Fact]
    public void LimitedPoolTellsAnObjectWhenItIsPushedAndHandedOut()
    {
        LimitedPool<ILimitedPoolObj> pool = new LimitedPool<ILimitedPoolObj>();
        Pooled pooled = new Pooled();
        pool.Push(pooled);
        pool.Pop();
        // Push and Pop each call the matching method on the item, in that order.
        Assert.Equal("pushed popped ", pooled.calls);
    }

    [Fact]
    public void SynchronizationHelperReturnsTheLastOfTheExpectedResultsOrFailsOnTimeout()
    {
        SynchronizationHelper synch = new SynchronizationHelper();
        // ResetResults(0, 2) expects two results: only the second makes IsReturned true, and its
        // false is the value returned.
        synch.ResetResults(0, 2);
        synch.SetResults(true);
        Assert.False(synch.IsReturned());
        synch.SetResults(false);
        Assert.True(synch.IsReturned());
        Assert.False(synch.ReturnedValue());

        // With no result set, the helper is still waiting at 0.5 s and has returned false by 1.1
        // s.
        synch.ResetResults(1, 1);
        Engine.RunSeconds(0.5f);
        Assert.False(synch.IsReturned());
        Engine.RunSeconds(0.6f);
        Assert.True(synch.IsReturned());
        Assert.False(synch.ReturnedValue());
    }

    [Fact]
    public void EnqueActionMergesDuplicates()
    {
        Run.Start();
        OnlineMgr online = Singleton<OnlineMgr>.Get();
        online.m_actions.Clear();
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.LOGIN);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.LOGIN);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.SETSCORE, 3, 0.2f);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.SETSCORE, 4, 0.4f);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.SETSCORE, 3, 0.7f);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.SYNC_USER);
        // The second LOGIN is dropped. A SETSCORE for level 3 replaces the earlier one and moves
        // behind level 4's, so level 3 ends as 0.7. The SYNC_USER queued last does not appear.
        Assert.Equal("LOGIN SETSCORE:4:0.4 SETSCORE:3:0.7", string.Join(" ", online.m_actions.Select(a =>
            a.m_action == OnlineMgr.s_onlineAction.e_action.SETSCORE ? "SETSCORE:" + a.m_iParam1 + ":" + a.m_fParam2 : a.m_action.ToString())));

        online.m_actions.Clear();
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.GETSCORE, 0);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.GETSCORE, 2);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.DOWNLOAD_FB_PICTURES);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.GETSCORE, 5);
        online.EnqueAction(OnlineMgr.s_onlineAction.e_action.DOWNLOAD_FB_PICTURES);
        // The GETSCORE for level 2 is gone while those for 0 and 5 stay, and the two picture
        // downloads leave a single one at the end.
        Assert.Equal("GETSCORE:0 GETSCORE:5 DOWNLOAD_FB_PICTURES:0", string.Join(" ", online.m_actions.Select(a => a.m_action + ":" + a.m_iParam1)));
    }

    [Fact]
    public void FriendsListParsingToleratesAnEmptyListAndRejectsAnEntryWithoutAName()
    {
        var names = new System.Collections.Generic.Dictionary<string, string>();
        // An empty data array parses as success; an entry without a name fails and adds nothing; a
        // single-friend response adds its id with its first name.
        Assert.True(FacebookMgr.DeserializeJSONFriends("{\"friends\":{\"data\":[]}}", names));
        Assert.False(FacebookMgr.DeserializeJSONFriends("{\"friends\":{\"data\":[{\"id\":\"7\"}]}}", names));
        Assert.Empty(names);
        Assert.True(FacebookMgr.DeserializeFriendsListResponse("{\"id\":\"7\",\"first_name\":\"Ann\"}", names));
        Assert.Equal("Ann", names["7"]);
    }
}
