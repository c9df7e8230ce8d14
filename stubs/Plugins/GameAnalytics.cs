// Stand-in for the GameAnalytics plug-in: a design event is printed instead of sent.
using UnityEngine;

public static class GA {
	public static class API {
		public static class Design {
			public static void NewEvent(string eventName) {
				Debug.Log("Analytics event: " + eventName);
			}
		}
	}
}
