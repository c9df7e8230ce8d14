// Stand-in for the Everyplay recording and sharing plug-in: not supported on this machine, so the
// recording calls do nothing and its events never fire.
using System;
using UnityEngine;

public static class Everyplay {
#pragma warning disable 67
	public static event Action<bool> ReadyForRecording;
	public static event Action WasClosed;
#pragma warning restore 67

	public static bool IsSupported() {
		Debug.Log("Everyplay: not supported here");
		return false;
	}

	public static void Show() { }
	public static void ShowSharingModal() { }
	public static void SetMetadata(string key, object value) { }
	public static void StartRecording() { }
	public static void StopRecording() { }
	public static void PauseRecording() { }
	public static void ResumeRecording() { }
}
