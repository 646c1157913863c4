/*
 * Raises a material instance's _Specular value from 0 to 0.2 over 0.4 seconds with SmoothStep,
 * then puts the renderer's shared material back and removes itself, so the finished object shows
 * its original material again.
 */
using UnityEngine;

public class LightAnimation : MonoBehaviour {
	private MeshRenderer objectRenderer;
	private Material originalMaterial;
	private float startTime;
	private float animationTime;
	private float initialValue;
	private float targetValue;
	private float duration = 0.4f;
	
	void Start ()
	{
		objectRenderer = transform.GetComponent<MeshRenderer>();
		originalMaterial = objectRenderer.sharedMaterial;

		objectRenderer.material.SetFloat("_Specular", 0);
		
		initialValue = 0;
		targetValue = 0.2f;
	}

	void Update ()
	{
		if (animationTime < 1) {
			animationTime += Time.deltaTime * (1 / duration);
			float newValue = Mathf.SmoothStep(initialValue, targetValue, animationTime);
			objectRenderer.material.SetFloat("_Specular", newValue);
		}
		else {
			objectRenderer.sharedMaterial = originalMaterial;
			Destroy(this);
		}
	}
}
