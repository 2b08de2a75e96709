// Stand-in for the NGUI plug-in: UIButtonColor and UIButton. A click arrives as the OnClick message
// (UICamera.Notify); an enabled button then runs its onClick delegates with UIButton.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	protected State mState = State.Normal;

	public virtual void SetState(State state, bool instant) { mState = state; }
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	bool mIsEnabled = true;
	string mNormalSprite;
	string mHoverSprite;
	string mPressedSprite;
	string mDisabledSprite;

	// A button clicks when both the component and its isEnabled flag are on.
	public bool isEnabled
	{
		get { return enabled && mIsEnabled; }
		set { mIsEnabled = value; SetState(value ? State.Normal : State.Disabled, true); }
	}

	public string normalSprite { get { return mNormalSprite; } set { mNormalSprite = value; if (mState == State.Normal) ShowSprite(value); } }
	public string hoverSprite { get { return mHoverSprite; } set { mHoverSprite = value; if (mState == State.Hover) ShowSprite(value); } }
	public string pressedSprite { get { return mPressedSprite; } set { mPressedSprite = value; if (mState == State.Pressed) ShowSprite(value); } }
	public string disabledSprite { get { return mDisabledSprite; } set { mDisabledSprite = value; if (mState == State.Disabled) ShowSprite(value); } }

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		ShowSprite(state == State.Normal ? mNormalSprite : state == State.Hover ? mHoverSprite : state == State.Pressed ? mPressedSprite : mDisabledSprite);
	}

	// The button's own sprite shows the sprite named for its state (when one is named).
	void ShowSprite(string sprite)
	{
		if (string.IsNullOrEmpty(sprite)) return;
		UISprite sp = GetComponent<UISprite>();
		if (sp != null) sp.spriteName = sprite;
	}

	protected void OnClick()
	{
		if (!isEnabled) return;
		UIButton prev = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = prev; }
	}
}
