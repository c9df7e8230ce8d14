using UnityEngine;

/// <summary>
/// The thin strips that stream past round the tunnel. They are children of the runner's object and
/// turn each step by globalAngleStep; the strips nearest the runner turn closeAngleStep more, which a
/// move sets and which eases back to 0.
/// </summary>
public class StripsManager : MonoBehaviour {

	// Radians a step for the whole field, and the sign of the last turn.
	public float globalAngleStep;
	public float globalAngleStepSign = 1f;
	// Radians a step for the strips nearest the runner.
	public float closeAngleStep;

	private const int stripCount = 24;
	private const float fieldLength = 120f;
	private const float fieldStart = -20f;

	private Transform[] strips;
	private float[] angles;
	private float[] zPositions;
	private bool menuStyle;

	void Awake() {
		Mesh mesh = new Mesh();
		mesh.name = "StripMesh";
		mesh.vertices = new Vector3[] {
			new Vector3(-0.02f, 0f, 0f), new Vector3(0.02f, 0f, 0f), new Vector3(0.02f, 0f, 1f), new Vector3(-0.02f, 0f, 1f)
		};
		mesh.triangles = new int[] { 0, 2, 1, 0, 3, 2 };
		mesh.RecalculateNormals();

		strips = new Transform[stripCount];
		angles = new float[stripCount];
		zPositions = new float[stripCount];
		for (int i = 0; i < stripCount; i++) {
			GameObject strip = new GameObject("Strip " + i);
			strip.AddComponent<MeshFilter>().sharedMesh = mesh;
			strip.AddComponent<MeshRenderer>();
			strip.transform.parent = transform;
			strips[i] = strip.transform;
		}
		ResetStrips();
	}

	void FixedUpdate() {
		for (int i = 0; i < stripCount; i++) {
			angles[i] += globalAngleStep;
			if (zPositions[i] > -5f && zPositions[i] < 20f) {
				angles[i] += closeAngleStep;
			}
			zPositions[i] -= menuStyle ? 0.2f : 1f;
			if (zPositions[i] < fieldStart) {
				zPositions[i] += fieldLength;
			}
			PlaceStrip(i);
		}
		closeAngleStep *= 0.9f;
		if (Mathf.Abs(closeAngleStep) < 0.0001f) {
			closeAngleStep = 0f;
		}
	}

	/// <summary>
	/// Strips back to their start, spread round the tunnel and along z, and no turning.
	/// </summary>
	public void ResetStrips() {
		globalAngleStep = 0f;
		closeAngleStep = 0f;
		for (int i = 0; i < stripCount; i++) {
			angles[i] = i * 7 % stripCount * 2f * Mathf.PI / stripCount;
			zPositions[i] = fieldStart + i * fieldLength / stripCount;
			PlaceStrip(i);
		}
	}

	/// <summary>
	/// Behind the menus the strips drift slowly on a wider ring and are shorter; in play they race past.
	/// </summary>
	public void EnableMenuStyle(bool enabled) {
		menuStyle = enabled;
		for (int i = 0; i < stripCount; i++) {
			PlaceStrip(i);
		}
	}

	private void PlaceStrip(int i) {
		float radius = menuStyle ? 6f : 3.5f;
		strips[i].localPosition = new Vector3(Mathf.Cos(angles[i]) * radius, Mathf.Sin(angles[i]) * radius, zPositions[i]);
		strips[i].localEulerAngles = new Vector3(0f, 0f, angles[i] * Mathf.Rad2Deg + 90f);
		strips[i].localScale = new Vector3(1f, 1f, menuStyle ? 4f : 12f);
	}

}
