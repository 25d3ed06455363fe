/*
 * Runs an integration test of the online flow. Awake loads the "Just2D" scene additively and fills
 * the expected data, Start checks the friends-list parser, and Update waits for the OnlineMgr
 * singleton before queuing a login and then a data retrieval. OnActionFinished uses m_step to
 * assert that these finish in that order. After retrieval, ResetUser clears the Parse user's level
 * and money fields and reloads local save data. It then pushes m_playerData back through SetUser,
 * waits for the action queue to drain, logs out and passes the test.
 */
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using Parse;

using JalmeRa.Utils;
using System.Collections.Generic;

public class TestLaunch: MonoBehaviour
{
    /// <summary>
    /// Expected display name for each account id, compared against the name OnlineMgr retrieves for
    /// the logged-in user.
    /// </summary>
    Dictionary   <string, string> m_names       = new Dictionary   <string,string>();
    /// <summary>
    /// Friend ids for each account id; each pair is listed in both directions.
    /// </summary>
    Dictionary   <string, List <string>> m_friends = new Dictionary <string, List <string> >();

    [System.Serializable]
    public class s_playerData
    {

        [System.Serializable]
        public class s_levelData
        {
            public float m_fLevelsProgression;
            public int m_prizesGiven;
        }
        public s_levelData[] m_levelData;
        public int m_money;
    };

    /// <summary>
    /// Profile that SetUser writes into SaveData and queues as scores; it is not assigned in code,
    /// so it comes from the serialized component.
    /// </summary>
    public s_playerData m_playerData;


    /// <summary>
    /// Count of actions reported to OnActionFinished; LOGIN must finish when it is 0 and
    /// RETRIEVE_ONLINE_DATA when it is 1.
    /// </summary>
    int m_step;
    public void InitRelations()
    {
        m_names    ["1376855645974117"] = "martin_t";
        m_names    ["1380104735647446"] = "Nora";
        m_names    ["1383154545341420"] = "Peter";
        m_names    ["1412895012358837"] = "Helen";
        m_names    ["10000000000000001"] = "Martin";

        m_friends["1376855645974117"] = new List<string>() {"1383154545341420", "1412895012358837" };
        m_friends["1380104735647446"] = new List<string>() {"1412895012358837"};
        m_friends["1383154545341420"] = new List<string>() {"1376855645974117", "1412895012358837"};
        m_friends["1412895012358837"] = new List<string>() {"1376855645974117", "1380104735647446", "1383154545341420"};
    }

    public void Awake()
    {
        m_step = 0;
        Application.LoadLevelAdditive("Just2D");
        InitRelations();
    }

    public void Start()
    {
        CheckFacebookParser();
    }
    bool bAdded;
    public void Update()
    {
        if (Singleton<OnlineMgr>.Get() != null)
        {
            // Subscribes and queues only once, on the first frame where the singleton exists;
            // without this flag, every frame would add another handler and queue another login.
            if (bAdded == false)
            {
                bAdded = true;
                Singleton<OnlineMgr>.Get().m_onActionFinished += OnActionFinished;
                // Login is queued before retrieval, matching the order that m_step expects.
                Singleton<OnlineMgr>.Get().EnqueAction(OnlineMgr.s_onlineAction.e_action.LOGIN, 0, 0f);
                Singleton<OnlineMgr>.Get().EnqueAction(OnlineMgr.s_onlineAction.e_action.RETRIEVE_ONLINE_DATA, 0, 0f);
            }
        }
    }

    void OnActionFinished(OnlineMgr.s_onlineAction action, bool bRes)
    {
        
        switch (action.m_action)
        {
            case OnlineMgr.s_onlineAction.e_action.LOGIN            :
            {
                TestUtils.Assert(m_step == 0, "login 1");
                TestUtils.Assert(bRes, "login 2");
                TestUtils.Assert(FB.IsLoggedIn, "login 3");
                TestUtils.Assert(ParseUser.CurrentUser.IsAuthenticated, "login 4");
            } break;
            case OnlineMgr.s_onlineAction.e_action.RETRIEVE_ONLINE_DATA :
            {
                TestUtils.Assert(m_step == 1, "RETRIEVE_ONLINE_DATA 1");
                TestUtils.Assert(bRes, "RETRIEVE_ONLINE_DATA 2");
                TestUtils.Assert(FB.IsLoggedIn, "RETRIEVE_ONLINE_DATA 3");
                TestUtils.Assert(ParseUser.CurrentUser.IsAuthenticated, "RETRIEVE_ONLINE_DATA 4");
                // The logged-in id indexes both dictionaries, so it must be a key in each; the
                // message shows the received and the expected name.
                TestUtils.Assert(Singleton<OnlineMgr>.Get().m_facebook.m_idsNames[FB.UserId].Equals(m_names[FB.UserId]), 
                    "RETRIEVE_ONLINE_DATA 4. Recibido nombre "+Singleton<OnlineMgr>.Get().m_facebook.m_idsNames[FB.UserId] + ", comparado con " + m_names[FB.UserId]);

                // Runs as a coroutine so it can wait frame by frame for the Parse save and for the
                // action queue.
                StartCoroutine( ResetUser(ParseUser.CurrentUser));
            }break;
        }
        // Incremented for every finished action, including the SETSCORE actions that SetUser
        // queues, which no case matches.
        m_step++;
    }


