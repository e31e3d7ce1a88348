/*
 * Declares the Facebook SDK result interfaces for app links, app requests and access-token
 * refresh. It also holds the HTTP method enum, the callback delegates used by FB calls and a
 * platform enum. Beside them sits an empty MonoBehaviour named test whose Start and Update do
 * nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class test : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}	
	
	// Update is called once per frame
	void Update () {	
	}
}

namespace Facebook.Unity
{
    public interface IAppLinkResult : IResult
    {
        string Url { get; }
        string TargetUrl { get; }
        string Ref { get; }
        IDictionary<string, object> Extras { get; }
    }

    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public enum HttpMethod
    {
        GET, POST, DELETE
    }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void HideUnityDelegate(bool isUnityShown);

    internal enum FacebookUnityPlatform
    {
        Unknown,
        Android,
        IOS,
        WebGL,
        WebPlayer
    }
}
