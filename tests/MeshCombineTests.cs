using UnityEngine;
using Xunit;

public class MeshCombineTests : PlayerTest
{
	[Fact]
	public void CombineMergesChildMeshesWhereTheyStand()
	{
		Start(false, false);
		GameObject parent = new GameObject("Combined");
		parent.transform.position = new Vector3(1, 0, 0);
		Material material = new Material(Shader.Find("Custom/NormalShader"));
		MeshRenderer[] renderers = new MeshRenderer[2];
		for (int i = 0; i < 2; i++) {
			GameObject child = new GameObject("Cube " + i);
			child.transform.SetParent(parent.transform, false);
			child.transform.localPosition = new Vector3(i * 3, 2, 0);
			child.transform.localScale = Vector3.one * (i + 1);
			child.AddComponent<MeshFilter>().sharedMesh = AssetBundle.LoadFromFile("cubes").LoadAsset("cube") as Mesh;
			renderers[i] = child.AddComponent<MeshRenderer>();
			renderers[i].sharedMaterial = material;
		}

		MeshCombine combine = parent.AddComponent<MeshCombine>();
		combine.Combine();

		Mesh mesh = parent.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(48, mesh.vertices.Length);
		Assert.Equal(72, mesh.triangles.Length);
		Assert.Equal(new Vector3(-0.5f, 1, -1), mesh.bounds.min);
		Assert.Equal(new Vector3(4, 3, 1), mesh.bounds.max);
		Assert.False(renderers[0].enabled || renderers[1].enabled);
		Assert.True(parent.GetComponent<MeshRenderer>().enabled);
	}
}
