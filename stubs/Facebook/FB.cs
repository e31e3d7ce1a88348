// Stand-in for the Facebook Unity SDK parts not declared in src: sign-in, the graph's "me" and "me/friends", FB.AppRequest.
// The signed-in user and their friends are the settings FB_USER ("id:Name") and FB_FRIENDS ("id:Name,id:Name").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult { }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult
    {
        IDictionary<string, object> ResultDictionary { get; }
    }

    public class AccessToken { }

    class Result : ILoginResult, IGraphResult
    {
        public IDictionary<string, object> ResultDictionary { get; set; }
    }

    public static class FB
    {
        // Every request sent, as "message -> id1,id2".
        public static readonly List<string> Requests = new List<string>();

        static bool loggedIn;

        public static bool IsLoggedIn { get { return loggedIn; } }

        // Signs in as FB_USER; without it the login answers cancelled.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            loggedIn = Person(Environment.GetEnvironmentVariable("FB_USER")) != null;
            Debug.Log("FB.LogInWithReadPermissions(" + string.Join(",", permissions) + "): " + (loggedIn ? "signed in" : "cancelled"));
            callback(new Result());
        }

        // "me" answers {id, name}; "me/friends" answers {data: [{id, name}]}.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            Dictionary<string, object> r = Person(Environment.GetEnvironmentVariable("FB_USER"));
            if (query == "me/friends")
            {
                List<object> data = new List<object>();
                foreach (string f in (Environment.GetEnvironmentVariable("FB_FRIENDS") ?? "").Split(','))
                {
                    Dictionary<string, object> friend = Person(f);
                    if (friend != null) data.Add(friend);
                }
                r = new Dictionary<string, object> { ["data"] = data };
            }
            callback(new Result { ResultDictionary = r });
        }

        static Dictionary<string, object> Person(string idName)
        {
            int colon = idName == null ? -1 : idName.IndexOf(':');
            if (colon <= 0) return null;
            return new Dictionary<string, object> { ["id"] = idName.Substring(0, colon).Trim(), ["name"] = idName.Substring(colon + 1).Trim() };
        }

        public static void AppRequest(string message, IEnumerable<string> to)
        {
            string r = message + " -> " + (to == null ? "" : string.Join(",", to));
            Requests.Add(r);
            Debug.Log("FB.AppRequest(" + r + ")");
        }
    }
}
