/*
 * MonoBehaviour that holds a Main reference; Start and Update are empty.
 */
using UnityEngine;

public class MainLinker : MonoBehaviour
{
    Main main;

	void Start ()
    {
		
	}

    void Update ()
    {
	}
}
