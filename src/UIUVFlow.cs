using UnityEngine;

public class UIUVFlow : MonoBehaviour
{
	public float speed = 0.5f;
	UITexture sp;
	float fx = 0;
	// Use this for initialization
	void Start ()
	{
		sp = GetComponent<UITexture>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if ( sp )
		{
			// The texture scrolls horizontally and wraps at an offset of 0.1. At speed 0.5 it
			// wraps every 0.2 s.
			sp.uvRect = new Rect( fx, 0, 1, 1 );
			fx += ( speed * Time.deltaTime );
			if ( fx >= 0.1f )
				fx = 0;
		}
	}
}
