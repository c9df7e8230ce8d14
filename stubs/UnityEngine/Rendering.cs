// Stand-in for the Unity engine's rendering side: Mesh, MeshFilter, Renderer, MeshRenderer, Material,
// StaticBatchingUtility, Camera, TextMesh and ParticleSystem. Nothing is drawn; the values are kept.
using System.Collections.Generic;

namespace UnityEngine {
	public class Mesh : Object {
		Vector3[] meshVertices = new Vector3[0];
		int[] meshTriangles = new int[0];
		internal int version;

		public Vector2[] uv;
		public Color32[] colors32;
		public Vector3[] normals { get; private set; }

		public Vector3[] vertices { get { return meshVertices; } set { meshVertices = value; version++; } }
		public int[] triangles { get { return meshTriangles; } set { meshTriangles = value; version++; } }

		/// <summary>Each vertex gets the normalized sum of the normals of the triangles that use it.</summary>
		public void RecalculateNormals() {
			Vector3[] n = new Vector3[meshVertices.Length];
			for (int i = 0; i + 2 < meshTriangles.Length; i += 3) {
				int a = meshTriangles[i], b = meshTriangles[i + 1], c = meshTriangles[i + 2];
				Vector3 face = Vector3.Cross(meshVertices[b] - meshVertices[a], meshVertices[c] - meshVertices[a]);
				n[a] += face;
				n[b] += face;
				n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) {
				n[i] = n[i].normalized;
			}
			normals = n;
		}
	}

	public class MeshFilter : Component {
		public Mesh sharedMesh;
	}

	public class Material : Object {
		Dictionary<string, float> floats = new Dictionary<string, float>();
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(string name) {
			this.name = name;
		}

		public Material(Material source) {
			name = source.name;
			floats = new Dictionary<string, float>(source.floats);
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetFloat(string property, float value) { floats[property] = value; }
		public void SetColor(string property, Color value) { colors[property] = value; }
	}

	public class Renderer : Component {
		Material ownMaterial;

		public bool enabled = true;
		public Material sharedMaterial;
		public string sortingLayerName = "Default";
		public int sortingOrder;

		/// <summary>The renderer's own copy of its material, made on first use.</summary>
		public Material material {
			get {
				if (!ownMaterial) {
					ownMaterial = new Material(sharedMaterial ? sharedMaterial : new Material("Default"));
					sharedMaterial = ownMaterial;
				}
				return ownMaterial;
			}
		}
	}

	public class MeshRenderer : Renderer {
	}

	public static class StaticBatchingUtility {
		/// <summary>Batching is a renderer's job; with nothing drawn there is nothing to combine.</summary>
		public static void Combine(GameObject staticBatchRoot) {
		}
	}

	/// <summary>A perspective camera looking along its transform's forward axis.</summary>
	public class Camera : Behaviour {
		public float fieldOfView = 60f;

		/// <summary>z of the screen point is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float halfHeight = p.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			float aspect = (float)Screen.width / Screen.height;
			Vector3 local = new Vector3((2f * p.x / Screen.width - 1f) * halfHeight * aspect, (2f * p.y / Screen.height - 1f) * halfHeight, p.z);
			return transform.position + transform.rotation * local;
		}
	}

	public class TextMesh : Component {
		public string text = string.Empty;
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}
}
