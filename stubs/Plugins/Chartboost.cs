// Stand-in for the Chartboost interstitial plug-in (namespace ChartboostSDK). cacheInterstitial caches
// a blank interstitial; showInterstitial displays it and then, as if the player closed it, dismisses it.
// Callbacks come on later frames.
using System;
using UnityEngine;

namespace ChartboostSDK {
	public class CBLocation {
		public static readonly CBLocation Default = new CBLocation("Default");
		readonly string location;

		CBLocation(string location) {
			this.location = location;
		}

		public override string ToString() {
			return location;
		}
	}

	public enum CBImpressionError {
		Internal, NoAdFound
	}

	public static class Chartboost {
		static bool cached;

		public static event Action<CBLocation> didDisplayInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

		static Chartboost() {
			EngineLoop.Resetting += () => {
				cached = false;
				didDisplayInterstitial = null;
				didDismissInterstitial = null;
				didCacheInterstitial = null;
				didFailToLoadInterstitial = null;
			};
		}

		/// <summary>
		/// The location is ignored: a single flag stands for every location, unlike the plug-in,
		/// which caches interstitials per location.
		/// </summary>
		public static bool hasInterstitial(CBLocation location) {
			return cached;
		}

		public static void cacheInterstitial(CBLocation location) {
			EngineLoop.Later(1, () => {
				cached = true;
				if (didCacheInterstitial != null) didCacheInterstitial(location);
			});
		}

		public static void showInterstitial(CBLocation location) {
			if (!cached) {
				EngineLoop.Later(1, () => { if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, CBImpressionError.NoAdFound); });
				return;
			}
			cached = false;
			EngineLoop.Later(1, () => {
				Debug.Log("Interstitial: a blank interstitial shows");
				if (didDisplayInterstitial != null) didDisplayInterstitial(location);
			});
			EngineLoop.Later(2, () => {
				Debug.Log("Interstitial: closed");
				if (didDismissInterstitial != null) didDismissInterstitial(location);
			});
		}
	}
}
