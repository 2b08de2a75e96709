/*
 * Acts as one pooled row of UIDynamicScrollView that watches its own visibility while the list
 * scrolls. When its background sprite leaves the panel's clip area, it disables its collider and
 * starts the scroll view's ItemIsInvisible coroutine, so the row can be rebound to other data.
 */
using UnityEngine;

public class UIDynamicScrollItem : MonoBehaviour {
	public UILabel label;
	public UISprite backgroundSprite;
    public UIPanel panel;

    public Color spriteColor = new Color();
    public Color spritePressedColor = new Color();

    public UIDynamicScrollView ScrollView;

    [HideInInspector]
    public int itemNumber; // The Item number of the pool.
    [HideInInspector]
    public int itemDataIndex; // The Index of the item in the data.

    private bool isVisible = true;
    private BoxCollider thisCollider;

	// Use this for initialization
	void Start () 
    {
		thisCollider = GetComponent<BoxCollider>();
        transform.localScale = new Vector3(1, 1 , 1);
	}
	
	void Update () 
    {
        // Visibility is rechecked only while the scroll view has nonzero vertical momentum.
        if (Mathf.Abs(ScrollView.draggablePanel.currentMomentum.y) > 0)
        {
            CheckVisibilty();    
        }
	}

    public bool  verifyVisibility()
    {
        return (panel.IsVisible(label));
    }

    void OnDrag(Vector2 delta)
    {
        backgroundSprite.color = spriteColor;
    }
    
    void CheckVisibilty()
    {
        bool tempVisibility = panel.IsVisible(backgroundSprite);
        // It acts only when visibility changes, so the coroutine starts once per exit rather than
        // every frame.
        if (tempVisibility != isVisible)
        {
            isVisible = tempVisibility;
            thisCollider.enabled = isVisible;
            if (!isVisible)
            {
                StartCoroutine(ScrollView.ItemIsInvisible(itemNumber));
            }
        }      
    }
}
