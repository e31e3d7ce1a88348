// The host: plays Unity's part (scenes, frames, pointer and keys) and runs typed commands.
using System;
using System.IO;
using System.Text;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Every Frame advances the engine by this fixed step, so "wait S" runs 30 frames per second of
    /// game time.
    /// </summary>
    const float Dt = 1f / 30f;
    const string Usage = "commands: frames N | wait S | click PATH | mouse PATH | tap X Y | drag X1 Y1 X2 Y2 | scroll D | type TEXT | key NAME | screen | quit";
    static bool quit;
    /// <summary>
    /// Main sets this to the real console. When Setup and Execute are called without Main it stays
    /// null, and Tee then writes only to the capture.
    /// </summary>
    static TextWriter echo;

    /// <summary>
    /// Each scene load or frame failure is printed by Report rather than thrown, so Setup always
    /// finishes with one frame stepped.
    /// </summary>
    public static void Setup()
    {
        quit = false;
        Screen.width = 1280;
        Screen.height = 720;
        Engine.RegisterScene("loading", BuildLoading);
        MenuSceneBuilder.Register();
        DefenceSceneBuilder.Register();
        try { Engine.LoadScene("menu"); } catch (Exception e) { Report(e); }
        Frame();
    }

    static void BuildLoading()
    {
        new GameObject("Loading").AddComponent<Loading>();
    }

    /// <summary>
    /// Console.Out is replaced by a Tee for the call, so anything printed during the command,
    /// including output from game code, is both returned and echoed. Usage errors raised as
    /// ArgumentException print only their message. The finally block restores the previous writer
    /// even when a command fails.
    /// </summary>
    public static string Execute(string commandLine)
    {
        TextWriter prev = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(new Tee(captured, echo));
        try { Run((commandLine ?? "").Trim()); }
        catch (ArgumentException e) { Console.WriteLine(e.Message); }
        catch (Exception e) { Report(e); }
        finally { Console.SetOut(prev); }
        return captured.ToString();
    }

    public static void Main(string[] args)
    {
        echo = Console.Out;
        Setup();
        Console.WriteLine("Tower defence host. Type one command a line; " + Usage);
        string line;
        // The loop ends on the quit command, on an engine quit request or at end of input.
        while (!quit && !Engine.QuitRequested && (line = Console.ReadLine()) != null)
            Execute(line);
        try { Engine.ApplicationQuit(); } catch (Exception e) { Report(e); }
    }

    /// <summary>
    /// The first word is the command. The rest is kept whole in arg for paths and text, and is
    /// split on spaces for numeric arguments. Each accepted command is followed by one more frame
    /// at the end.
    /// </summary>
    static void Run(string line)
    {
        if (line.Length == 0) return;
        int sp = line.IndexOf(' ');
        string cmd = sp < 0 ? line : line.Substring(0, sp);
        string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
        string[] a = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (cmd)
        {
            // One frame is subtracted because Run steps a final frame itself: "frames 3" runs 2
            // here plus 1 at the end. "frames 0" still steps that one final frame.
            case "frames": Frames((int)Num(a, 0) - 1); break;
            // "wait 1.5" rounds 1.5 * 30 to 45, runs 44 frames here, and the final frame makes 45.
            case "wait": Frames((int)Math.Round(Num(a, 0) * 30f) - 1); break;
            case "click": Send(arg, "OnClick"); break;
            // The message pair is sent only to an object with an enabled Collider; otherwise only
            // a notice is printed.
            case "mouse":
                GameObject hit = Find(arg);
                Collider col = hit != null ? hit.GetComponent<Collider>() : null;
                if (col == null || !col.enabled) Console.WriteLine(arg + ": no enabled collider");
                else Send(arg, "OnMouseDown", "OnMouseUp");
                break;
            // The pointer is held for exactly one frame, and the release is seen by the final
            // frame of Run.
            case "tap":
                Point(Num(a, 0), Num(a, 1));
                Input.mouseHeld = true;
                Frame();
                Input.mouseHeld = false;
                break;
            // Press at the start, then five evenly spaced moves, one frame each. Dragging x from 0
            // to 100 visits 20, 40, 60, 80 and 100 before release.
            case "drag":
                float x1 = Num(a, 0), y1 = Num(a, 1), x2 = Num(a, 2), y2 = Num(a, 3);
                Point(x1, y1);
                Input.mouseHeld = true;
                Frame();
                for (int i = 1; i <= 5; i++)
                {
                    Point(x1 + (x2 - x1) * i / 5f, y1 + (y2 - y1) * i / 5f);
                    Frame();
                }
                Input.mouseHeld = false;
                break;
            // Scroll and typed text are only set here, and are read by the frame that Run steps
            // next.
            case "scroll": Input.scrollWheel = Num(a, 0); break;
            case "type": Input.inputString = arg; break;
            case "key":
                KeyCode key;
                // Key names match case-insensitively. A bad name throws, which Execute prints as
                // this hint.
                if (!Enum.TryParse(arg, true, out key)) throw new ArgumentException("key NAME: Escape, Backspace, Return");
                Input.PressKey(key);
                break;
            case "screen": PrintScreen(); break;
            // Quit returns before the final frame, and Main's loop then stops.
            case "quit": quit = true; return;
            // An unknown command prints the usage and steps no frame.
            default: Console.WriteLine(Usage); return;
        }
        Frame();
    }

    /// <summary>
    /// A missing or unparsable argument throws ArgumentException carrying Usage. Invariant culture
    /// makes "1.5" parse on any locale.
    /// </summary>
    static float Num(string[] a, int i)
    {
        float v;
        if (i >= a.Length || !float.TryParse(a[i], System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out v))
            throw new ArgumentException(Usage);
        return v;
    }

    /// <summary>
    /// Commands use a top-left origin with y down, while mousePosition counts from the bottom. With
    /// a height of 720, y 100 becomes 620.
    /// </summary>
    static void Point(float x, float y)
    {
        Input.mousePosition = new Vector3(x, Screen.height - y, 0f);
    }

    static void Frames(int n)
    {
        // Stops early once the engine asks to quit.
        for (int i = 0; i < n && !Engine.QuitRequested; i++) Frame();
    }

    /// <summary>
    /// A failing step is printed, and the command goes on with its remaining frames.
    /// </summary>
    static void Frame()
    {
        try { Engine.Step(Dt); } catch (Exception e) { Report(e); }
    }

    /// <summary>
    /// Reflection wraps the real exception, so it is unwrapped first. The output is one line: type,
    /// message and the first stack-trace line.
    /// </summary>
    static void Report(Exception e)
    {
        while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
        string st = (e.StackTrace ?? "").Trim();
        int nl = st.IndexOf('\n');
        Console.WriteLine(e.GetType().Name + ": " + e.Message + (st.Length > 0 ? " " + (nl < 0 ? st : st.Substring(0, nl).Trim()) : ""));
    }

    /// <summary>
    /// Each message has its own try, so an exception in OnMouseDown still lets OnMouseUp be sent.
    /// </summary>
    static void Send(string path, params string[] messages)
    {
        GameObject g = Find(path);
        if (g == null || !g.activeInHierarchy)
        {
            Console.WriteLine(path + ": not found or inactive");
            return;
        }
        foreach (string m in messages)
        {
            try { g.SendMessage(m); } catch (Exception e) { Report(e); }
        }
    }

    // Same-named siblings: the first active match wins, else the first match.
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        GameObject best = null;
        foreach (GameObject r in Engine.Roots())
            if (r.name == parts[0]) best = Better(best, Walk(r.transform, parts, 1));
        return best;
    }

    static GameObject Walk(Transform t, string[] parts, int i)
    {
        // All segments have matched, so this object is the candidate.
        if (i == parts.Length) return t.gameObject;
        GameObject best = null;
        for (int c = 0; c < t.childCount; c++)
            if (t.GetChild(c).name == parts[i]) best = Better(best, Walk(t.GetChild(c), parts, i + 1));
        return best;
    }

    static GameObject Better(GameObject a, GameObject b)
    {
        // Keeps a unless a is null, or b is active and a is not. Ties keep the earlier match.
        return a == null || (b != null && b.activeInHierarchy && !a.activeInHierarchy) ? b : a;
    }

    /// <summary>
    /// Lists the active object tree first, then the strings the engine recorded as GUI drawn.
    /// </summary>
    static void PrintScreen()
    {
        foreach (GameObject r in Engine.Roots()) Show(r, r.name);
        foreach (string s in Engine.GuiDrawn) Console.WriteLine(s);
    }

    static void Show(GameObject g, string path)
    {
        // Returning here also skips the children, so an inactive parent hides its whole subtree.
        if (!g.activeSelf) return;
        UILabel l = g.GetComponent<UILabel>();
        // Newlines are escaped so each entry stays on one output line.
        if (l != null && l.enabled) Console.WriteLine(path + ": " + (l.text ?? "").Replace("\n", "\\n"));
        UISprite s = g.GetComponent<UISprite>();
        if (s != null && s.enabled && !string.IsNullOrEmpty(s.spriteName)) Console.WriteLine(path + " [" + s.spriteName + "]");
        UIImageButton b = g.GetComponent<UIImageButton>();
        if (b != null) Console.WriteLine(path + " (button " + (b.enabled ? "enabled)" : "disabled)"));
        UIToggleButton tb = g.GetComponent<UIToggleButton>();
        if (tb != null) Console.WriteLine(path + " (toggle " + (tb.enabled ? "enabled, " : "disabled, ") + (tb.isActive ? "on)" : "off)"));
        UICheckbox c = g.GetComponent<UICheckbox>();
        if (c != null) Console.WriteLine(path + " (checkbox " + (c.isChecked ? "checked)" : "unchecked)"));
        Transform t = g.transform;
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i).gameObject, path + "/" + t.GetChild(i).name);
    }

    /// <summary>
    /// Writes everything to both writers. b is flushed after each string so the echo appears at
    /// once. Character arrays go through the string overload.
    /// </summary>
    sealed class Tee : TextWriter
    {
        readonly TextWriter a, b;
        public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
        public override Encoding Encoding { get { return Encoding.UTF8; } }
        public override void Write(char c) { a.Write(c); if (b != null) b.Write(c); }
        public override void Write(string s) { a.Write(s); if (b != null) { b.Write(s); b.Flush(); } }
        public override void Write(char[] buf, int i, int n) { Write(new string(buf, i, n)); }
    }
}
