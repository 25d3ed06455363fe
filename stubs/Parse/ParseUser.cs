// Stands in for the Parse SDK's ParseUser and ParseFacebookUtils: a server user per Facebook id.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        readonly string m_fbId;

        ParseUser(string fbId) : base("_User") { m_fbId = fbId; }

        public static ParseUser CurrentUser { get; private set; }
        public bool IsAuthenticated { get; private set; }

        public static void LogOut()
        {
            lock (ParseServer.Lock)
            {
                if (CurrentUser != null) CurrentUser.IsAuthenticated = false;
                CurrentUser = null;
            }
        }

        // The local fields become the server's saved copy.
        public Task FetchAsync() { return ParseServer.Run(() => { Fields = new Dictionary<string, object>(Saved()); }); }

        // The server's copy becomes the local fields, removed keys included.
        public override Task SaveAsync() { return ParseServer.Run(() => { Saved(); ParseServer.Users[m_fbId] = new Dictionary<string, object>(Fields); }); }

        Dictionary<string, object> Saved()
        {
            if (!IsAuthenticated) throw new InvalidOperationException("user " + m_fbId + " is not logged in");
            return ParseServer.Users[m_fbId];
        }

        internal static ParseUser LogIn(string fbId)
        {
            Dictionary<string, object> saved;
            if (!ParseServer.Users.TryGetValue(fbId, out saved)) ParseServer.Users[fbId] = saved = new Dictionary<string, object>();
            CurrentUser = new ParseUser(fbId) { IsAuthenticated = true, Fields = new Dictionary<string, object>(saved) };
            return CurrentUser;
        }
    }

    public static class ParseFacebookUtils
    {
        // Logs in (signing up a new Facebook id) and sets ParseUser.CurrentUser.
        public static Task<ParseUser> LogInAsync(string fbId, string accessToken, DateTime expiresAt)
        {
            return ParseServer.Run(() =>
            {
                if (string.IsNullOrEmpty(fbId) || string.IsNullOrEmpty(accessToken)) throw new ArgumentException("a Facebook id and access token are needed");
                if (expiresAt.ToUniversalTime() < DateTime.UtcNow) throw new ArgumentException("the access token has expired");
                return ParseUser.LogIn(fbId);
            });
        }
    }
}
