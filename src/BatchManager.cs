using UnityEngine;

/// <summary>
/// Hands the static objects under its own object to the engine's static batching.
/// </summary>
public class BatchManager : MonoBehaviour {

	public void Init() {
		StaticBatchingUtility.Combine(gameObject);
	}

}
