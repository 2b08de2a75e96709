/*
 * Component exposing one Transform field, village_night; its Start and Update are empty.
 */
using UnityEngine;

public class village_01 : MonoBehaviour
{
	public Transform village_night;

	void Start ()
	{
	}

	void Update ()
	{

	}
}
