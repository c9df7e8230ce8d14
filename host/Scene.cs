// The scene the engine would load, built in code: the game's real classes on their objects, with
// their public fields set as the scene sets them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Scene {
	public OctagonGenerator generator;
	public OctagonManager octagonManager;
	public AudioManager audioManager;
	public Player player;
	public Camera mainCamera;
	public GUIManager gui;

	/// <summary>
	/// Resets the engine and the plug-in stand-ins, loads the saved progress from prefsPath (in memory
	/// when null), builds the scene and wakes it. The first frame, which starts it, is the caller's.
	/// </summary>
	public static Scene Build(string prefsPath) {
		EngineLoop.Reset();
		PlayerPrefs.Load(prefsPath);
		Screen.width = 1280;
		Screen.height = 720;
		Screen.dpi = 320f;
		EngineLoop.BeginLoad();
		Scene scene = new Scene();

		scene.generator = new GameObject("OctagonGenerator").AddComponent<OctagonGenerator>();
		scene.generator.octagonRadius = 2f;
		scene.generator.octagonPartHeight = 0.2f;

		OctagonManager octagonManager = new GameObject("OctagonManager").AddComponent<OctagonManager>();
		octagonManager.octagonGenerator = scene.generator;
		octagonManager.octagonMaterial = new Material("OctagonMaterial");
		octagonManager.obstacleMaterial = new Material("ObstacleMaterial");
		octagonManager.finishPrefab = new GameObject("FinishPrefab");
		octagonManager.batch = new GameObject("StaticObjects").AddComponent<BatchManager>();
		scene.octagonManager = octagonManager;

		scene.audioManager = new GameObject("AudioManager").AddComponent<AudioManager>();
		foreach (FieldInfo field in typeof(AudioManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			int count = field.Name == "hitSounds" ? 3 : (field.Name == "mainMusics60" ? 2 : 1);
			AudioClip[] clips = new AudioClip[count];
			for (int i = 0; i < count; i++) {
				clips[i] = Clip(field.Name + (count > 1 ? i.ToString() : string.Empty));
			}
			field.SetValue(scene.audioManager, field.FieldType.IsArray ? (object)clips : clips[0]);
		}

		// The Player comes before GUIManager, whose Start disables it after the Player's Start has run.
		GameObject playerObject = new GameObject("Player");
		Player player = playerObject.AddComponent<Player>();
		playerObject.AddComponent<StripsManager>();
		playerObject.AddComponent<LensManager>().backgroundLensParticleSystem = Particles("BackgroundLens", playerObject);
		player.fountainLensParticleSystem = Particles("FountainLens", playerObject);
		player.playerBody = Child("PlayerBody", playerObject);
		player.playerBodyHull = Child("PlayerBodyHull", player.playerBody);
		player.playerShadow = Child("PlayerShadow", playerObject);
		player.playerShadow.AddComponent<MeshRenderer>().sharedMaterial = new Material("ShadowMaterial");
		player.playerBodySize = 0.5f;
		player.octagonGenerator = scene.generator;
		player.octagonManager = octagonManager;
		scene.mainCamera = Child("Main Camera", playerObject).AddComponent<Camera>();
		player.mainCamera = scene.mainCamera;
		scene.player = player;

		scene.gui = new GameObject("GUIManager").AddComponent<GUIManager>();
		player.guiManager = scene.gui;
		FillGui(scene);
		EngineLoop.EndLoad();
		return scene;
	}

	/// <summary>
	/// Each df field gets its own object named after the field, under the screen, or the panel inside
	/// one, whose name begins its name the longest, so that a hidden screen or panel hides it.
	/// </summary>
	static void FillGui(Scene scene) {
		GUIManager gui = scene.gui;
		GameObject uiRoot = new GameObject("UI Root");
		dfGUIManager guiRoot = uiRoot.AddComponent<dfGUIManager>();
		guiRoot.FixedHeight = 640;
		Dictionary<string, GameObject> screens = new Dictionary<string, GameObject>();
		FieldInfo[] fields = typeof(GUIManager).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		foreach (FieldInfo field in fields) {
			if (field.FieldType == typeof(dfPanel) && field.Name.EndsWith("Screen")) {
				screens[field.Name] = Child(field.Name, uiRoot);
				field.SetValue(gui, screens[field.Name].AddComponent<dfPanel>());
			}
		}
		gui.gameScore = Child("gameScore", uiRoot);
		foreach (FieldInfo field in fields) {
			Type type = field.FieldType;
			object value = null;
			if (field.GetValue(gui) != null) {
				continue;
			} else if (type == typeof(TextMesh)) {
				GameObject text = Child(field.Name, gui.gameScore);
				text.AddComponent<MeshRenderer>();
				value = text.AddComponent<TextMesh>();
			} else if (field.Name == "radialOctagonPrefab") {
				GameObject prefab = new GameObject("RadialOctagon");
				prefab.AddComponent<MeshFilter>();
				prefab.AddComponent<MeshRenderer>();
				prefab.AddComponent<RadialSprite>();
				value = prefab;
			} else if (type == typeof(GameObject)) {
				value = Child(field.Name, ScreenOf(field.Name, screens, uiRoot));
			} else if (typeof(dfControl).IsAssignableFrom(type)) {
				value = Child(field.Name, ScreenOf(field.Name, screens, uiRoot)).AddComponent(type);
				if (type == typeof(dfPanel)) {
					screens[field.Name] = ((dfPanel)value).gameObject;
				}
			} else if (type.IsArray) {
				Array controls = Array.CreateInstance(type.GetElementType(), 2);
				for (int i = 0; i < controls.Length; i++) {
					controls.SetValue(Child(field.Name + i, ScreenOf(field.Name, screens, uiRoot)).AddComponent(type.GetElementType()), i);
				}
				value = controls;
			} else if (type == typeof(GyroController)) {
				value = new GameObject("GyroController").AddComponent<GyroController>();
			}
			field.SetValue(gui, value);
		}
		gui.mainCamera = scene.mainCamera;
		gui.octagonManager = scene.octagonManager;
		gui.player = scene.player;
		gui.dfUIRootManager = guiRoot;
		// The score's fixed separators, between minutes and seconds and before the hundredths.
		gui.scoreText2.text = ":";
		gui.scoreText5.text = ".";
	}

	static GameObject ScreenOf(string name, Dictionary<string, GameObject> screens, GameObject uiRoot) {
		GameObject parent = uiRoot;
		int length = 0;
		foreach (KeyValuePair<string, GameObject> screen in screens) {
			// The alert view's buttons and labels are named alertView…, without "Screen".
			if ((name.StartsWith(screen.Key) || (screen.Key == "alertViewScreen" && name.StartsWith("alertView"))) && screen.Key.Length > length) {
				parent = screen.Value;
				length = screen.Key.Length;
			}
		}
		return parent;
	}

	static GameObject Child(string name, GameObject parent) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static ParticleSystem Particles(string name, GameObject parent) {
		GameObject particles = Child(name, parent);
		particles.AddComponent<MeshRenderer>();
		return particles.AddComponent<ParticleSystem>();
	}

	/// <summary>
	/// A blank clip: level music lasts as its set (30, 45 or 60 s), other music a minute, sounds half a second.
	/// </summary>
	static AudioClip Clip(string name) {
		float seconds = name.StartsWith("mainMusics30") ? 30f : (name.StartsWith("mainMusics45") ? 45f : (name.StartsWith("mainMusics60") ? 60f : (name.Contains("Sound") ? 0.5f : 60f)));
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}
}
