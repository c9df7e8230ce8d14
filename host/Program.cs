// The start: builds the scene and plays it from commands typed one a line on standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public class Program {
	const string Usage = "commands: wait N | key NAME | hold NAME N | tap X Y | swipe X1 Y1 X2 Y2 | tilt X Y Z | press METHOD [ARG] | alert BUTTON|cancel | app pause|resume | show";

	readonly Scene scene;

	public Program(Scene scene) {
		this.scene = scene;
	}

	/// <summary>Saved progress goes to the file given with --prefs, else progress.txt here.</summary>
	public static int Main(string[] args) {
		// Only exactly the two arguments "--prefs PATH" choose the file; any other arguments fall
		// back to progress.txt.
		string prefs = args.Length == 2 && args[0] == "--prefs" ? args[1] : "progress.txt";
		Program program = new Program(Scene.Build(prefs));
		Console.WriteLine("Console host; progress is kept in " + prefs + ". " + Usage);
		// Runs the scene's starting frames before any command is read, so the first command meets
		// a started scene.
		program.Frames(2);
		string line;
		// The quit check comes first, so no further line is read once the game asks to quit; end
		// of input also ends the loop.
		while (!Application.isQuitRequested && (line = Console.ReadLine()) != null) {
			program.Run(line);
		}
		return 0;
	}

	public void Frames(int count) {
		for (int i = 0; i < count && !Application.isQuitRequested; i++) {
			EngineLoop.Step();
		}
	}

	/// <summary>Runs one typed command.</summary>
	public void Run(string line) {
		// Words are split on spaces only. Each command needs its exact word count, and anything
		// else prints the usage.
		string[] w = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		try {
			if (w.Length == 0) {
				return;
			} else if (w[0] == "wait" && w.Length == 2) {
				Frames(int.Parse(w[1]));
			} else if (w[0] == "key" && w.Length == 2) {
				Hold(Key(w[1]), 1);
			} else if (w[0] == "hold" && w.Length == 3) {
				Hold(Key(w[1]), int.Parse(w[2]));
			} else if (w[0] == "tap" && w.Length == 3) {
				// Press and release fall on separate frames, so the game sees the touch go down
				// and then come up.
				Input.PressMouse(Point(w, 1));
				Frames(1);
				Input.ReleaseMouse();
				Frames(1);
			} else if (w[0] == "swipe" && w.Length == 5) {
				Vector3 from = Point(w, 1), to = Point(w, 3);
				Input.PressMouse(from);
				Frames(1);
				// Eight moves, one a frame, at fractions 1/8 to 8/8, so the last lands exactly on
				// the end point; a swipe from 0 0 to 800 0 moves 100 a frame.
				for (int i = 1; i <= 8; i++) {
					Input.MoveMouse(Vector3.Lerp(from, to, i / 8f));
					Frames(1);
				}
				Input.ReleaseMouse();
				Frames(1);
			} else if (w[0] == "tilt" && w.Length == 4) {
				// No frame runs here; the new tilt takes effect on the frames of a later command.
				Input.acceleration = new Vector3(Number(w[1]), Number(w[2]), Number(w[3]));
			} else if (w[0] == "press" && w.Length >= 2) {
				// Every word after the method name is joined by single spaces into one string
				// argument.
				Press(w[1], w.Length > 2 ? string.Join(" ", w, 2, w.Length - 2) : null);
			} else if (w[0] == "alert" && w.Length == 2) {
				if (!EtceteraAndroidManager.AnswerAlert(w[1] == "cancel" ? null : w[1])) {
					Console.WriteLine("No open alert has that button");
				}
				Frames(1);
			} else if (w[0] == "app" && w.Length == 2 && (w[1] == "pause" || w[1] == "resume")) {
				EngineLoop.SendApplicationPause(w[1] == "pause");
				Frames(1);
			} else if (w[0] == "show" && w.Length == 1) {
				Console.Write(Show());
			} else {
				Console.WriteLine(Usage);
			}
		} catch (FormatException) {
			Console.WriteLine(Usage);
		} catch (ArgumentException) {
			Console.WriteLine("No such key; keys: Return, Space, Escape, LeftArrow, RightArrow, UpArrow, A, D, W");
		}
	}

	void Hold(KeyCode key, int frames) {
		Input.PressKey(key);
		// A hold of zero or fewer frames still lasts one frame, and the frame after the release
		// lets the game see the key come up.
		Frames(Math.Max(1, frames));
		Input.ReleaseKey(key);
		Frames(1);
	}

	static KeyCode Key(string name) {
		// Names must match the KeyCode member's case exactly.
		return (KeyCode)Enum.Parse(typeof(KeyCode), name);
	}

	static float Number(string word) {
		// The invariant culture makes "0.5" read the same whatever the system locale is.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	static Vector3 Point(string[] w, int at) {
		return new Vector3(Number(w[at]), Number(w[at + 1]), 0f);
	}

	/// <summary>
	/// A GUI button: calls that public method of GUIManager, as the scene's bindings do; the handlers it
	/// hands to the plug-ins' events are the plug-ins' to call, not a button's.
	/// </summary>
	void Press(string method, string argument) {
		// Refuses any method whose name starts with one of these prefixes or ends in
		// AlertButtonClickedEvent or AlertCancelledEvent.
		bool handler = Regex.IsMatch(method, "^(PlayGameServices|GoogleIAB|Chartboost|OnEveryplay)|Alert(ButtonClicked|Cancelled)Event$");
		// Looks only at public instance methods declared on GUIManager itself, not inherited ones.
		MethodInfo m = handler ? null : typeof(GUIManager).GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		int parameters = m == null ? -1 : m.GetParameters().Length;
		// With no argument, the method must take no parameters; with an argument, exactly one
		// string. A missing method gives -1, which matches neither.
		if (parameters != (argument == null ? 0 : 1) || (parameters == 1 && m.GetParameters()[0].ParameterType != typeof(string))) {
			Console.WriteLine("No such button: " + method + (argument == null ? string.Empty : " " + argument));
			return;
		}
		object result = m.Invoke(scene.gui, argument == null ? null : new object[] { argument });
		// Methods returning void give null here, so only a real return value is printed.
		if (result != null) {
			Console.WriteLine(result);
		}
		Frames(1);
	}

	/// <summary>The current screen, the visible labels and buttons, the score shown and the level state.</summary>
	public string Show() {
		List<string> lines = new List<string>();
		lines.Add("screen: " + scene.gui.getCurrentScreen().name);
		List<string> shown = new List<string>();
		foreach (GameObject o in EngineLoop.Objects) {
			dfControl control = o.GetComponent<dfControl>();
			if (!control || !control.IsVisible) {
				continue;
			}
			string text = control is dfButton b ? b.Text : (control is dfLabel l ? l.Text : (control is dfRichTextLabel r ? r.Text : null));
			if (!string.IsNullOrEmpty(text)) {
				// Markup tags such as <b> are removed before printing.
				lines.Add("  " + o.name + ": " + Regex.Replace(text, "<[^>]*>", string.Empty));
			} else if (control is dfButton button && button.BackgroundSprite != null) {
				lines.Add("  " + o.name + ": sprite " + button.BackgroundSprite);
			} else {
				shown.Add(o.name);
			}
		}
		// Inserted at index 1, so the list of visible controls without text comes right after the
		// screen line.
		lines.Insert(1, "  shown: " + string.Join(", ", shown));
		if (scene.gui.gameScore.activeInHierarchy) {
			string score = string.Empty;
			foreach (TextMesh t in new TextMesh[] { scene.gui.scoreText1, scene.gui.scoreText2, scene.gui.scoreText3, scene.gui.scoreText4, scene.gui.scoreText5, scene.gui.scoreText6, scene.gui.scoreText7, scene.gui.scoreText8 }) {
				// Hidden digits are skipped, so the score reads as only the characters whose
				// renderers are on.
				score += t.renderer.enabled ? t.text : string.Empty;
			}
			lines.Add("score: " + score);
		}
		OctagonManager om = scene.octagonManager;
		// The manager's zero-based level indices are printed one-based.
		lines.Add("level: current " + (om.GetCurrentLevelIndex() + 1) + ", finished " + (om.GetHighestFinishedLevelIndex() + 1)
			+ ", endless " + (om.IsEndlessMode() ? "on" : "off") + ", premium " + (om.IsPremium() ? "yes" : "no")
			+ ", sound " + (AudioManager.Instance.IsSoundEnabled() ? "on" : "off"));
		return string.Join(Environment.NewLine, lines) + Environment.NewLine;
	}
}
