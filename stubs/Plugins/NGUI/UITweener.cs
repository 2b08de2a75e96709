// Stand-in for the NGUI plug-in: UITweener and TweenPosition/Scale/Alpha/Color/Rotation. A tween
// does not animate: starting it puts the target at the end value (reverse: the start value), and at
// its next Update it finishes (Once), running onFinished and eventReceiver's callWhenFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	// mSet: from/to were given (by Begin or the caller); a blank tween keeps its target as it is.
	protected bool mSet;
	bool mForward = true;

	protected abstract void Capture();
	protected abstract void Sample(bool atEnd);

	protected void Awake() { if (!mSet) { Capture(); mSet = true; } }

	protected void Update()
	{
		Sample(mForward);
		if (style != Style.Once) return;
		enabled = false;
		EventDelegate.Execute(onFinished);
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished);
	}

	public void PlayForward() { Play(true); }

	public void PlayReverse() { Play(false); }

	public void Toggle() { Play(!mForward); }

	void Play(bool forward)
	{
		mForward = forward;
		Sample(forward);
		enabled = true;
	}

	public void ResetToBeginning() { Sample(!mForward); }

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if ((Object)comp == null) comp = go.AddComponent<T>();
		comp.mSet = true;
		comp.duration = duration;
		return comp;
	}
}

// The tweens whose from/to are of the same kind as the value they move.
public abstract class UITweener<V> : UITweener
{
	V mFrom, mTo;

	public V from { get { return mFrom; } set { mFrom = value; mSet = true; } }
	public V to { get { return mTo; } set { mTo = value; mSet = true; } }
	public abstract V value { get; set; }

	protected override void Capture() { mFrom = mTo = value; }
	protected override void Sample(bool atEnd) { value = atEnd ? mTo : mFrom; }

	protected static T Begin<T>(GameObject go, float duration, V end) where T : UITweener<V>
	{
		T t = Begin<T>(go, duration);
		t.from = t.value;
		t.to = end;
		t.PlayForward();
		return t;
	}
}

public class TweenPosition : UITweener<Vector3>
{
	public override Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) { return Begin<TweenPosition>(go, duration, pos); }
}

public class TweenScale : UITweener<Vector3>
{
	public override Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale) { return Begin<TweenScale>(go, duration, scale); }
}

public class TweenRotation : UITweener
{
	Vector3 mFrom, mTo;

	public Vector3 from { get { return mFrom; } set { mFrom = value; mSet = true; } }
	public Vector3 to { get { return mTo; } set { mTo = value; mSet = true; } }
	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void Capture() { mFrom = mTo = value.eulerAngles; }
	protected override void Sample(bool atEnd) { value = Quaternion.Euler(atEnd ? mTo : mFrom); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation t = Begin<TweenRotation>(go, duration);
		t.from = t.value.eulerAngles;
		t.to = rot.eulerAngles;
		t.PlayForward();
		return t;
	}
}

public class TweenAlpha : UITweener<float>
{
	float mAlpha = 1f;

	// The alpha of the object's widget or panel; without one the tween keeps the value itself.
	public override float value
	{
		get { UIRect r = UITweenTarget.Find<UIRect>(gameObject); return r != null ? r.alpha : mAlpha; }
		set { mAlpha = value; UIRect r = UITweenTarget.Find<UIRect>(gameObject); if (r != null) r.alpha = value; }
	}

	// The delay is not kept: the tween arrives at once anyway.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0f) { return Begin<TweenAlpha>(go, duration, alpha); }
}

public class TweenColor : UITweener<Color>
{
	Color mColor = Color.white;

	public override Color value
	{
		get { UIWidget w = UITweenTarget.Find<UIWidget>(gameObject); return w != null ? w.color : mColor; }
		set { mColor = value; UIWidget w = UITweenTarget.Find<UIWidget>(gameObject); if (w != null) w.color = value; }
	}

	public static TweenColor Begin(GameObject go, float duration, Color color) { return Begin<TweenColor>(go, duration, color); }
}

static class UITweenTarget
{
	// The object's component of that kind if it has one; never makes a blank one.
	public static T Find<T>(GameObject go) where T : Component
	{
		foreach (T c in go.GetComponents<T>()) if (c != null) return c;
		return null;
	}
}
