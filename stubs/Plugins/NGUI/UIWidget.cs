// Stand-in for the NGUI plug-in: the widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture,
// UILabel) and UIPanel, UIRoot, UIAnchor. Nothing is drawn; each keeps the values the callers set.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	float mAlpha = 1f;

	public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }
}

public class UIWidget : UIRect
{
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	Color mColor = Color.white;
	int mDepth;
	int mWidth = 100;
	int mHeight = 100;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = value; } }
	public int height { get { return mHeight; } set { mHeight = value; } }

	// Sizes come from the sprite or texture, which are not loaded here: the size stays as it is.
	public void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
	float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = value < 0f ? 0f : value > 1f ? 1f : value; } }
}

public class UISprite : UIBasicSprite
{
	string mSpriteName = "";

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
	Texture mTexture;
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }
}

public class UILabel : UIWidget
{
	string mText = "";
	int mFontSize = 16;

	public Color gradientTop = Color.white;
	public Color gradientBottom = Color.white;
	public Color effectColor = Color.black;

	public string text { get { return mText; } set { mText = value ?? ""; } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

	// No font is measured: the text is as wide as the widget and one font size high per line.
	public Vector2 printedSize
	{
		get
		{
			int lines = mText.Length == 0 ? 0 : mText.Split('\n').Length;
			return new Vector2(width, lines * mFontSize);
		}
	}
}

public class UIPanel : UIRect
{
	public int depth;

	Vector4 mClip;

	public Vector4 baseClipRegion { get { return mClip; } set { mClip = value; } }

	public void Refresh() { }

	// Nothing is clipped: a widget is visible when it is active.
	public bool IsVisible(UIWidget w) { return w != null && w.gameObject.activeInHierarchy; }

	public void SetRect(float x, float y, float width, float height) { mClip = new Vector4(x, y, width, height); }

	public Vector2 GetViewSize() { return new Vector2(mClip.z, mClip.w); }
}

public class UIRoot : MonoBehaviour
{
	public bool shrinkPortraitUI;
	public int manualHeight;
	public int minimumHeight;
	public int maximumHeight;
}

public class UIAnchor : MonoBehaviour { }
