// Stand-in for the Android utilities plug-in (EtceteraAndroid, EtceteraAndroidManager): toasts, the
// review prompt, the store's review page, the e-mail composer and native alerts are printed. The host
// answers an open alert through AnswerAlert, which raises the manager's events as a tap would.
using System;
using UnityEngine;

public static class EtceteraAndroid {
	static string reviewButtons = string.Empty;
	internal static string[] openAlertButtons;

	static EtceteraAndroid() {
		EngineLoop.Resetting += () => openAlertButtons = null;
	}

	public static void showToast(string text, bool useShortDuration) {
		Debug.Log("Toast: " + text);
	}

	public static void askForReviewSetButtonTitles(string remindLater, string dontAsk, string rate) {
		reviewButtons = "[" + remindLater + "] [" + dontAsk + "] [" + rate + "]";
	}

	public static void askForReviewNow(string title, string message, bool isAmazonAppStore) {
		Debug.Log("Review prompt: " + title + ": " + message + " " + reviewButtons);
	}

	public static void openReviewPageInPlayStore(bool isAmazonAppStore) {
		Debug.Log("Opens the store's review page");
	}

	public static void showEmailComposer(string toAddress, string subject, string text, bool isHTML) {
		Debug.Log("E-mail composer: to " + toAddress + ", subject " + subject + ", body " + text);
	}

	public static void showAlert(string title, string message, string positiveButton) {
		ShowAlert(title, message, positiveButton);
	}

	public static void showAlert(string title, string message, string positiveButton, string negativeButton) {
		ShowAlert(title, message, positiveButton, negativeButton);
	}

	static void ShowAlert(string title, string message, params string[] buttons) {
		openAlertButtons = buttons;
		Debug.Log("Alert: " + title + ": " + message + " [" + string.Join("] [", buttons) + "]");
	}
}

public static class EtceteraAndroidManager {
	public static event Action<string> alertButtonClickedEvent;
	public static event Action alertCancelledEvent;

	static EtceteraAndroidManager() {
		EngineLoop.Resetting += () => {
			alertButtonClickedEvent = null;
			alertCancelledEvent = null;
		};
	}

	/// <summary>Taps a button of the open alert, or cancels it when button is null; false when that cannot be.</summary>
	public static bool AnswerAlert(string button) {
		string[] buttons = EtceteraAndroid.openAlertButtons;
		if (buttons == null || (button != null && Array.IndexOf(buttons, button) < 0)) {
			return false;
		}
		EtceteraAndroid.openAlertButtons = null;
		if (button == null) {
			if (alertCancelledEvent != null) alertCancelledEvent();
		} else if (alertButtonClickedEvent != null) {
			alertButtonClickedEvent(button);
		}
		return true;
	}
}
