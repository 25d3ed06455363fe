using UnityEngine;
using System.Collections;
using Facebook;
using Facebook.MiniJSON;
using System.Collections.Generic;

public class FacebookMgr : MonoBehaviour
{
	// succeed result?
	private SynchronizationHelper m_synch = new SynchronizationHelper();

    // friends names
    public Dictionary<string, string> m_idsNames = new Dictionary<string, string>();
    public Dictionary<string, Texture2D> m_idsTexture = new Dictionary<string, Texture2D>();



    public Dictionary<string, string> GetFriendsFBIds()
    {
        return m_idsNames;
    }

	public ISynchronizationHelperInfo Init()
	{
		// Each call resets the shared helper with a 15-second timeout and one expected result, so
		// overlapping operations share and overwrite one state.
		m_synch.ResetResults(15f, 1);

		if (FB.IsInitialized) 
		{
			// Already initialized, signal the app that we are logged in
			m_synch.SetResults(true);
		} 
		else 
		{
			// Start Facebook Component
			FB.Init(OnInitComplete,null);
		}

		return m_synch;
	}

	private void OnInitComplete()
	{
		m_synch.SetResults(FB.IsInitialized);
	}


	public ISynchronizationHelperInfo Login()
	{
		m_synch.ResetResults(15f, 1);

		// Already initialized?
		if (!FB.IsInitialized) 
		{
			m_synch.SetResults(false);
		}
		else
		{
			// Already Logged In?
			if (FB.IsLoggedIn) 
			{
				m_synch.SetResults(true);
			}
			else
			{
				// Start Facebook Login
				FB.Login("public_profile,email,user_friends", LoginCallback);
			}
		}

		return m_synch;
	}


	private void LoginCallback(FBResult result)
	{
		m_synch.SetResults(FB.IsLoggedIn);
	}


	public ISynchronizationHelperInfo GetFriendsList()
	{
		m_synch.ResetResults(15f, 1);

		// Already logged in?
		if (!FB.IsLoggedIn) 
		{
			m_synch.SetResults(false);
		} 
		else 
		{
			// Loads the user's own profile plus up to 100 friends in one request; both end up in
			// m_idsNames.
			FB.API("/me?fields=id,first_name,friends.limit(100).fields(first_name,id)", HttpMethod.GET, FriendsCallback);
		}

		return m_synch;
	}

	private void FriendsCallback(FBResult result)
	{
		if (result.Error != null) 
		{
			m_synch.SetResults(false);
		} 
		else
		{
            // The name map is cleared only on success, so a failed request keeps the previous
            // friends.
            m_idsNames.Clear();

			m_synch.SetResults(DeserializeFriendsListResponse(result.Text, m_idsNames));
		}
	}

    public ISynchronizationHelperInfo DownloadProfileTextures()
    {
        // Expects one result per friend. Cached textures count as immediate successes, so the
        // expected total still matches.
        m_synch.ResetResults(15f, m_idsNames.Count);

        if (m_idsNames.Count == 0)
        {
            m_synch.SetResults(true);
        }
        else
        {
            foreach (KeyValuePair<string, string> idName in m_idsNames)
            {
                if (!m_idsTexture.ContainsKey(idName.Key))
                    StartCoroutine(DownloadProfileTexture(idName.Key));
                else
                    m_synch.SetResults(true);
                    
            }
        }

        return m_synch;
    }

    private IEnumerator DownloadProfileTexture(string fbId)
    {
        WWW url = new WWW("https://graph.facebook.com/" + fbId + "/picture?width=100&height=100");
		// The picture is loaded into this texture, which is the one that gets stored.
		Texture2D textFb = new Texture2D(50, 50,TextureFormat.ARGB32,false);
        yield return url;
        // A failed download is not stored, so the next refresh tries it again.
        bool bOk = url.error == null;
        if (bOk)
        {
            url.LoadImageIntoTexture(textFb);
            m_idsTexture[fbId] = textFb;
        }
        url.Dispose();

        m_synch.SetResults(bOk);
    }

	public static bool DeserializeFriendsListResponse(string result, Dictionary<string,string> idsNames)
	{
		bool succeed = DeserializeJSONProfile(result,idsNames);
		// Succeeds if either the profile or the friends list parses.
		succeed |= DeserializeJSONFriends(result, idsNames);

		return succeed;
	}
	
	public static bool DeserializeJSONFriends(string response, Dictionary<string,string> idsNames)
	{
		bool result = true;


		// JSON deserialization
		IDictionary<string,object> dict = Json.Deserialize(response) as Dictionary<string,object>;
		object obj;
		object obj2;
		List<object> resultList = new List<object>();
		
		// Get the invitable friends list and push it into 'resultList'
		if (dict.TryGetValue("invitable_friends", out obj))
		{
			resultList = (List<object>) ((Dictionary<string, object>)obj)["data"];
		}
		
		// Get the user's friends list and push it into 'resultList' (the invitable friends are first in the list)
		if (dict.TryGetValue("friends", out obj2))
		{
			resultList.AddRange((List<object>) ((Dictionary<string, object>)obj2)["data"]);
		}

		// For each friend...
		foreach (object friend in resultList)
		{
			Dictionary<string, object> currObject = (Dictionary<string, object>) friend;
			object nameObj;
			
			// Get their first name into nameObj
			if (currObject.TryGetValue("first_name", out nameObj))
			{
				object idObj;
				
				// Get their id into idObj
				if (currObject.TryGetValue("id", out idObj))
				{
					idsNames[(string)idObj] = (string)nameObj;
					// The result reflects only the last friend entry. An empty list gives true.
					result = true;
				}
				else
					result = false;
			}
			else
				result = false;
		}

		return result;
	}

	public static bool DeserializeJSONProfile(string response, Dictionary<string,string> idsNames)
	{
		IDictionary<string,object> dict = Json.Deserialize(response) as Dictionary<string,object>;
		object obj, objID;
		
		if (dict.TryGetValue("first_name",out obj) && dict.TryGetValue("id", out objID)) 
		{
			idsNames[(string)objID] = (string)obj;
			return true;
		} 
		return false;
	}

}
