/*
 * Draws a full-screen background texture over the scene at a changing alpha, moving it toward a
 * target on each OnGUI call. FadeIn lowers the alpha toward 0 and FadeOut raises it toward 1; the
 * parameterless FadeOut also picks a random tip key. Each frame's step spreads the total alpha
 * distance over the duration, using unscaled time so a zero time scale does not stall it. When the
 * loaded background is named "3", loading text, a tip title and the localized tip are drawn on top
 * in a 480 by 800 layout.
 */
using UnityEngine;

public class SceneFade : MonoBehaviour
{
	public Texture2D fadeTexture;

	private float currentDuration;
	private float targetAlpha;
	private float alphaDifference;
	private Texture2D dummyTex;

	public Font font;
	
	protected float startAlpha = 1.0f;
	protected float fadeDuration = 1.0f;
	
	public float StartAlpha {
		get { return startAlpha; }
		set { startAlpha = value; }
	}
	
	public float FadeDuration {
		get { return fadeDuration; }
		set { fadeDuration = value; }
	}
	
	public int guiDepth = -1000;
	private float currentAlpha = 1.0f;
	private int fadeDirection = -1;
	private GUIStyle backgroundStyle = new GUIStyle();
	private string _innerText1	= "Loading";
	private string _innerText2 	= "Tip";

	private int fontSizeTitle	= 20;
	private int fontSizeText	= 17;
	
	private string szRandomID	= string.Empty;
	private Color alphaColor	= new Color (0.74509805f, 0.74509805f, 0.74509805f, 1);
	
	/// <summary>
	/// Loads the stage's background and starts fully opaque with direction 1; since targetAlpha
	/// starts at 0, no fade runs until FadeIn or FadeOut sets a target.
	/// </summary>
	public void Start()
	{
		// A 1x1 texture used as label content; the visible image comes from backgroundStyle.
		dummyTex = new Texture2D(1, 1);
		dummyTex.SetPixel(0, 0, Color.clear);

		FadeBgTextureSetting(Managers.I.Stage.BGImg);
		backgroundStyle.normal.background = fadeTexture;
		
		fadeDirection = 1;
		currentAlpha = 1.0f;
	}
	
	/// <summary>
	/// Sets the starting alpha, then fades toward 1 over fadeDuration.
	/// </summary>
	public void DetailEnd( float alpha, float duration )
	{
		startAlpha = alpha;
		currentAlpha = startAlpha;

		FadeOut();
	}
	
	public void DetailStart( float alpha, float duration )
	{
		startAlpha = alpha;
		currentAlpha = startAlpha;
		
		FadeIn();
	}
	
	public void FadeIn()
	{
		FadeIn( fadeDuration, 0.0f );
	}
	
	public void FadeIn( float duration )
	{
		FadeIn( duration, 0.0f );
	}
	
	/// <summary>
	/// alphaDifference is the distance to cover, clamped to 0..1; for example, fading from 1 to 0
	/// gives 1, so with duration 2 the alpha drops by 0.5 per second.
	/// </summary>
	public void FadeIn( float duration, float to )
	{
		currentDuration = duration;
		targetAlpha = to;
		alphaDifference = Mathf.Clamp01(currentAlpha - targetAlpha);
		fadeDirection = -1;
	}
	
	public void FadeOut()
	{
		// The integer overload of Random.Range excludes the upper bound, so the key ranges from
		// Tip_0 to Tip_18.
		int random = Random.Range(0, 19);
		szRandomID = "Tip_" + random;
		
		FadeOut( fadeDuration, 1.0f );
	}
	
	public void FadeOut( float duration )
	{
		FadeOut( duration, 1.0f );
	}
	
	public void FadeOut( float duration, float to )
	{
		currentDuration = duration;
		targetAlpha = to;
		alphaDifference = Mathf.Clamp01(targetAlpha - currentAlpha);
		fadeDirection = 1;
	}
	
	public void FadeBgTextureSetting(string s)
	{
		// Resources.Load returns null when no texture exists at Texture/Bg/ plus s, and setting
		// the name then throws.
		fadeTexture = Resources.Load("Texture/Bg/" + s, typeof(Texture2D)) as Texture2D;
		fadeTexture.name = s;
		
		backgroundStyle.normal.background = fadeTexture;
	}
	
	public void OnGUI()
	{
		// Steps only while the alpha is still short of the target in the current direction.
		if ((fadeDirection == -1 && currentAlpha > targetAlpha) || (fadeDirection == 1 && currentAlpha < targetAlpha))
		{
			// Step = direction × distance × (frame time / duration), then clamped to 0..1.
			currentAlpha += fadeDirection * alphaDifference * (Time.unscaledDeltaTime / currentDuration);
			currentAlpha = Mathf.Clamp01(currentAlpha);
		}

		// Nothing is drawn once the alpha reaches 0.
		if (currentAlpha > 0.0f)
		{
			alphaColor.a = currentAlpha;
			GUI.color = alphaColor;
			GUI.depth = guiDepth;
			
			// The rect extends one pixel past each screen edge.
			GUI.Label(new Rect(-1,-1,Screen.width + 1,Screen.height + 1), dummyTex, backgroundStyle);

			if(fadeTexture.name.Equals("3"))
			{
				// Scales the GUI so the coordinates below are in a 480 by 800 layout whatever the
				// screen size.
				GUI.matrix = Matrix4x4.TRS( Vector3.zero, Quaternion.identity, new Vector3(Screen.width / 480.0f, Screen.height / 800.0f, 1.0f) );

				GUI.skin.label.fontStyle 		= FontStyle.Bold;	
				GUI.skin.label.font 			= font;
				GUI.skin.label.fontSize 		= fontSizeTitle;
				GUI.skin.label.alignment 		= TextAnchor.MiddleCenter;
				GUI.contentColor 				= Color.white;
				
				GUI.Label(new Rect(360, 30, 100, 100),_innerText1);
				
				GUI.contentColor 				= Color.yellow;	
				GUI.Label(new Rect(0, 800 / 2 - 140, 480, 100), _innerText2);
				
				GUI.skin.label.fontStyle 		= FontStyle.Bold;	
				GUI.skin.label.fontSize 		= fontSizeText;
				GUI.contentColor 				= Color.white;
				// Shows the localized text for the tip key picked by the last parameterless
				// FadeOut.
				GUI.Label(new Rect(0, 800 / 2 - 100, 480, 100), LangData.Get(szRandomID));
			}
		}
	}	
}
