// What every test shares: a fresh scene built by the host, typed commands, and the printed output.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	protected Scene scene;
	protected Program host;

	protected GameTest() {
		Console.SetOut(output);
		Start(null);
	}

	public void Dispose() {
		Console.SetOut(console);
	}

	/// <summary>Builds the scene afresh on the saved progress in prefsPath (in memory when null) and runs its first frame.</summary>
	protected void Start(string prefsPath) {
		scene = Scene.Build(prefsPath);
		host = new Program(scene);
		host.Frames(2);
	}

	/// <summary>Saved progress from an earlier run, then the game started on it.</summary>
	protected void StartWith(params object[] keysAndValues) {
		string path = Path.GetTempFileName();
		PlayerPrefs.Load(path);
		for (int i = 0; i < keysAndValues.Length; i += 2) {
			if (keysAndValues[i + 1] is float f) {
				PlayerPrefs.SetFloat((string)keysAndValues[i], f);
			} else {
				PlayerPrefs.SetInt((string)keysAndValues[i], (int)keysAndValues[i + 1]);
			}
		}
		Start(path);
	}

	protected void Run(params string[] commands) {
		foreach (string command in commands) {
			host.Run(command);
		}
	}

	protected string Printed { get { return output.ToString(); } }
	protected string ScreenName { get { return scene.gui.getCurrentScreen().name; } }
	protected OctagonManager Manager { get { return scene.octagonManager; } }
	protected float Z { get { return scene.player.transform.position.z; } }

	protected T Find<T>(string name) where T : Component {
		foreach (GameObject o in EngineLoop.Objects) {
			if (o.name == name && o.GetComponent<T>()) {
				return o.GetComponent<T>();
			}
		}
		return null;
	}

	/// <summary>From the main menu into play: the start screen, the level, and the controls help closed.</summary>
	protected void PlayFirstLevel() {
		Run("key Return", "key Return", "key Space");
	}

	protected string Text(string name) {
		dfControl c = Find<dfControl>(name);
		return c is dfButton b ? b.Text : (c is dfLabel l ? l.Text : ((dfRichTextLabel)c).Text);
	}

	protected bool Visible(string name) {
		return Find<dfControl>(name).IsVisible;
	}

	/// <summary>Runs frames until that screen shows, at most maxFrames.</summary>
	protected void WaitFor(string screen, int maxFrames) {
		for (int i = 0; i < maxFrames && ScreenName != screen; i++) {
			host.Frames(1);
		}
		Assert.Equal(screen, ScreenName);
	}

	/// <summary>Takes the generated level away, so a test lays its own walls.</summary>
	protected void ClearLevel() {
		foreach (OctagonPart p in Parts(false)) {
			UnityEngine.Object.Destroy(p.gameObject);
		}
		foreach (OctagonPart p in Parts(true)) {
			UnityEngine.Object.Destroy(p.gameObject);
		}
	}

	protected OctagonPart Part(Vector2 pivot, int side, float from, float to) {
		OctagonPart part = new GameObject("test part").AddComponent<OctagonPart>();
		part.SetPart(pivot, side, from, to);
		return part;
	}

	protected void Walls(Vector2 pivot, params int[] sides) {
		foreach (int side in sides) {
			Part(pivot, side, 0f, 5000f).SetAsOctagonPart();
		}
	}

	/// <summary>The clip a source of the AudioManager plays now, or null.</summary>
	protected string Playing(Func<string, bool> which) {
		foreach (AudioSource s in scene.audioManager.gameObject.GetComponents<AudioSource>()) {
			if (s.isPlaying && which(s.clip.name)) {
				return s.clip.name;
			}
		}
		return null;
	}

	protected List<OctagonPart> Parts(bool obstacles) {
		List<OctagonPart> parts = new List<OctagonPart>();
		foreach (GameObject o in EngineLoop.Objects) {
			OctagonPart p = o.GetComponent<OctagonPart>();
			if (p && p.IsObstacle() == obstacles) {
				parts.Add(p);
			}
		}
		return parts;
	}

	protected static bool Same(Vector2 a, Vector2 b) {
		return (a - b).magnitude < 1e-3f;
	}

	/// <summary>The key that takes a runner on (pivot, side) to the part, or None when no move does.</summary>
	protected KeyCode MoveKey(Vector2 pivot, int side, OctagonPart to) {
		OctagonGenerator g = scene.generator;
		Vector2 p = to.GetPivot();
		int s = to.GetSide();
		if ((s == side && Same(p, g.LeftPivot(pivot, side))) || (Same(p, pivot) && s == g.LeftInnerSide(side)) || (s == g.LeftOuterSide(side) && Same(p, g.LeftOuterPivot(pivot, side)))) {
			return KeyCode.LeftArrow;
		}
		if ((s == side && Same(p, g.RightPivot(pivot, side))) || (Same(p, pivot) && s == g.RightInnerSide(side)) || (s == g.RightOuterSide(side) && Same(p, g.RightOuterPivot(pivot, side)))) {
			return KeyCode.RightArrow;
		}
		return Same(p, pivot) && s == g.OpposingSide(side) ? KeyCode.UpArrow : KeyCode.None;
	}

	/// <summary>
	/// Plays as a runner who reacts in time: once the next stretch of the way lies under the runner's
	/// z, presses the key of the move onto it. Stops when the game screen is left.
	/// </summary>
	protected void FollowWay(int maxFrames) {
		Vector2 pivot = new Vector2(0f, 0f);
		int side = 0;
		for (int frame = 0; frame < maxFrames && ScreenName == "gameScreen"; frame++) {
			float z = Z;
			List<OctagonPart> walls = Parts(false);
			OctagonPart current = walls.Find(w => Same(w.GetPivot(), pivot) && w.GetSide() == side && w.GetFromPos() <= z && z < w.GetToPos());
			OctagonPart next = current ? walls.Find(w => w.GetToPos() > current.GetToPos() && w.GetFromPos() <= z && MoveKey(pivot, side, w) != KeyCode.None) : null;
			if (next) {
				Run("key " + MoveKey(pivot, side, next));
				pivot = next.GetPivot();
				side = next.GetSide();
			} else {
				host.Frames(1);
			}
		}
	}
}
