// Stand-in for NGUI's input controls (UIButton, UIToggle, UIInput, UIEventListener, UIEventTrigger, UISlider, UIScrollView): state and events work.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    protected State mState = State.Normal;

    public virtual void SetState(State state, bool instant)
    {
        // This only records the state; NGUI's UIButtonColor also tweens the widget's colour to the
        // colour of that state.
        mState = state;
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite, hoverSprite, pressedSprite, disabledSprite;
    bool mEnabled = true;

    public bool isEnabled
    {
        // This reads a private flag; NGUI's button goes by its collider instead, and its setter
        // turns that collider on or off.
        get { return enabled && mEnabled; }
        set
        {
            mEnabled = value;
            SetState(value ? State.Normal : State.Disabled, true);
        }
    }

    // Shows the state's sprite on the button's sprite.
    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        string name = state == State.Disabled ? disabledSprite : state == State.Pressed ? pressedSprite : state == State.Hover ? hoverSprite : normalSprite;
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(name)) sprite.spriteName = name;
    }

    void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIToggle : MonoBehaviour
{
    static List<UIToggle> s_list = new List<UIToggle>();

    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mIsActive;

    // Turning one toggle of a group on turns the others off.
    public bool value
    {
        get { return mIsActive; }
        set
        {
            if (mIsActive == value) return;
            mIsActive = value;
            if (value && group != 0)
                foreach (UIToggle t in s_list.ToArray())
                    if (t != this && t.group == group) t.value = false;
            EventDelegate.Execute(onChange);
        }
    }

    void OnEnable() { s_list.Add(this); }
    void OnDisable() { s_list.Remove(this); }

    void OnClick()
    {
        if (enabled && (group == 0 || !mIsActive)) value = !mIsActive;
    }
}

public class UIInput : MonoBehaviour
{
    public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public delegate char OnValidate(string text, int charIndex, char addedChar);

    public UILabel label;
    public string defaultText = "";
    public KeyboardType keyboardType = KeyboardType.Default;
    public OnValidate onValidate;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            if (label != null) label.text = value.Length > 0 ? value : defaultText;
            EventDelegate.Execute(onChange);
        }
    }

    // Typed text: each character passes onValidate (0 drops it).
    public void Insert(string text)
    {
        string s = mValue;
        foreach (char c in text)
        {
            char v = onValidate != null ? onValidate(s, s.Length, c) : c;
            if (v != 0) s += v;
        }
        value = s;
    }

    public void Submit() { EventDelegate.Execute(onSubmit); }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    public static UIEventListener Get(GameObject go)
    {
        return go.AddMissingComponent<UIEventListener>();
    }

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }
}

public class UIEventTrigger : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onRelease = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();

    void OnClick() { EventDelegate.Execute(onClick); }
    void OnPress(bool pressed) { EventDelegate.Execute(pressed ? onPress : onRelease); }
    void OnDrag(Vector2 delta) { EventDelegate.Execute(onDrag); }
}

public class UISlider : MonoBehaviour
{
    public UIWidget foregroundWidget;
    float mValue;

    public Transform cachedTransform { get { return transform; } }

    public float value
    {
        get { return mValue; }
        // This only stores the clamped value; NGUI's slider also resizes its foreground and runs
        // onChange.
        set { mValue = Mathf.Clamp01(value); }
    }
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    bool mCalculatedBounds;
    Vector2 mDragAmount;

    public UIPanel panel { get { return GetComponent<UIPanel>(); } }

    public void InvalidateBounds() { mCalculatedBounds = false; }

    // Scroll position as 0..1 of the content on each axis.
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        mCalculatedBounds = true;
        // This only records the amount; NGUI's scroll view also moves the panel's content to that
        // position.
        mDragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
    }
}

public class UIDragScrollView : MonoBehaviour
{
}
