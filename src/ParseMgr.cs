/*
 * Wraps Parse calls for login, user sync and per-level scores; scores are stored in a class named
 * "l" plus the level number, with rows keyed by Facebook id. Each call in the file resets one
 * shared SynchronizationHelper with a 15-second timeout and one expected result, starts task
 * continuations, and returns the helper for the caller to poll. Because the helper is shared,
 * calls must run one after another, as the OnlineMgr queue runs them. User data is merged through
 * the m_synchronizeUser event, and fetched scores are published through m_onGetScore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Parse;
using System.Threading.Tasks;

public class ParseMgr
{
    Dictionary<string, string> m_friendsFbIds;
    /// <summary>
    /// If the user object holds a value for this level and the fetched table lacks the player's row
    /// or differs from it by 0.001 or more, a SETSCORE is queued to write the user's value; 0.75
    /// against 0.7 queues one.
    /// </summary>
    void CheckLevelConsistency(Dictionary<string, float> scores, int level)
    {
        if (ParseUser.CurrentUser.ContainsKey("l" + level))
        {
            float currentScore = ParseUser.CurrentUser.Get<float>("l" + level);
            if (scores.ContainsKey(FB.UserId))
            {
                if (currentScore > scores[FB.UserId] - 0.001f && currentScore < scores[FB.UserId] + 0.001f) return;
            }
            Singleton<OnlineMgr>.Get().EnqueAction(OnlineMgr.s_onlineAction.e_action.SETSCORE, level, currentScore);
        }
    }
    public delegate void SinchronizeUserDelegate(ParseUser parseUser);

    SynchronizationHelper m_synch = new SynchronizationHelper();

    public delegate void OnGetScoreDelegate(Dictionary<string, float> scores, int level);
    public event OnGetScoreDelegate m_onGetScore;
    public event SinchronizeUserDelegate m_synchronizeUser;

    public void SetFriendsFBIds(Dictionary<string, string> friendsFbIds)
    {
        m_friendsFbIds = friendsFbIds;
    }

    public ISynchronizationHelperInfo LoginParse(string UserId,string AccessToken,DateTime AccessTokenExpiresAt)
    {
        m_synch.ResetResults(15, 1);
        // With a user already logged in, the result is set here and no second login runs.
        if (ParseUser.CurrentUser != null && ParseUser.CurrentUser.IsAuthenticated)
        {
            m_synchronizeUser(ParseUser.CurrentUser);
            m_synch.SetResults(true);
            return m_synch;
        }
        ParseFacebookUtils.LogInAsync(UserId, AccessToken, AccessTokenExpiresAt).ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                m_synch.SetResults(false);
            }
            else
            {
                m_synchronizeUser(ParseUser.CurrentUser);
                m_synch.SetResults(true);
            }
        });

        return m_synch;
    }

    public ISynchronizationHelperInfo SetScore(int level,float score)
    {
        m_synch.ResetResults(15, 1);

        ParseQuery<ParseObject> query = ParseObject.GetQuery("l" + level)
          .WhereEqualTo("fbid", FB.UserId);

        // The user is fetched and then saved before the score is written, and m_synchronizeUser
        // merges server and local data in between. A step that fails sets the result and hands on
        // a canceled task, which skips the steps after it.
        ParseUser.CurrentUser.FetchAsync().ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                m_synch.SetResults(false);
                return null;
            }
            else
            {
                m_synchronizeUser(ParseUser.CurrentUser);
                return ParseUser.CurrentUser.SaveAsync();
            }

        }).Unwrap().ContinueWith<Task<ParseObject>>(t =>
        {
            if (t.IsFaulted)
            {
                m_synch.SetResults(false);
                return null;
            }
            return query.FirstAsync();
        }, TaskContinuationOptions.NotOnCanceled).Unwrap().ContinueWith(t =>
        {
            // If the lookup for the player's row faults, a new row with fbid and score is created;
            // otherwise the found row's score is overwritten.
            ParseObject scoreObject;
            if (t.IsFaulted)
            {   
                scoreObject = new ParseObject("l" + level);
                scoreObject["fbid"] = FB.UserId;
                scoreObject["score"] = score;
                
            }
            else
            {
                scoreObject = t.Result;
                scoreObject["score"] = score;
            }     
            
            return scoreObject.SaveAsync();

        }, TaskContinuationOptions.NotOnCanceled).Unwrap().ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                m_synch.SetResults(false);
            }
            else
            {
                m_synch.SetResults(true);

            }
        }, TaskContinuationOptions.NotOnCanceled);
        return m_synch;
    }

    /// <summary>
    /// Fetches the server copy of the user, lets m_synchronizeUser merge it, then saves; a failed
    /// fetch skips the save through the canceled task.
    /// </summary>
    public ISynchronizationHelperInfo SyncParseUser()
    {
        m_synch.ResetResults(15, 1);
        ParseUser.CurrentUser.FetchAsync().ContinueWith(t =>
        {
            if (t.IsFaulted)
            {
                m_synch.SetResults(false);
                return null;
            }
            else
            {
                m_synchronizeUser(ParseUser.CurrentUser);
                return ParseUser.CurrentUser.SaveAsync();
            }

        }).Unwrap().ContinueWith(t =>
        {

            if (t.IsFaulted)
            {
                m_synch.SetResults(false);
            }
            else
            {
                m_synch.SetResults(true);
            }
        }, TaskContinuationOptions.NotOnCanceled);
        return m_synch;
    }

    public ISynchronizationHelperInfo GetScore(int level)
    {
        // Copies the friend ids, which are the dictionary keys, into an array for the contained-in
        // query.
        int counter = 0;
        string[] fbIds = new string[m_friendsFbIds.Count];
        foreach (var fId in m_friendsFbIds)
        {
            fbIds[counter] = fId.Key;
            counter++;
        }
     
        m_synch.ResetResults(15, 1);

        var query = ParseObject.GetQuery("l" + level)
          .WhereContainedIn ("fbid", fbIds).OrderBy("score");

        query.FindAsync().ContinueWith(t =>
        {
            if(t.IsFaulted)
            {
                m_synch.SetResults(false);
            }
            else
            {
                // Builds a map from Facebook id to score; a repeated id keeps the last row read,
                // which under the ascending score order is its highest.
                IEnumerable<ParseObject> scores = t.Result;

                Dictionary<string, float> scoresResult = new Dictionary<string, float>();
                foreach (var score in scores)
                {
                    float evalScore = score.Get<float>("score");
                    string id = score.Get<string>("fbid");
                    scoresResult[id] = evalScore;
                }  
                // The result is marked successful before the consistency check and the listeners
                // run, so the polling coroutine may already move on.
                m_synch.SetResults(true);
                CheckLevelConsistency(scoresResult, level);
                m_onGetScore(scoresResult, level);
            }
            

        });

        return m_synch;
            

    }
}
