using UnityEngine;

/// <summary>
/// Holds the lens particles behind the play field; GUIManager switches their renderer.
/// </summary>
public class LensManager : MonoBehaviour {

	public ParticleSystem backgroundLensParticleSystem;

}
