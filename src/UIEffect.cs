using UnityEngine;

/// <summary>
/// Empty behaviour with no state or per-frame work of its own.
/// </summary>
public class UIEffect : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
