using UnityEngine;

/// <summary>
/// Holds a list of child transforms assigned in the Inspector.
/// </summary>
public class UIItem3 : MonoBehaviour
{

    public Transform[] ChildTrans;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
