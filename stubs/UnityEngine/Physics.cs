// Stand-in for the Unity engine's physics queries: Ray, RaycastHit, Collider, MeshCollider and
// Physics.Raycast against the triangles of mesh colliders, taken to world space through their transforms.
using System.Collections.Generic;

namespace UnityEngine {
	public struct Ray {
		Vector3 rayDirection;

		public Vector3 origin { get; set; }
		/// <summary>Always normalized, as in the engine.</summary>
		public Vector3 direction { get { return rayDirection; } set { rayDirection = value.normalized; } }
	}

	public struct RaycastHit {
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
		public Vector3 point { get; internal set; }
	}

	public class Collider : Component {
	}

	public class MeshCollider : Collider {
		Vector3[] world;
		Vector3 min, max;
		Mesh cachedMesh;
		int cachedStamp = -1, cachedVersion = -1;

		public Mesh sharedMesh;

		public MeshCollider() {
			Physics.colliders.Add(this);
		}

		/// <summary>The mesh's triangles in world space, rebuilt when the mesh or a transform changed.</summary>
		internal Vector3[] WorldTriangles(out Vector3 boundsMin, out Vector3 boundsMax) {
			int stamp = transform.Stamp();
			if (cachedMesh != sharedMesh || stamp != cachedStamp || sharedMesh.version != cachedVersion) {
				cachedMesh = sharedMesh;
				cachedStamp = stamp;
				cachedVersion = sharedMesh.version;
				int[] tris = sharedMesh.triangles;
				world = new Vector3[tris.Length];
				min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				max = -min;
				for (int i = 0; i < tris.Length; i++) {
					Vector3 v = transform.TransformPoint(sharedMesh.vertices[tris[i]]);
					world[i] = v;
					min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
					max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
				}
			}
			boundsMin = min;
			boundsMax = max;
			return world;
		}
	}

	public static class Physics {
		internal static List<MeshCollider> colliders = new List<MeshCollider>();

		/// <summary>
		/// The nearest hit within maxDistance on the active mesh colliders whose layer is in the mask.
		/// Triangles count from both faces.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			float best = maxDistance;
			foreach (MeshCollider c in colliders) {
				if (!c || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.sharedMesh || !c.gameObject.activeInHierarchy) {
					continue;
				}
				Vector3 min, max;
				Vector3[] tris = c.WorldTriangles(out min, out max);
				if (!HitsBox(ray, best, min, max)) {
					continue;
				}
				for (int i = 0; i + 2 < tris.Length; i += 3) {
					float t = HitTriangle(ray, tris[i], tris[i + 1], tris[i + 2]);
					if (t >= 0f && t <= best) {
						best = t;
						hitInfo = new RaycastHit { collider = c, distance = t, point = ray.origin + ray.direction * t };
					}
				}
			}
			return hitInfo.collider != null;
		}

		static bool HitsBox(Ray ray, float length, Vector3 min, Vector3 max) {
			float near = 0f, far = length;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int a = 0; a < 3; a++) {
				if (Mathf.Abs(d[a]) < 1e-9f) {
					if (o[a] < lo[a] - 1e-4f || o[a] > hi[a] + 1e-4f) {
						return false;
					}
					continue;
				}
				float t1 = (lo[a] - o[a]) / d[a], t2 = (hi[a] - o[a]) / d[a];
				near = Mathf.Max(near, Mathf.Min(t1, t2) - 1e-4f);
				far = Mathf.Min(far, Mathf.Max(t1, t2) + 1e-4f);
				if (near > far) {
					return false;
				}
			}
			return true;
		}

		/// <summary>Möller–Trumbore: the distance along the ray, or -1 for a miss.</summary>
		static float HitTriangle(Ray ray, Vector3 a, Vector3 b, Vector3 c) {
			Vector3 e1 = b - a, e2 = c - a;
			Vector3 p = Vector3.Cross(ray.direction, e2);
			float det = Vector3.Dot(e1, p);
			if (Mathf.Abs(det) < 1e-9f) {
				return -1f;
			}
			Vector3 s = ray.origin - a;
			float u = Vector3.Dot(s, p) / det;
			if (u < 0f || u > 1f) {
				return -1f;
			}
			Vector3 q = Vector3.Cross(s, e1);
			float v = Vector3.Dot(ray.direction, q) / det;
			if (v < 0f || u + v > 1f) {
				return -1f;
			}
			return Vector3.Dot(e2, q) / det;
		}
	}
}
