using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A flat octagon on its MeshFilter, filled radially clockwise from the top up to RadialSpriteProgress
/// (1 the whole octagon, 0 nothing), in RadialSpriteColor.
/// </summary>
public class RadialSprite : MonoBehaviour {

	private Color32 color = new Color32(255, 255, 255, 255);
	private float progress = 1f;
	private Mesh mesh;

	public Color32 RadialSpriteColor {
		get { return color; }
		set { color = value; Rebuild(); }
	}

	public float RadialSpriteProgress {
		get { return progress; }
		set { progress = Mathf.Clamp01(value); Rebuild(); }
	}

	void Awake() {
		// Each instance builds its own mesh, so clones of the prefab fill independently.
		mesh = new Mesh();
		mesh.name = "RadialSpriteMesh";
		GetComponent<MeshFilter>().sharedMesh = mesh;
		Rebuild();
	}

	/// <summary>
	/// A fan from the centre over the corners passed so far, ending at the fill angle. A flat side
	/// faces up, so the corners lie at 22.5° + k·45° clockwise from the top.
	/// </summary>
	private void Rebuild() {
		List<Vector3> vertices = new List<Vector3>();
		vertices.Add(Vector3.zero);
		float end = progress * 2f * Mathf.PI;
		vertices.Add(PointAt(0f));
		for (float corner = Mathf.PI / 8f; corner < end; corner += Mathf.PI / 4f) {
			vertices.Add(PointAt(corner));
		}
		vertices.Add(PointAt(end));
		List<int> triangles = new List<int>();
		for (int i = 1; i + 1 < vertices.Count && end > 0f; i++) {
			triangles.AddRange(new int[] { 0, i, i + 1 });
		}
		Color32[] colors = new Color32[vertices.Count];
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = color;
		}
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.colors32 = colors;
	}

	/// <summary>
	/// The point of the octagon's edge in the direction 'angle' clockwise from the top, with an
	/// apothem of 0.5.
	/// </summary>
	private Vector3 PointAt(float angle) {
		float fromSideNormal = angle - Mathf.Floor(angle / (Mathf.PI / 4f) + 0.5f) * Mathf.PI / 4f;
		float distance = 0.5f / Mathf.Cos(fromSideNormal);
		return new Vector3(Mathf.Sin(angle) * distance, Mathf.Cos(angle) * distance, 0f);
	}

}
