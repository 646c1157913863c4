using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Mesh/Combine Children")]
public class MeshCombine : MonoBehaviour
{
    public string combinedMeshName = "Combined Mesh";

    /// <summary>
    /// When true, meshes will be combined on game start
    /// </summary>
    public bool combineOnStart = true;

    /// <summary>
    /// When true, a mesh collider is added to the combined object
    /// </summary>
    public bool addMeshCollider;

    /// <summary>
    /// Number of frames to wait before combining, to let other combines finish first.
    /// </summary>
    public int frameToWait;

    public bool castShadow;

    /// <summary>
    /// Current shadow receiving status
    /// </summary>
    public bool receiveShadow;

    /// <summary>
    /// When true, the source objects are destroyed after combining
    /// </summary>
    public bool destroyAfterOptimized;

    public bool keepLayer = true;

    /// <summary>
    /// Current triangle strip generation
    /// </summary>
    public bool generateTriangleStrips;

	void Start()
	{
        // With combineOnStart false, nothing is combined until Combine is called.
        if(combineOnStart && frameToWait == 0)
        {
            Combine();
        }
        else if(combineOnStart)
        {
            StartCoroutine(CombineLate());
        }
    }

    IEnumerator CombineLate()
    {
        for (int i = 0; i < frameToWait; i++)
        {
            // Each yield waits one frame.
            yield return 0;
        }
        Combine();
    }

	[ContextMenu("Combine Now on Childs")]
	public void CallCombineOnAllChilds()
    {
		foreach(var item in gameObject.GetComponentsInChildren<MeshCombine>())
        {
            if (item != this)
            {
                item.Combine();			    
            }
		}
		
		// Turns this component off so it does not also combine itself on start.
		combineOnStart = enabled = false;
	}

    [ContextMenu("Combine Now")]
	public void Combine()
    {
		var filters = GetComponentsInChildren<MeshFilter>();		
        // Brings each child's world transform into this object's local space so the merged mesh
        // sits in place.
        var transformMatrix = transform.worldToLocalMatrix;

        var combines = new Dictionary<Material, List<MeshCombineUtility.MeshInstance>>();

        // Combine by material index into per-material lists of combine instances
        foreach (var filter in filters)
        {
            var filterRenderer = filter.GetComponent<Renderer>();
            if (filterRenderer == null || !filterRenderer.enabled)
            {
                continue;
            }

            var combineInstance = new MeshCombineUtility.MeshInstance
            {
                mesh = filter.sharedMesh,
                transform = transformMatrix * filter.transform.localToWorldMatrix
            };
            if(combineInstance.mesh == null)
            {
                continue;
            }

            var materials = filterRenderer.sharedMaterials;

            for (var m = 0; m < materials.Length; m++)
            {
                // When a renderer has more materials than the mesh has sub-meshes, the extra ones
                // reuse the last sub-mesh.
                combineInstance.subMeshIndex = Math.Min(m, combineInstance.mesh.subMeshCount - 1);
                List<MeshCombineUtility.MeshInstance> instances;

                // An empty material slot has nothing to draw with, so it adds nothing.
                if (materials[m] == null)
                {
                    continue;
                }

                if (!combines.TryGetValue(materials[m], out instances))
                {
                    instances = new List<MeshCombineUtility.MeshInstance>();
                    combines.Add(materials[m], instances);
                }

                instances.Add(combineInstance);
            }

            // Destroy is used only when playing; DestroyImmediate is required in edit mode.
            if (Application.isPlaying && destroyAfterOptimized && combineOnStart)
            {
                Destroy(filterRenderer.gameObject);
            }
            else if(destroyAfterOptimized)
            {
                DestroyImmediate(filterRenderer.gameObject);
            }
            else
            {
                filterRenderer.enabled = false;
            }
        }

        var targetIndex = 0;

        // Assign each combined sub-mesh to its target sub-mesh index (match the unique material index)
        foreach( var key in combines.Keys )
        {
            foreach (var meshInstance in combines[key])
            {
                meshInstance.targetSubMeshIndex = targetIndex;
            }
            targetIndex++;
        }

        if (!GetComponent<MeshFilter>())
        {
            gameObject.AddComponent<MeshFilter>();
        }

        var combinedFilter = GetComponent<MeshFilter>();

        if (!GetComponent<MeshRenderer>())
        {
            gameObject.AddComponent<MeshRenderer>();
        }

        // Create mesh from combinations
        var mesh = MeshCombineUtility.Combine(combines.SelectMany( kvp => kvp.Value), this.generateTriangleStrips);
        mesh.name = this.combinedMeshName;
        if (Application.isPlaying)
        {
            // Assigning mesh in play mode gives a per-instance copy; edit mode uses sharedMesh to
            // avoid leaking copies.
            combinedFilter.mesh = mesh;
        }
        else
        {
            combinedFilter.sharedMesh = mesh;
        }
        GetComponent<Renderer>().materials = combines.Keys.ToArray();
        GetComponent<Renderer>().enabled = true;

        // Add a mesh collider if requested
        if (addMeshCollider)
        {
            // Runs on every Combine, so repeated calls add extra colliders.
            gameObject.AddComponent<MeshCollider>();
        }

        // Default value for shadow
        GetComponent<Renderer>().shadowCastingMode = castShadow ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
        GetComponent<Renderer>().receiveShadows = receiveShadow;
    }
}
