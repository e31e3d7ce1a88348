// Building blocks the scene builders share: plain GameObjects, NGUI labels and sprites, button messages.
using UnityEngine;

public static class SceneKit
{
    public static GameObject Go(Transform parent, string name, bool active = true)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        if (!active) g.SetActive(false);
        return g;
    }

    public static UILabel Label(Transform parent, string name, string text = "")
    {
        UILabel l = Go(parent, name).AddComponent<UILabel>();
        l.text = text;
        return l;
    }

    public static UISprite Sprite(Transform parent, string name, string spriteName)
    {
        UISprite s = Go(parent, name).AddComponent<UISprite>();
        s.spriteName = spriteName;
        return s;
    }

    // NGUI's UIButtonMessage: a click on button sends functionName to target.
    public static void Message(GameObject button, Component target, string functionName)
    {
        UIButtonMessage m = button.AddComponent<UIButtonMessage>();
        m.target = target.gameObject;
        m.functionName = functionName;
    }
}
