// Stand-in for the NGUI plug-in: UIEventListener, UIToggle, UIInput (Return submits while selected), UIProgressBar (UISlider,
// UIScrollBar), UITextList and UICamera (the delivery of the player's clicks as Unity messages).
using System.Collections.Generic;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	public object parameter;
	public BoolDelegate onPress;

	protected void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener l = go.GetComponent<UIEventListener>();
		if (l == null) l = go.AddComponent<UIEventListener>();
		return l;
	}
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	static List<UIToggle> sOn = new List<UIToggle>();

	// Toggles of the same non-zero group are exclusive: turning one on turns the others off.
	public int group;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			sOn.RemoveAll(t => t == null || t == this);
			if (value && group != 0)
				foreach (UIToggle t in sOn.ToArray())
					if (t.group == group) t.value = false;
			if (value) sOn.Add(this);
			UIToggle prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}

	protected void OnClick()
	{
		if (enabled && (group == 0 || !mValue)) value = !mValue;
	}
}

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public string defaultText;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = "";
	bool mSelected;

	// Selected by the touch that types into it; while selected, Return submits the text.
	void OnSelect(bool isSelected) { mSelected = isSelected; }

	void Update()
	{
		if (!mSelected || !Input.GetKeyDown(KeyCode.Return)) return;
		UIInput prev = current;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = prev; }
	}

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = "";
			if (mValue == value) return;
			mValue = value;
			UIInput prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = value < 0f ? 0f : value > 1f ? 1f : value;
			if (mValue == v) return;
			mValue = v;
			UIProgressBar prev = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = prev; }
		}
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UIProgressBar { }

public class UITextList : MonoBehaviour
{
	List<string> mLines = new List<string>();
	float mScroll;

	public float scrollValue { get { return mScroll; } set { mScroll = value < 0f ? 0f : value > 1f ? 1f : value; } }

	public void Add(string text) { mLines.Add(text); Show(); }

	public void Clear() { mLines.Clear(); Show(); }

	// The lines are shown in the list's label (its child "Label"), one a line.
	void Show()
	{
		Transform t = transform.Find("Label");
		UILabel label = t == null ? null : t.GetComponent<UILabel>();
		if (label != null) label.text = string.Join("\n", mLines);
	}
}

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	// The touch being delivered; a press starts a new one, and a handler may cancel its click.
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		if (funcName == "OnPress" && obj is bool && (bool)obj) currentTouch = new MouseOrTouch { pressed = go };
		bool click = funcName == "OnClick";
		if (!click || currentTouch.clickNotification != ClickNotification.None)
		{
			if (obj == null) go.SendMessage(funcName);
			else go.SendMessage(funcName, obj);
		}
		if (click) currentTouch = new MouseOrTouch();
	}
}
