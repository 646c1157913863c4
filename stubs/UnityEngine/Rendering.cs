// Stand-in for the Unity engine: rendering objects kept as data (nothing is drawn), the camera's
// projection, physics casts against collider bounds, and placeholder asset bundles.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Rendering
{
	/// <summary>
	/// Keeps rendering state as plain data. Materials hold property dictionaries and meshes derive
	/// their bounds from their vertices. Visibility and physics casts use axis-aligned world
	/// bounds. The camera maps points through a pinhole projection built from its field of view and
	/// a pixel rect sized from Screen.
	/// </summary>
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine
{
	public class Shader : Object
	{
		static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Unlike Unity, which returns null for a shader it cannot find, any name yields a Shader,
		/// and it is cached so the same name gives the same object.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class Sprite : Object { }

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { this.shader = shader; name = shader.name; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : Color.white;
		public void SetColor(string name, Color value) => colors[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
		public void SetFloat(string name, float value) => floats[name] = value;
		public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
		public void SetTexture(string name, Texture value) => textures[name] = value;
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		List<int[]> subMeshes = new List<int[]> { new int[0] };
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Bounds bounds;

		public Vector3[] vertices { get => m_Vertices; set { m_Vertices = value; RecalculateBounds(); } }
		public int[] triangles { get => GetTriangles(0); set => SetTriangles(value, 0); }

		public int subMeshCount
		{
			get => subMeshes.Count;
			set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); if (subMeshes.Count > value) subMeshes.RemoveRange(value, subMeshes.Count - value); }
		}

		public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();
		public void SetTriangles(int[] triangles, int submesh) => subMeshes[submesh] = (int[])triangles.Clone();

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>The placeholder for missing mesh art: a unit cube named as the asset asked for.</summary>
		internal static Mesh Cube(string name)
		{
			Mesh mesh = new Mesh { name = name };
			List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
			List<Vector2> uv = new List<Vector2>();
			List<int> t = new List<int>();
			Vector3[] axes = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back };
			foreach (Vector3 normal in axes) {
				Vector3 a = new Vector3(normal.y, normal.z, normal.x), b = Vector3.Cross(normal, a);
				int start = v.Count;
				for (int i = 0; i < 4; i++) {
					float s = (i == 1 || i == 2) ? 1 : -1, r = i >= 2 ? 1 : -1;
					v.Add((normal + a * s + b * r) * 0.5f);
					n.Add(normal);
					uv.Add(new Vector2((s + 1) / 2, (r + 1) / 2));
				}
				t.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
			}
			mesh.vertices = v.ToArray();
			mesh.normals = n.ToArray();
			mesh.uv = uv.ToArray();
			mesh.triangles = t.ToArray();
			return mesh;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
	}

	public class Renderer : Component
	{
		bool m_Enabled = true;
		Material[] m_Materials = new Material[0];
		Material instance;
		public bool receiveShadows = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;

		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set => m_Materials = new[] { value }; }
		public Material[] sharedMaterials { get => (Material[])m_Materials.Clone(); set => m_Materials = (Material[])value.Clone(); }

		/// <summary>Reading it gives this renderer its own copy of the shared material.</summary>
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) m_Materials = new Material[] { null };
				if (m_Materials[0] == null || !ReferenceEquals(m_Materials[0], instance)) {
					instance = m_Materials[0] == null ? new Material(Shader.Find("Standard")) : new Material(m_Materials[0]);
					m_Materials[0] = instance;
				}
				return instance;
			}
			set => sharedMaterial = value;
		}

		/// <summary>
		/// Gives a copy of the shared array and makes no per-renderer material copies, whereas
		/// Unity's materials instantiates each material for this renderer.
		/// </summary>
		public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }

		public virtual Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
				return filter.sharedMesh.bounds.Transformed(transform.localToWorldMatrix);
			}
		}

		/// <summary>
		/// Tests only the eight box corners and the centre against each camera's pixel rect. So,
		/// unlike Unity's frustum culling, a box that overfills the view with none of those points
		/// on screen reads as not visible.
		/// </summary>
		public bool isVisible
		{
			get
			{
				if (!m_Enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera camera in Camera.allCameras) {
					for (int i = 0; i < 9; i++) {
						Vector3 corner = i == 8 ? b.center : b.center + Vector3.Scale(b.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
						Vector3 s = camera.WorldToScreenPoint(corner);
						if (s.z > 0 && camera.pixelRect.Contains(new Vector2(s.x, s.y))) return true;
					}
				}
				return false;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public float startWidth = 1, endWidth = 1;

		public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
		public Vector3 GetPosition(int index) => positions[index];
		public void SetPositions(Vector3[] values) => Array.Copy(values, positions, Math.Min(values.Length, positions.Length));

		public override Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(positions.Length > 0 ? positions[0] : transform.position, Vector3.zero);
				foreach (Vector3 p in positions) b.Encapsulate(p);
				return b;
			}
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get => m_Enabled; set => m_Enabled = value; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
		internal override void Created() => Physics.colliders.Add(this);
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public override Bounds bounds => sharedMesh == null ? base.bounds : sharedMesh.bounds.Transformed(transform.localToWorldMatrix);
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider == null ? null : collider.transform;
	}

	public static class Physics
	{
		internal static List<Collider> colliders = new List<Collider>();

		/// <summary>
		/// Casts a ray, or a sphere when radius is above 0, against the world bounds of every active
		/// and enabled collider; nearest first. A cast that starts inside a box does not hit it.
		/// </summary>
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance)
		{
			colliders.RemoveAll(c => c.destroyed);
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Collider c in colliders) {
				if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
				Bounds box = c.bounds;
				Vector3 min = box.min - Vector3.one * radius, max = box.max + Vector3.one * radius;
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					if (Math.Abs(d[i]) < 1e-9f) {
						if (origin[i] < min[i] || origin[i] > max[i]) miss = true;
						continue;
					}
					float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > tmin) { tmin = t1; axis = i; }
					if (t2 < tmax) tmax = t2;
				}
				if (miss || axis < 0 || tmin < 0 || tmin > tmax || tmin > maxDistance) continue;
				Vector3 normal = Vector3.zero;
				normal[axis] = d[axis] > 0 ? -1 : 1;
				Vector3 point = origin + d * tmin;
				if (radius > 0) point = Vector3.Min(Vector3.Max(point, box.min), box.max);
				hits.Add(new RaycastHit { point = point, normal = normal, distance = tmin, collider = c });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static bool First(List<RaycastHit> hits, out RaycastHit hit)
		{
			hit = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hit) => First(Cast(ray.origin, ray.direction, 0, Mathf.Infinity), out hit);
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) => First(Cast(ray.origin, ray.direction, 0, maxDistance), out hit);
		public static bool Raycast(Vector3 origin, Vector3 direction) => Cast(origin, direction, 0, Mathf.Infinity).Count > 0;
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) => Cast(origin, direction, 0, maxDistance).ToArray();
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float maxDistance) => First(Cast(ray.origin, ray.direction, radius, maxDistance), out hit);
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance) => First(Cast(origin, direction, radius, maxDistance), out hit);
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction) => Cast(origin, direction, radius, Mathf.Infinity).ToArray();
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance) => Cast(origin, direction, radius, maxDistance).ToArray();
	}

	public class Camera : Behaviour
	{
		internal static List<Camera> cameras = new List<Camera>();
		public float fieldOfView = 60;
		public Rect rect = new Rect(0, 0, 1, 1);

		internal override void Created() => cameras.Add(this);

		public static Camera[] allCameras
		{
			get
			{
				cameras.RemoveAll(c => c.destroyed);
				return cameras.FindAll(c => c.isActiveAndEnabled).ToArray();
			}
		}

		/// <summary>
		/// Takes the first active, enabled camera in creation order; Unity's Camera.main picks a
		/// camera tagged MainCamera, a tag this stub never checks.
		/// </summary>
		public static Camera main { get { Camera[] all = allCameras; return all.Length > 0 ? all[0] : null; } }

		internal Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);

		float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		float Aspect { get { Rect p = pixelRect; return p.height > 0 ? p.width / p.height : 1; } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect p = pixelRect;
			float nx = (position.x - p.x) / p.width * 2 - 1, ny = (position.y - p.y) / p.height * 2 - 1;
			Vector3 local = new Vector3(nx * TanHalf * Aspect, ny * TanHalf, 1);
			return new Ray(transform.position, transform.rotation * local);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Rect p = pixelRect;
			float z = local.z == 0 ? 1e-6f : local.z;
			float nx = local.x / (z * TanHalf * Aspect), ny = local.y / (z * TanHalf);
			return new Vector3(p.x + (nx + 1) / 2 * p.width, p.y + (ny + 1) / 2 * p.height, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			float nx = (position.x - p.x) / p.width * 2 - 1, ny = (position.y - p.y) / p.height * 2 - 1;
			Vector3 local = new Vector3(nx * TanHalf * Aspect * position.z, ny * TanHalf * position.z, position.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// No file is read: any path gives a bundle named after the file. LoadAsset returns a new
		/// placeholder cube for any name, where Unity would return the stored asset or null, and
		/// Unload does nothing.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) => new AssetBundle { name = Path.GetFileName(path) };
		public Object LoadAsset(string name) => Mesh.Cube(name);
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
