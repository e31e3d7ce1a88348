// Stand-in for NGUI 2.x buttons: UIButton, UIImageButton, UIToggleButton, UICheckbox, UIButtonSound, UIButtonMessage, NGUITools.
using UnityEngine;

public class UIButton : MonoBehaviour { }

public class UIButtonSound : MonoBehaviour { }

// `enabled` is the clickable flag the game reads back in its click handlers.
public class UIImageButton : MonoBehaviour
{
    public void SetEnabled(bool on) { enabled = on; }
}

// SetActive is the on/off look: the target sprite (else the sprite on this object) shows "on" or "off".
public class UIToggleButton : MonoBehaviour
{
    public UISprite target;
    public bool isActive;

    public void SetEnabled(bool on) { enabled = on; }

    public void SetActive(bool on)
    {
        isActive = on;
        UISprite s = target != null ? target : GetComponent<UISprite>();
        if (s != null) s.spriteName = on ? "on" : "off";
    }
}

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);
    public OnStateChange onStateChange;
    bool checkedState;

    public bool isChecked
    {
        get { return checkedState; }
        set
        {
            if (checkedState == value) return;
            checkedState = value;
            if (onStateChange != null) onStateChange(value);
        }
    }

    void OnClick() { if (enabled) isChecked = !isChecked; }
}

public class UIButtonMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnClick() { if (enabled) target.SendMessage(functionName, gameObject); }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }
}
