using UnityEngine;

/// <summary>
/// Scrolls the UILabel on its object sideways when its text is wider than the label, so a long
/// line can be read in a narrow box.
/// </summary>
public class ScrollLabel : MonoBehaviour
{
    public float speed = 40f;

    UILabel label;
    Vector3 startPos;
    bool isScroll = false;

    void Awake()
    {
        label = GetComponent<UILabel>();
        startPos = transform.localPosition;
    }

    public void Set(string text)
    {
        if (label == null)
            Awake();
        Stop();
        label.text = text;
        isScroll = label.printedSize.x > label.width;
    }

    public void Stop()
    {
        isScroll = false;
        if (label != null)
            transform.localPosition = startPos;
    }

    void Update()
    {
        if (!isScroll)
            return;

        Vector3 pos = transform.localPosition;
        pos.x -= speed * Time.deltaTime;
        // Once the whole text has passed the left edge it starts again from the right edge.
        if (pos.x < startPos.x - label.printedSize.x)
            pos.x = startPos.x + label.width;
        transform.localPosition = pos;
    }
}
