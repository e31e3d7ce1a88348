// Stand-in for Unity's UnityEngine (art and sound placeholders, attributes, WWW, WWWForm)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine;
public partial class Texture : Object
{
    public int width, height;
}
public partial class Texture2D : Texture
{
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
}
public partial class TextAsset : Object
{
    public byte[] bytes { get; private set; }
    public string text => Encoding.UTF8.GetString(bytes);
    public TextAsset(string text) => bytes = Encoding.UTF8.GetBytes(text ?? "");
    internal TextAsset(byte[] data) => bytes = data;
}
public partial class AudioClip : Object
{
    public float length;
}
public partial class Material : Object
{
    readonly Dictionary<string, float> floats = new();
    public Color color = Color.white;
    public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
    public float GetFloat(string propertyName) => floats.TryGetValue(propertyName, out var v) ? v : 0f;
}

public partial class Renderer : Component
{
    public bool enabled = true;
    Material mat;
    public Material material { get => mat ??= new Material(); set => mat = value; }
}
public partial class ParticleSystemRenderer : Renderer
{
    public float lengthScale = 2f;
}
public partial class ParticleSystem : Component
{
    public float startSize = 1f;
    public bool playOnAwake = true;
    bool? playing;
    public bool isPlaying => playing ?? (playOnAwake && _go.activeInHierarchy);
    public void Play() => playing = true;
    public void Stop() => playing = false;
    public void Simulate(float t) { }
}

public partial class AnimationState
{
    public string name;
}
public partial class Animation : Behaviour, IEnumerable
{
    List<AnimationState> states = new();
    string current;
    public void AddClip(string name) { if (this[name] == null) states.Add(new AnimationState { name = name }); }
    public int GetClipCount() => states.Count;
    public AnimationState this[string name] => states.Find(s => s.name == name);
    public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();
    public bool Play() => states.Count > 0 && Play(states[0].name);
    public bool Play(string name) { if (this[name] == null) return false; current = name; return true; }
    public bool isPlaying => current != null;
    public void Stop() => current = null;
}

public partial class AudioSource : Behaviour
{
    public AudioClip clip;
    public bool loop, mute;
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = clip != null;
    public void Stop() => isPlaying = false;
    public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
}

[AttributeUsage(AttributeTargets.Field)] public partial class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public partial class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public partial class RequireComponent : Attribute { public RequireComponent(Type type) { } }

public partial class WWWForm
{
    internal readonly List<KeyValuePair<string, string>> fields = new();
    public void AddField(string fieldName, string value) => fields.Add(new(fieldName, value ?? ""));
    public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
}

public partial class WWW
{
    static readonly HttpClient client = new() { Timeout = TimeSpan.FromSeconds(30) };
    public string url { get; private set; }
    public string text { get; private set; } = "";
    public byte[] bytes { get; private set; } = new byte[0];
    public string error { get; private set; }
    public bool isDone => true;
    public Texture2D texture => new Texture2D(2, 2) { name = url };

    public WWW(string url, WWWForm form = null)
    {
        this.url = url;
        try
        {
            var req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
            using var resp = client.Send(req);
            var ms = new System.IO.MemoryStream();
            resp.Content.ReadAsStream().CopyTo(ms);
            bytes = ms.ToArray();
            text = Encoding.UTF8.GetString(bytes);
            if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
        }
        catch (Exception e) { error = (e.InnerException ?? e).Message; }
    }
}
