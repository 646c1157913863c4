using UnityEngine;
 
/// <summary>
/// Fades a mesh between transparent and opaque, then restores its shared material and removes
/// itself.
/// </summary>
public class FadeAnimation : MonoBehaviour {
	public bool fadeOut;
	public float duration = 0.3f;

	private float animationTime;
	private float initialValue;
	private float targetValue;
	private bool disableObjectAfterAnimation;
	private bool disableRendererAfterAnimation;
	private MeshRenderer objectRenderer;
	private Color color;
	private Material originalMaterial;
	
	void Start ()
	{
		if (fadeOut == true) {
			initialValue = 1;
			targetValue = 0;
			
			MeshCollider meshCollider = GetComponent<MeshCollider>();
			if (meshCollider != null) {
				// Fading parts cannot be hit by raycasts while they disappear.
				meshCollider.enabled = false;
			}
		}
		else {
			initialValue = 0;
			targetValue = 1;
		}

		animationTime = 0;
		
		objectRenderer = GetComponent<MeshRenderer>();
		
		if (objectRenderer.sharedMaterial == null) {
			// Nothing to fade without a material, so the component removes itself.
			Destroy(this);
			return;
		}
		
		if (objectRenderer.sharedMaterial.shader == AnatomyObject.ColorShader) {
			color = objectRenderer.sharedMaterial.GetColor("_Color");
			color.a = initialValue;
		}
		else if (objectRenderer.sharedMaterial.shader == AnatomyObject.TransparentShader) {
			color = objectRenderer.sharedMaterial.GetColor("_Color");
		}
		else {
			color = Color.white;
			color.a = initialValue;
		}
		
		// A partly transparent start resumes from its current alpha, e.g. alpha 0.3 fading out
		// starts at animationTime 0.7.
		if ((color.a > 0) && (color.a < 1)) {
			animationTime = color.a;
			
			if (fadeOut == true) {
				animationTime = 1 - color.a;
			}
		}
		
		// A fade that replaced a running one keeps the material that one is to restore.
		if (originalMaterial == null) {
			originalMaterial = objectRenderer.sharedMaterial;
		}
		// Swaps in a per-object transparent copy; the shared material is restored when done.
		objectRenderer.material.shader = AnatomyObject.TransparentShader;
		objectRenderer.material.color = color;
	}
	
	void Update ()
	{
		if (animationTime < 1) {
			animationTime += Time.deltaTime * (1 / duration);
			color.a = Mathf.SmoothStep(initialValue, targetValue, animationTime);
			objectRenderer.material.color = color;
		}
		else {
			if (fadeOut == true) {
				if (disableObjectAfterAnimation == true) {
					transform.gameObject.SetActive(false);
				}
				else if (disableRendererAfterAnimation == true) {
					objectRenderer.enabled = false;
				}
			}
			else {
				// Do not do this when fading out, because we don't need this material anymore after that
				// Also, when a group contains many objects, it may crash because of the large amount of low-light animations
				if (objectRenderer.material.GetTexture("_BumpMap") != null) {
					// Only objects that have a specular map need this light animation
					transform.gameObject.AddComponent<LightAnimation>();
				}
			}
			
			// Restoring the shared material discards the temporary instance, which is destroyed.
			Material instance = objectRenderer.material;
			objectRenderer.sharedMaterial = originalMaterial;
			if (instance != originalMaterial) {
				Destroy(instance);
			}

			if (fadeOut == false) {
				MeshCollider meshCollider = GetComponent<MeshCollider>();
				if (meshCollider != null) {
					meshCollider.enabled = true;
				}
			}

			Destroy(this);
		}
	}

	public static void FadeObject (Transform objectTransform, bool fadeOut)
	{
		FadeObject(objectTransform, fadeOut, false, false);
	}
	
	public static void FadeObject (Transform objectTransform, bool fadeOut,
	                               bool disableObjectAfterAnimation, bool disableRendererAfterAnimation)
	{
		FadeAnimation existingAnimation = objectTransform.GetComponent<FadeAnimation>();
		if (existingAnimation != null) {
			// An existing animation of the same object already exists.
			// Delete it immediately before starting this one
			Destroy(existingAnimation);
		}

		FadeAnimation animation = objectTransform.gameObject.AddComponent<FadeAnimation>();
		if (existingAnimation != null) {
			animation.originalMaterial = existingAnimation.originalMaterial;
		}
		animation.fadeOut = fadeOut;
		animation.disableObjectAfterAnimation = disableObjectAfterAnimation;
		animation.disableRendererAfterAnimation = disableRendererAfterAnimation;
	}
}
