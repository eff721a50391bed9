using UnityEngine;

/// <summary>
/// Empty component attached to the piece prefabs; all movement and grid logic lives in Main and
/// MainV2.
/// </summary>
public class Piece : MonoBehaviour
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