    public void SetUser()
    {
        Debug.Log("SetUser");
        // For each configured entry i, stores progress and prizes locally and queues a score for
        // level i + 1, so entry 0 becomes level 1.
        for (int i = 0; i < m_playerData.m_levelData.GetLength(0); i++)
        {
            Singleton<SaveData>.Get().SetProgressionLevels(i, m_playerData.m_levelData[i].m_fLevelsProgression);
            Singleton<SaveData>.Get().SetPrizeGiven(i, m_playerData.m_levelData[i].m_prizesGiven);
            Singleton<OnlineMgr>.Get().EnqueAction(OnlineMgr.s_onlineAction.e_action.SETSCORE, i + 1, m_playerData.m_levelData[i].m_fLevelsProgression);
        }
        
        
        Singleton<SaveData>.Get().m_money = m_playerData.m_money;
        Singleton<SaveData>.Get().Save();
    }
    public IEnumerator ResetUser(Parse.ParseUser currentUser)
    {
        Debug.Log("RESSET USER");
        // With ConfigData.NLEVELS = 3, this removes l0, p0, l1, p1, l2 and p2, skipping any key
        // that is absent.
        for (int i = 0; i < ConfigData.NLEVELS; i++)
        {
            if (currentUser.ContainsKey("l" + i))
            {
                currentUser.Remove("l" + i);
            }
            if (currentUser.ContainsKey("p" + i))
            {
                currentUser.Remove("p" + i);
            }

        }
        currentUser["money"] = 0;
        // A faulted save fails the test from the continuation, while the loop below still waits
        // for the task to complete.
        Task saveTask = currentUser.SaveAsync().ContinueWith(t =>
        {
          if (t.IsFaulted)
          {
              IntegrationTest.Fail(" ResetUser Error. saving reset player");
          }
        });

        // Polls once per frame because a coroutine cannot await the task.
        while (saveTask.IsCompleted == false)
        {
            yield return null;
        }
        Debug.Log("RESSET USER 2");
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        // SaveData is reloaded after PlayerPrefs are cleared and before SetUser overwrites its
        // levels and money.
        Singleton<SaveData>.Get().Load();
        Debug.Log("SET USER1");
        SetUser();
        Debug.Log("SET USER2");
        int count = 0;
        // Waits until OnlineMgr has no queued actions, logging only when the count changes rather
        // than every frame.
        while (Singleton<OnlineMgr>.Get().m_actions.Count != 0)
        {
            if (count != Singleton<OnlineMgr>.Get().m_actions.Count)
            {
                count = Singleton<OnlineMgr>.Get().m_actions.Count;
                Debug.Log(count + " action encoladas " + Singleton<OnlineMgr>.Get().m_actions[0].m_action);
            }
            yield return null;
        }
        Debug.Log("SET USER3");

        // Clears local prefs and logs out, so no local data or Parse user remains once the test
        // passes.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        ParseUser.LogOut();
        IntegrationTest.Pass();

    }
    public void CheckFacebookParser()
    {
        // Sample response holding the user plus two friends under friends.data, alongside paging
        // and summary fields.
        string response = "{\n    \"id\": \"10000000000000001\", \n    \"first_name\": \"Martin\", \n    \"friends\": {\n      \"data\": [\n          {\n        \"first_name\": \"Oscar\", \n        \"id\": \"10000000000000002\"\n          }, \n          {\n        \"first_name\": \"Hugo\", \n        \"id\": \"10000000000000003\"\n          }\n          ], \n      \"paging\": {\n        \"next\": \"https://graph.facebook.com/v2.3/10000000000000001/friends?limit=100&fields=first_name,id&offset=100&__after_id=enc_PLACEHOLDER_CURSOR\"\n      },\n      \"summary\": {\n        \"total_count\": 199\n      }\n    }\n    }";

        Dictionary <string, string> output = new Dictionary<string, string>();
        
        Debug.Log(" CheckFacebookParser");
        bool bRes = FacebookMgr.DeserializeFriendsListResponse(response, output);

        Debug.Log(" b res es : " + bRes);

        // The parser must return true and map every id, including the user's own, to its
        // first_name.
        TestUtils.Assert(bRes,"CheckFacebookParser 1");
        TestUtils.Assert(output["10000000000000001"].Equals("Martin"), "CheckFacebookParser 1");
        TestUtils.Assert(output["10000000000000002"].Equals("Oscar"), "CheckFacebookParser 2");
        TestUtils.Assert(output["10000000000000003"].Equals("Hugo"), "CheckFacebookParser 3");


    }

}
