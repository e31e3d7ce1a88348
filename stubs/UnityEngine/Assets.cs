// Stand-in for Unity's UnityEngine (art and sound placeholders, attributes, WWW, WWWForm)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine;
public partial class Texture : Object { }
public partial class Texture2D : Texture
{
    public Texture2D(int width, int height) { }
}
public partial class TextAsset : Object
{
    public string text { get; }
    internal TextAsset(string text) => this.text = text;
}
public partial class AudioClip : Object { }
public partial class Material : Object
{
    public void SetFloat(string propertyName, float value) { }
}

public partial class Renderer : Component
{
    Material mat;
    public Material material => mat ??= new Material();
}
public partial class ParticleSystemRenderer : Renderer
{
    public float lengthScale = 2f;
}
public partial class ParticleSystem : Component
{
    public float startSize = 1f;
    public bool playOnAwake = true;
    public void Play() { }
    public void Simulate(float t) { }
}

public partial class AnimationState
{
    public string name;
}
public partial class Animation : Behaviour, IEnumerable
{
    List<AnimationState> states = new();
    public void AddClip(string name) => states.Add(new AnimationState { name = name });
    public int GetClipCount() => states.Count;
    public IEnumerator GetEnumerator() => states.GetEnumerator();
    public bool Play(string name) => states.Exists(s => s.name == name);
}

public partial class AudioSource : Behaviour
{
    public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
}

[AttributeUsage(AttributeTargets.Field)] public partial class HideInInspector : Attribute { }

public partial class WWWForm
{
    internal readonly List<KeyValuePair<string, string>> fields = new();
    public void AddField(string fieldName, string value) => fields.Add(new(fieldName, value ?? ""));
}

public partial class WWW
{
    static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(30) };
    readonly string url;
    public string text { get; private set; } = "";
    public string error { get; private set; }
    /// <summary>
    /// Gives a new blank texture named after the URL instead of the downloaded image.
    /// </summary>
    public Texture2D texture => new Texture2D(2, 2) { name = url };

    /// <summary>
    /// Runs the whole request synchronously in the constructor, blocking for up to the 30-second
    /// timeout; Unity's WWW starts the download and finishes it over later frames.
    /// </summary>
    public WWW(string url, WWWForm form = null)
    {
        this.url = url;
        try
        {
            var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
            using var resp = client.Send(req);
            text = new System.IO.StreamReader(resp.Content.ReadAsStream()).ReadToEnd();
            if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
        }
        catch (Exception e) { error = (e.InnerException ?? e).Message; }
    }
}
