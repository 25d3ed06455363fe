/*
 * Serializes online work into a queue of actions that run one at a time. Callers enqueue actions,
 * and Update starts the head of the queue as a coroutine whenever nothing is running. Each
 * coroutine polls the synchronization helper returned by the Facebook or Parse manager until it
 * reports a result. ActionEnded clears the busy flag, notifies listeners, and puts a failed action
 * back at the front with its retry count raised, so it runs again before anything else. While the
 * user is logged in, startup and regaining focus each queue a data refresh followed by a user
 * sync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnlineMgr : Singleton<OnlineMgr>, IEditorInitialized
{
    /// <summary>
    /// A queued request; m_iParam1 is the level for score actions and m_fParam2 is the score for
    /// SETSCORE.
    /// </summary>
    public struct s_onlineAction
    {
        public enum e_action
        {
            SETSCORE,
            GETSCORE,
            LOGIN,
            RETRIEVE_ONLINE_DATA,
            SYNC_USER,
            DOWNLOAD_FB_PICTURES,
            NONE
        }

        public e_action m_action;
        public int m_iParam1;
        public float m_fParam2;
        /// <summary>
        /// Failed attempts so far; DoAction delays the run once this passes 1.
        /// </summary>
        public int m_nretries;
    }
    /// <summary>
    /// True from the moment Update takes an action until ActionEnded, so only one action coroutine
    /// runs at a time.
    /// </summary>
    private bool m_bDoingAction = false;
    
    [NonSerialized]
    public FacebookMgr m_facebook;
    [NonSerialized]
    public List<s_onlineAction> m_actions = new List<s_onlineAction>();
    [NonSerialized]
    public ParseMgr m_parse = new ParseMgr();

    /// <summary>
    /// The action being run, or NONE between actions, so IsOnqueue also sees work that has already
    /// left the queue.
    /// </summary>
    private s_onlineAction m_currentAction;

    public delegate void OnActionFinished(s_onlineAction action, bool bRes);
    public event OnActionFinished m_onActionFinished;

    /// <summary>
    /// Also true while a LOGIN is queued or running, before the login has finished.
    /// </summary>
    public bool IsLoggedinOrTrying()
    {
        return (Parse.ParseUser.CurrentUser != null &&
                Parse.ParseUser.CurrentUser.IsAuthenticated && FB.IsLoggedIn) || IsOnqueue(s_onlineAction.e_action.LOGIN);
    }

    public bool IsLoggedin()
    {
        return (Parse.ParseUser.CurrentUser != null &&
                Parse.ParseUser.CurrentUser.IsAuthenticated && FB.IsLoggedIn);
    }

    public bool IsOnqueue(s_onlineAction.e_action actionType)
    {
        foreach (var action in m_actions)
        {
            if (action.m_action == actionType)
            {
                return true;
            }
        }
        if (m_currentAction.m_action == actionType)
        {
            return true;
        }
        return false;
    }

    public void EditorInitialize()
    {
    }


    // Use this for initialization
    void Awake()
    {
        m_currentAction.m_action = s_onlineAction.e_action.NONE;
        m_facebook = GetComponent<FacebookMgr>();
        InitializeSingleton();
        // The Parse manager keeps the friend id dictionary from the Facebook manager and reads its
        // keys when it builds score queries.
        m_parse.SetFriendsFBIds(m_facebook.GetFriendsFBIds());
        if (IsLoggedin())
        {
            EnqueAction(s_onlineAction.e_action.RETRIEVE_ONLINE_DATA);
            EnqueAction(s_onlineAction.e_action.SYNC_USER);
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        if (focusStatus && IsLoggedin())
        {
            EnqueAction(s_onlineAction.e_action.RETRIEVE_ONLINE_DATA);
            EnqueAction(s_onlineAction.e_action.SYNC_USER);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // The head is removed before its coroutine starts, so a retry that ActionEnded reinserts
        // at index 0 becomes the next head.
        if (!m_bDoingAction && m_actions.Count > 0)
        {
            m_bDoingAction = true;
            s_onlineAction currentAction = m_actions[0];
            m_actions.RemoveAt(0);
            StartCoroutine(DoAction(currentAction));
        }
    }
    
    /// <summary>
    /// Decides whether a new action may be added and may remove queued ones along the way;
    /// RemoveAt(i--) keeps the loop on the element that slid down into the removed slot.
    /// </summary>
    bool ActionEnquedCheck(s_onlineAction action)
    {
        for (int i = 0; i < m_actions.Count; i++)
        {
            if (m_actions[i].m_action == action.m_action)
            {
                switch (m_actions[i].m_action)
                {
                    // A newer picture download replaces the queued one, so the request moves to
                    // the end of the queue.
                    case s_onlineAction.e_action.DOWNLOAD_FB_PICTURES:
                        {
                            m_actions.RemoveAt(i--);
                        }
                    break;

                    // Only one of each of these may wait in the queue; a duplicate request is
                    // dropped.
                    case s_onlineAction.e_action.LOGIN:
                    case s_onlineAction.e_action.RETRIEVE_ONLINE_DATA:
                    case s_onlineAction.e_action.SYNC_USER:
                        {
                            return false;
                        }

                    // A queued score fetch for a nonzero level is removed while one for level 0
                    // stays; the new request is added in both cases.
                    case s_onlineAction.e_action.GETSCORE:
                        {
                            if (m_actions[i].m_iParam1 != 0)
                            {
                                Debug.LogWarning(" removed GETLEVEL " + m_actions[i].m_iParam1);
                                m_actions.RemoveAt(i--);
                            }
                        }
                        break;
                    // A newer score for the same level replaces the queued one, so only the latest
                    // value is sent.
                    case s_onlineAction.e_action.SETSCORE:
                        {
                            if (m_actions[i].m_iParam1 == action.m_iParam1)
                            {
                                m_actions.RemoveAt(i--);
                            }
                        }
                        break;
                }
            }
            else
            {
                //old stuff after SYNC user isnt relevant
                if (action.m_action == s_onlineAction.e_action.SYNC_USER)
                {
                    // A new SYNC_USER is dropped while any SETSCORE or LOGIN is still queued; a
                    // queue holding one SETSCORE rejects it.
                    switch (m_actions[i].m_action)
                    {
                        case s_onlineAction.e_action.SETSCORE:
                        case s_onlineAction.e_action.LOGIN:
                            return false;
                        default:
                            break;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Parameters default to 0; for SETSCORE pass the level and the score.
    /// </summary>
    public void EnqueAction(s_onlineAction.e_action actionType, int param1 = 0, float param2 = 0)
    {
        s_onlineAction action = new s_onlineAction();
        action.m_iParam1 = param1;
        action.m_fParam2 = param2;
        action.m_action = actionType;
        action.m_nretries = 0;
        if (ActionEnquedCheck(action))
        {
            m_actions.Add(action);
        }
    }

    /// <summary>
    /// Puts the action ahead of all queued work and skips the duplicate check in ActionEnquedCheck.
    /// </summary>
    void EnqueAsFirstAction(s_onlineAction.e_action actionType, int param1 = 0, float param2 = 0)
    {
        s_onlineAction action = new s_onlineAction();
        action.m_iParam1 = param1;
        action.m_fParam2 = param2;
        action.m_action = actionType;
        action.m_nretries = 0;
        m_actions.Insert(0, action);
    }

    void ActionEnded(s_onlineAction action, bool bOK)
    {
        m_bDoingAction = false;
        m_currentAction.m_action = s_onlineAction.e_action.NONE;
        // Listeners hear every attempt, including failures that will be retried.
        if (m_onActionFinished != null)
        {
            m_onActionFinished(action, bOK);
        }
        if (bOK) return;

        // The struct is a copy, so the raised count lives only in the reinserted entry.
        action.m_nretries++;
        m_actions.Insert(0, action);
    }

    IEnumerator DoAction(s_onlineAction action)
    {
        m_currentAction = action;
        m_bDoingAction = true;
        // Retries after the first wait min(5, n × 0.2) + 0.5 seconds: 2 retries wait 0.9 s, and 25
        // or more wait 5.5 s.
        if (action.m_nretries > 1)
        {
            Debug.LogWarning(" nretries : " + action.m_nretries);
            yield return new WaitForSeconds(Mathf.Min(5, action.m_nretries * 0.2f) + 0.5f);
        }
        switch (action.m_action)
        {
            case s_onlineAction.e_action.LOGIN:
                {

                    // Each login step runs only if the one before it succeeded: Facebook init,
                    // Facebook login, Parse login with the Facebook token, then a user sync; the
                    // last result decides whether the action is retried.
                    bool resultOk = false;
                    var synch = m_facebook.Init();
                    while (!synch.IsReturned())
                    {
                        yield return null;
                    }
                    resultOk = synch.ReturnedValue();

                    if (resultOk)
                    {
                        synch = m_facebook.Login();
                        while (!synch.IsReturned())
                        {
                            yield return null;
                        }
                        resultOk = synch.ReturnedValue();
                    }
                    if (resultOk)
                    {
                        synch = m_parse.LoginParse(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt);
                        while (!synch.IsReturned())
                        {
                            yield return null;
                        }
                        resultOk = synch.ReturnedValue();  
                    }

                    if(resultOk)
                    {
                        synch = m_parse.SyncParseUser();
                        while (!synch.IsReturned())
                        {
                            yield return null;
                        }
                        resultOk = synch.ReturnedValue();

                    }
                    ActionEnded(action, resultOk);
                }
                break;

            case s_onlineAction.e_action.RETRIEVE_ONLINE_DATA:
                {
                    var synch = m_facebook.GetFriendsList();
                    while (!synch.IsReturned())
                    {
                        yield return null;
                    }
                    bool resultOk = synch.ReturnedValue();
                    // The picture download goes to the front whatever the friend list result; if
                    // this action failed, ActionEnded then inserts its retry ahead of the
                    // download.
                    EnqueAsFirstAction(s_onlineAction.e_action.DOWNLOAD_FB_PICTURES);
                    ActionEnded(action, resultOk);
                }
                break;

            case s_onlineAction.e_action.SETSCORE:
                {
                    var synch = m_parse.SetScore(action.m_iParam1, action.m_fParam2);
                    while (!synch.IsReturned())
                    {
                        yield return null;
                    }
                    bool resultOk = synch.ReturnedValue();
                    ActionEnded(action, resultOk);
                }
                break;

            case s_onlineAction.e_action.GETSCORE:
                {
                    var synch = m_parse.GetScore(action.m_iParam1);
                    while (!synch.IsReturned())
                    {
                        yield return null;
                    }
                    bool resultOk = synch.ReturnedValue();
                    ActionEnded(action, resultOk);
                }
                break;
            case s_onlineAction.e_action.SYNC_USER:
                {
                    var synch = m_parse.SyncParseUser();
                    while (!synch.IsReturned())
                    {
                        yield return null;
                    }
                    bool resultOk = synch.ReturnedValue();
                    ActionEnded(action, resultOk);
                }
                break;
            case s_onlineAction.e_action.DOWNLOAD_FB_PICTURES:
                {
                    var synch = m_facebook.DownloadProfileTextures();
                    while (!synch.IsReturned())
                    {
                        yield return null;
                    }
                    bool resultOk = synch.ReturnedValue();
                    EnqueAsFirstAction(s_onlineAction.e_action.GETSCORE);
                    // Always reported as success, so the action is not retried at once (a failed
                    // picture is downloaded again on the next refresh), and GETSCORE is still
                    // queued first.
                    ActionEnded(action, true);
                }
                break;
        }
    }
}
