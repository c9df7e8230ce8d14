using UnityEngine;

/// <summary>
/// Follows the device's tilt while EnableRotation is true: cameraForwardDir is (0, 0, 1) turned by the
/// smoothed tilt, and tiltFactor is the tilt from 0 to 1. While it is false both ease back to (0, 0, 1)
/// and 0.
/// </summary>
public class GyroController : MonoBehaviour {

	public bool EnableRotation;
	public Vector3 cameraForwardDir = new Vector3(0f, 0f, 1f);
	public float tiltFactor;

	private const float smoothing = 0.1f;
	private const float maxTiltAngle = 30f;

	private Vector2 tilt;

	void Update() {
		Vector2 target = EnableRotation ? new Vector2(Input.acceleration.x, Input.acceleration.y) : new Vector2(0f, 0f);
		if (target.magnitude > 1f) {
			target = target.normalized;
		}
		tilt = Vector2.Lerp(tilt, target, smoothing);
		tiltFactor = Mathf.Clamp01(tilt.magnitude);
		cameraForwardDir = Quaternion.Euler(-tilt.y * maxTiltAngle, tilt.x * maxTiltAngle, 0f) * new Vector3(0f, 0f, 1f);
	}

}
