using UnityEngine;

/// <summary>
/// Draws a line from this object toward a target body and gives the turn back to the origin body
/// when destroyed. Init must run first; until then, or whenever either body is gone, Update does
/// nothing.
/// </summary>
public class LineEffect : MonoBehaviour
{
    private Vector3 originPos;
    private Vector3 tPos;
    private Body origin;
    private Body target;
    LineRenderer lineRenderer;
    public float width = 1f;
    public float Speed = 10f;
    float dist;
    private float counter;
    // Use this for initialization
    void Start()
    {

    }

    private void OnDestroy()
    {
        if (origin)
        {
            origin.MyTurn = true;
        }
    }

    public void Init(Body _o, Body _t, Transform attachNode = null)
    {
        lineRenderer = GetComponent<LineRenderer>();
        // Point 0 stays where the effect sits at Init; only point 1 moves afterwards.
        lineRenderer.SetPosition(0, transform.position);
        lineRenderer.SetWidth(width, width);
        origin = _o;
        target = _t;
        tPos = target.transform.position;
        tPos.y += 0.5f;
        dist = Vector3.Distance(transform.position, tPos);
    }
    // Update is called once per frame
    void Update()
    {
        if (lineRenderer == null)
        {
            return;
        }
        if (origin == null)
        {
            return;
        }
        if (target == null)
        {
            return;
        }

        counter += .1f / Speed;
        float x = Mathf.Lerp(0, dist, counter);
        Vector3 A = origin.transform.position;
        Vector3 B = tPos;
        // The end point lies dist along the direction from the origin's current position to tPos,
        // so it follows the origin but keeps the length measured at Init.
        Vector3 pointAlongLine = dist * Vector3.Normalize(B - A) + A;
        lineRenderer.SetPosition(1, pointAlongLine);
    }
}
