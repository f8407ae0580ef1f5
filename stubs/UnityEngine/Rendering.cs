// Stand-in for Unity's rendering types (Camera, Renderer, Material, Texture, Shader, Mesh...): they hold their values.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public static Camera main { get { foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).tag == "MainCamera") return (Camera)o; return null; } }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;

		// The whole screen is the view; x and y are half its extents at distance z.
		Vector2 Half(float z) { float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z; return new Vector2(h * Screen.width / Screen.height, h); }
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = Half(l.z);
			return new Vector3(h.x != 0f ? (l.x / h.x + 1f) * 0.5f * Screen.width : 0f, h.y != 0f ? (l.y / h.y + 1f) * 0.5f * Screen.height : 0f, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector2 h = Half(s.z);
			return transform.position + transform.rotation * new Vector3((s.x / Screen.width * 2f - 1f) * h.x, (s.y / Screen.height * 2f - 1f) * h.y, s.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.forward);
			return new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position);
		}
	}

	public class Renderer : Component
	{
		Material[] m_materials = new Material[0];
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Returns the stored first material itself, or creates and stores one with a null shader
		/// when there is none. Unity's material getter gives this renderer its own copy of the
		/// shared material.
		/// </summary>
		public Material material { get => m_materials.Length > 0 ? m_materials[0] : (material = new Material((Shader)null)); set => m_materials = new[] { value }; }
		public Material[] sharedMaterials { get => (Material[])m_materials.Clone(); set => m_materials = value ?? new Material[0]; }
		/// <summary>
		/// Gives the same array copy as sharedMaterials, with the materials themselves shared.
		/// Unity instead returns per-renderer copies of the materials.
		/// </summary>
		public Material[] materials { get => sharedMaterials; set => sharedMaterials = value; }
	}
	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer
	{
		public Transform[] bones { get; set; } = new Transform[0];
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Empty body: the mesh is left unchanged. Unity fills it with a snapshot of the skinned
		/// mesh.
		/// </summary>
		public void BakeMesh(Mesh mesh) { }
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
	}

	public sealed class Mesh : Object
	{
		public Bounds bounds { get; set; }
		public int subMeshCount { get; set; } = 1;
		/// <summary>
		/// Empty body: nothing is combined into this mesh. Unity writes the combined geometry into
		/// it.
		/// </summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices) { }
	}
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; renderQueue = source.renderQueue; foreach (var kv in source.m_props) m_props[kv.Key] = kv.Value; }
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		/// <summary>
		/// True only for names given to SetColor or SetFloat on this material or its source. Unity
		/// asks whether the shader declares the property.
		/// </summary>
		public bool HasProperty(string propertyName) => m_props.ContainsKey(propertyName);
		public void SetColor(string propertyName, Color c) => m_props[propertyName] = c;
		public void SetFloat(string propertyName, float f) => m_props[propertyName] = f;
		public float GetFloat(string propertyName) => m_props.TryGetValue(propertyName, out object v) && v is float f ? f : 0f;
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Always returns a new shader carrying the given name. Unity returns null when no shader
		/// of that name exists.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object { }
	public sealed class Texture2D : Texture { }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public sealed class Projector : Behaviour
	{
		public int ignoreLayers { get; set; }
		public float orthoGraphicSize { get; set; }
	}

	public sealed class LightmapData
	{
		public Texture2D lightmapFar { get; set; }
		public Texture2D lightmapNear { get; set; }
	}
	public static class LightmapSettings { public static LightmapData[] lightmaps { get; set; } = new LightmapData[0]; }
	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static FogMode fogMode { get; set; }
	}
	public enum FogMode { Linear = 1, Exponential, ExponentialSquared }
	public sealed class QualitySettings
	{
		static int s_level;
		public static int GetQualityLevel() => s_level;
		public static void SetQualityLevel(int index) => s_level = index;
	}
}
