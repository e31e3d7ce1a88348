// Stand-in for the Facebook Unity SDK parts not declared in src: IResult, AccessToken, FB.AppRequest.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IResult { }

    public class AccessToken { }

    public static class FB
    {
        // Every request sent, as "message -> id1,id2".
        public static readonly List<string> Requests = new List<string>();

        public static void AppRequest(string message, IEnumerable<string> to)
        {
            string r = message + " -> " + (to == null ? "" : string.Join(",", to));
            Requests.Add(r);
            Debug.Log("FB.AppRequest(" + r + ")");
        }
    }
}
