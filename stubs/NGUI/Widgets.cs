// Stand-in for NGUI 2.x widgets: UIWidget, UILabel, UISprite, UITexture, UIFont, UIRoot, UIInput.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public void MakePixelPerfect() { }

    public bool OnUpdate() { return false; }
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
    public enum SymbolStyle { None }

    // NGUI 2.x units (pixels over the font size): a glyph is half as wide as it is high.
    public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle style)
    {
        string[] lines = (text ?? "").Split('\n');
        int widest = 0;
        foreach (string line in lines) widest = Mathf.Max(widest, line.Length);
        return new Vector2(0.5f * widest, lines.Length);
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
