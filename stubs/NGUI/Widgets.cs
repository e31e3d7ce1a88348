// Stand-in for NGUI 2.x widgets: UIWidget, UILabel, UISprite, UITexture, UIFont, UIRoot, UIInput.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }

    public virtual void MakePixelPerfect() { }

    public virtual bool OnUpdate() { return false; }
}

public class UILabel : UIWidget
{
    public string text = "";
    public UIFont font = new UIFont();
    public int lineWidth;
}

public class UISprite : UIWidget
{
    public string spriteName = "";
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

// A plain class here (a prefab component in NGUI); every label gets its own default font.
public class UIFont
{
    public enum SymbolStyle { None, Uncolored, Colored }

    public int size = 20;

    // NGUI 2.x units: the size in pixels divided by the font size (a glyph is half the size wide).
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle style)
    {
        string[] lines = StripColors(text ?? "").Split('\n');
        int widest = 0;
        foreach (string line in lines) widest = Mathf.Max(widest, line.Length);
        float px = size * 0.5f * widest, py = size * lines.Length;
        return new Vector2(px / size, py / size);
    }

    static string StripColors(string s)
    {
        var b = new System.Text.StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            if (s[i] == '[' && i + 2 < s.Length && s[i + 1] == '-' && s[i + 2] == ']') { i += 2; continue; }
            if (s[i] == '[' && i + 7 < s.Length && s[i + 7] == ']' && IsHex(s, i + 1, 6)) { i += 7; continue; }
            b.Append(s[i]);
        }
        return b.ToString();
    }

    static bool IsHex(string s, int start, int n)
    {
        for (int i = start; i < start + n; i++)
            if (!System.Uri.IsHexDigit(s[i])) return false;
        return true;
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; if (label != null) label.text = mText; }
    }

    static UIInput selected;

    void OnClick() { selected = this; }

    void Update()
    {
        if (selected != this) return;
        string t = mText;
        foreach (char c in Input.inputString ?? "")
        {
            if (c == '\b') { if (t.Length > 0) t = t.Substring(0, t.Length - 1); }
            else if (c >= ' ') t += c;
        }
        if (Input.GetKeyDown(KeyCode.Backspace) && t.Length > 0) t = t.Substring(0, t.Length - 1);
        if (t != mText) text = t;
    }
}
