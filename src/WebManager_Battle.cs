using UnityEngine;

public partial class WebManager : MonoBehaviour
{

}
