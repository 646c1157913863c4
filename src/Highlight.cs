/*
 * Sets a per-object outline width each frame: 0.0012 times the camera distance, capped at 0.0012
 * (reached at distance 1), divided by the x scale and multiplied by outlineMultiplier.
 */
using UnityEngine;
 
public class Highlight : MonoBehaviour {
	public float outlineMultiplier = 1;
	
	private MeshRenderer meshRenderer;
	
	void Start ()
	{
		meshRenderer = transform.GetComponent<MeshRenderer>();
		SetOutlineWidth();
	}

	void Update ()
	{
		SetOutlineWidth();
	}

	private void SetOutlineWidth ()
	{
		float distance = Vector3.Distance(CameraController.controller.transform.position, transform.position);
		float width = 0.0012f * distance;

		if (width > 0.0012f) {
			width = 0.0012f;
		}

		meshRenderer.material.SetFloat("_OutlineWidth", (width / transform.localScale.x) * outlineMultiplier);
	}
}
