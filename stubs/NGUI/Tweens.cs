// Stand-in for NGUI 2.x tweens: UITweener, TweenPosition, TweenAlpha.
using UnityEngine;

// Plays while enabled, from the current factor toward 1 (forward) or 0 (reverse); at the end it
// reports to onFinished and eventReceiver.callWhenFinished, then disables itself unless a
// handler restarted it.
public abstract class UITweener : MonoBehaviour
{
    public delegate void OnFinished(UITweener tween);
    public OnFinished onFinished;
    public GameObject eventReceiver;
    public string callWhenFinished;
    public float duration = 1f;
    float factor;
    bool forward = true;

    void Update()
    {
        factor += (duration > 0f ? 1f / duration : 1000f) * (forward ? 1f : -1f) * Time.deltaTime;
        if (forward ? factor < 1f : factor > 0f) { OnUpdate(factor); return; }
        factor = Mathf.Clamp01(factor);
        OnUpdate(factor);
        if (onFinished != null) onFinished(this);
        if (eventReceiver != null) eventReceiver.SendMessage(callWhenFinished, this);
        if (forward ? factor >= 1f : factor <= 0f) enabled = false;
    }

    public void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    public void Reset()
    {
        factor = forward ? 0f : 1f;
        OnUpdate(factor);
    }

    protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float f)
    {
        transform.localPosition = from * (1f - f) + to * f;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    protected override void OnUpdate(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.alpha = from + (to - from) * f;
    }
}

