/*
 * A component with empty Start and Update, adding no behaviour.
 */
using UnityEngine;
 
public class InputController : MonoBehaviour {
	void Start ()
	{

	}

	void Update ()
	{

	}
}
