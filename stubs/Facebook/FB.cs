// Stands in for the Facebook SDK for Unity (FB, FBResult, HttpMethod): sign-in and the "/me" Graph
// query, answered at once from stubs/Facebook/users.json. The user who logs in is FB_USER_ID.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Facebook.MiniJSON;

namespace Facebook
{
    public enum HttpMethod { GET, POST, DELETE }
}

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public FBResult(string text, string error) { Text = text; Error = error; }
    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    public const string DefaultUserId = "1376855645974117";
    static Dictionary<string, object> s_users; // id -> { first_name, friends: [ids] }

    // The SDK lives on an object of the scene, as the plug-in does, so each start of the program
    // begins uninitialized and logged out.
    static UnityEngine.GameObject s_sdk;
    static bool s_loggedIn;
    public static bool IsInitialized { get { return s_sdk != null; } }
    public static bool IsLoggedIn { get { return IsInitialized && s_loggedIn; } }
    public static string UserId { get; private set; } = "";
    public static string AccessToken { get; private set; } = "";
    public static DateTime AccessTokenExpiresAt { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
    {
        string path = Path.Combine(AppContext.BaseDirectory, "stubs", "Facebook", "users.json");
        s_users = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(path));
        s_sdk = new UnityEngine.GameObject("FacebookSDK");
        if (onInitComplete != null) onInitComplete();
    }

    /// <summary>
    /// The scope is ignored and no dialog is shown, unlike the Facebook SDK, where Login asks the
    /// user for those permissions and answers once the dialog closes.
    /// </summary>
    public static void Login(string scope, FacebookDelegate callback)
    {
        string id = Environment.GetEnvironmentVariable("FB_USER_ID");
        if (string.IsNullOrEmpty(id)) id = DefaultUserId;
        string error = null;
        if (!IsInitialized) error = "FB.Init has not been called";
        else if (!s_users.ContainsKey(id)) error = "unknown user " + id;

        s_loggedIn = error == null;
        UserId = IsLoggedIn ? id : "";
        AccessToken = IsLoggedIn ? "token-" + id : "";
        AccessTokenExpiresAt = IsLoggedIn ? DateTime.UtcNow.AddHours(2) : default(DateTime);
        if (callback != null) callback(new FBResult(IsLoggedIn ? "{\"user_id\":\"" + id + "\"}" : null, error));
    }

    // Only "/me?fields=..." is known; fields id, first_name and friends[.limit(n)] are answered.
    public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback)
    {
        FBResult result;
        int q = query.IndexOf('?');
        string path = q < 0 ? query : query.Substring(0, q);
        if (!IsLoggedIn) result = new FBResult(null, "not logged in");
        else if (method != Facebook.HttpMethod.GET || path != "/me") result = new FBResult(null, "unsupported request " + query);
        else result = new FBResult(JsonSerializer.Serialize(Me(q < 0 ? "" : query.Substring(q + 1))), null);
        if (callback != null) callback(result);
    }

    static Dictionary<string, object> Me(string args)
    {
        var user = (Dictionary<string, object>)s_users[UserId];
        var answer = new Dictionary<string, object>();
        string fields = args.StartsWith("fields=") ? args.Substring(7) : "id,first_name";
        foreach (string field in SplitTopLevel(fields))
        {
            if (field == "id") answer["id"] = UserId;
            else if (field == "first_name") answer["first_name"] = user["first_name"];
            else if (field.StartsWith("friends"))
            {
                int limit = 25, at = field.IndexOf("limit(");
                if (at >= 0) limit = int.Parse(field.Substring(at + 6, field.IndexOf(')', at) - at - 6));
                var data = new List<object>();
                foreach (object friendId in (List<object>)user["friends"])
                {
                    object friend;
                    if (data.Count < limit && s_users.TryGetValue((string)friendId, out friend))
                        data.Add(new Dictionary<string, object> {
                            { "first_name", ((Dictionary<string, object>)friend)["first_name"] }, { "id", friendId } });
                }
                answer["friends"] = new Dictionary<string, object> { { "data", data } };
            }
        }
        return answer;
    }

    // Splits "a,b.fields(c,d),e" at the commas outside parentheses.
    static List<string> SplitTopLevel(string s)
    {
        var parts = new List<string>();
        int depth = 0, start = 0;
        for (int i = 0; i <= s.Length; i++)
        {
            if (i == s.Length || (s[i] == ',' && depth == 0)) { parts.Add(s.Substring(start, i - start)); start = i + 1; }
            else if (s[i] == '(') depth++;
            else if (s[i] == ')') depth--;
        }
        return parts;
    }
}
