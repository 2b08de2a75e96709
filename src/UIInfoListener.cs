/*
 * Shows a tooltip while the object is held down. Start adds a 55 by 55 collider so press events
 * arrive. Pressing builds an info box from the shared prefab showing the name text, and releasing
 * destroys it.
 */
using UnityEngine;

public class UIInfoListener : MonoBehaviour
{
    public string name = string.Empty;
    GameObject infobox = null;

    public enum Pos
    {
        Center = 0,
        Left = 1,
        Right = 2
    }

    public Pos pos = Pos.Center;

	// Use this for initialization
    void Start()
    {
        BoxCollider col = gameObject.AddComponent<BoxCollider>();
        col.size = new Vector3(55, 55, 1);
    }

	// Update is called once per frame
	void Update () 
    {
	}

    public void OnPress(bool isDown)
    {
        if (isDown)
        {
            CreateInfoBox();
        }
        else
        {
            GameObject.Destroy(infobox);
        }
    }

    void CreateInfoBox()
    {
        infobox = GameObject.Instantiate(CFunc.GetInfoBoxPrefab(), Vector3.zero, Quaternion.identity) as GameObject;
        infobox.transform.parent = transform;
        infobox.transform.localScale = Vector3.one;

        UILabel uiLable = infobox.transform.FindChild("Label").GetComponent<UILabel>();
        uiLable.text = name;

        // The background is sized to the label width plus 30 units of padding.
        int width = uiLable.width + 30;

        UISprite uiBack = infobox.transform.FindChild("Back").GetComponent<UISprite>();
        uiBack.width = width;


        Vector3 v = new Vector3(0, 45, 0);

        infobox.transform.localPosition = v;

        // Left and Right shift the box by half its width minus 15. For example, width 130 gives 65
        // - 15 = 50, so Left moves it by +50 and Right by -50. width / 2 is integer division, so
        // an odd width rounds down.
        float posValue = 0.0f;
        if (pos == Pos.Left)
        {
            posValue += ((width / 2) - 15);
        }
        else if (pos == Pos.Right)
        {
            posValue -= (width / 2) - 15;
        }
        uiBack.transform.localPosition = new Vector3(posValue, 0.0f, 0);
        uiLable.transform.localPosition = new Vector3(posValue, 0.0f, 0);
    }
}
