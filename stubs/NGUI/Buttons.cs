// Stand-in for NGUI 2.x buttons: UIButton, UIImageButton, UIToggleButton, UICheckbox, UIButtonSound, UIButtonMessage, NGUITools.
using UnityEngine;

public class UIButton : MonoBehaviour { }

public class UIButtonSound : MonoBehaviour { }

// `enabled` is the clickable flag the game reads back in its click handlers.
public class UIImageButton : MonoBehaviour
{
    public UISprite target;
    public string normalSprite, hoverSprite, pressedSprite, disabledSprite;

    public void SetEnabled(bool on)
    {
        enabled = on;
        string s = on ? normalSprite : disabledSprite;
        if (target != null && !string.IsNullOrEmpty(s)) target.spriteName = s;
    }
}

// SetActive is the on/off look: the target sprite (else the sprite on this object) shows activeSprite or inactiveSprite.
public class UIToggleButton : MonoBehaviour
{
    public UISprite target;
    public string activeSprite = "on", inactiveSprite = "off";
    public bool isActive;

    public void SetEnabled(bool on) { enabled = on; }

    public void SetActive(bool on)
    {
        isActive = on;
        UISprite s = target != null ? target : GetComponent<UISprite>();
        if (s != null) s.spriteName = on ? activeSprite : inactiveSprite;
    }
}

public class UICheckbox : MonoBehaviour
{
    public delegate void OnStateChange(bool state);
    public OnStateChange onStateChange;
    public bool checkedState;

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

    void OnClick()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        (target != null ? target : gameObject).SendMessage(functionName, gameObject);
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }
}
