using UnityEngine;

/// <summary>
/// Counts turns through SetTurn and destroys its object once iTurn reaches iTotalTurn.
/// </summary>
public class DeleteTurn : MonoBehaviour
{
    public int iTurn;
    public int iTotalTurn;
    // Use this for initialization
    void Start()
    {
    }

    public void SetTurn()
    {
        iTurn++;
    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so an iTotalTurn of 0 or less destroys on the first Update.
        if (iTurn >= iTotalTurn)
        {
            Destroy(gameObject);
        }
    }
}
