// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): supported, ready once initialized;
// Show prints that a video ad shows and reports it finished to the callback on a later frame.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Failed, Skipped, Finished
	}

	public class ShowOptions {
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool initialized;

		static Advertisement() {
			EngineLoop.Resetting += () => initialized = false;
		}

		public static bool isSupported { get { return true; } }
		public static bool allowPrecache { get; set; }

		public static void Initialize(string gameId) {
			initialized = true;
		}

		public static bool isReady() {
			return initialized;
		}

		public static void Show(string zoneId, ShowOptions options) {
			Debug.Log("Ad: a video ad shows");
			EngineLoop.Later(1, () => {
				if (options != null && options.resultCallback != null) {
					options.resultCallback(ShowResult.Finished);
				}
			});
		}
	}
}
