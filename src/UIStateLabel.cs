/*
 * Plays a pop-in effect on a label: Setup sets the text and colour and starts the label
 * transparent and enlarged, and Update eases it toward the target colour and normal size.
 */
using UnityEngine;

public class UIStateLabel : MonoBehaviour {
	
	UILabel pLabel;
	
	Color pColor = Color.white;
	
	Color pEndColor = Color.white;
	
	Vector3 pScale = new Vector3(1.4f, 1.4f, 1.4f);
	
	Vector3 pEndScale = Vector3.one;

	Color TempColor;
	
	bool Isstart = true;
	
	bool IsStartScale = true;
	
	// Use this for initialization
	void Start () { 
		
	}
	
	public string Setup(string sz, EUtil.MessageType dType)
	{
		if(pLabel == null)
		{
			pLabel = gameObject.GetComponent<UILabel>();
		}
		pLabel.text = sz;
		
		TempColor = CFunc.SetTextColor(EUtil.TextColorType.Yellow);
		// The target alpha is 200/255, about 0.78, while the label starts at alpha 0 and 1.4
		// scale.
		TempColor.a = 200f/255f;
		
		pLabel.color = TempColor;
		pEndColor = pLabel.color;
		
		
		pColor = pLabel.color;
		pColor.a = 0f;
		pLabel.color = pColor;
		Isstart = true;
		
		pLabel.transform.localScale = pScale;
		IsStartScale = true;
		
		
		return pLabel.text;
	}
	
	// Update is called once per frame
	void Update () {
		if(Isstart && pLabel)
		{
			if(pLabel.color.a < 1f)
			{
				// Each frame covers a fraction unscaledDeltaTime*8 of the remaining gap, about
				// 0.13 at 60 fps, so the fade still runs when the time scale is 0.
				pLabel.color = Color.Lerp(pLabel.color, pEndColor, Time.unscaledDeltaTime * 8f);
			}
			
			if(pLabel.color.a >= 1f)
			{
				Isstart = false;
			}
		}
		
		if(IsStartScale && pLabel)
		{
			if(pLabel.transform.localScale.x > 1f)
			{
				// Scale eases faster, covering about 0.23 of the gap per frame at 60 fps.
				pLabel.transform.localScale = Vector3.Lerp(pLabel.transform.localScale, pEndScale, Time.unscaledDeltaTime * 14f);
			}
		
			if(pLabel.transform.localScale.x <= 1f)
			{
				IsStartScale = false;
			}
		}
	}
}
