/*
 * Plays the game's sound effects and background music from one component, reachable through a
 * static Instance that Awake sets and OnDestroy clears. Effects go through a pool of five
 * AudioSources in PlaySoundClip. Music uses one source for the level, menu, game-over and finish
 * tracks, and a separate looping source for pause music. Game code calls StartLevel, PauseGame,
 * ResumeGame, GameOver, Finish and EnterMainMenu to switch tracks, and in endless mode Update
 * chains the 60 clips whenever one ends. The sound on/off choice is stored in PlayerPrefs and
 * applied as the global listener volume.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour {

	private static AudioManager instance = null;
	public static AudioManager Instance {
		get { return instance;}
	}

	// Sound fx.
	public AudioClip clickSound;
	public AudioClip finishSound;
	public AudioClip flipSound;
	public AudioClip gameOverSound;
	public AudioClip[] hitSounds;
	public AudioClip leftSwipeSound;
	public AudioClip rightSwipeSound;
	public AudioClip rotateSound;

	// Music clips.
	public AudioClip[] endingMusics;
	public AudioClip finishMusic;
	public AudioClip gameOverMusic;
	public AudioClip[] mainMusics30;
	public AudioClip[] mainMusics45;
	public AudioClip[] mainMusics60;
	public AudioClip mainMenuMusic;
	public AudioClip pauseMusic;

	AudioSource musicSource;
	AudioSource pauseMusicSource;
	List<AudioSource> soundSources;
	bool isSoundEnabled;
	/// <summary>
	/// Next position in mainMusics60, wrapping to 0 after the last clip; endless mode and levels
	/// from index 5 on share it, so the sequence carries on from level to level.
	/// </summary>
	int last60sClipIndex;
	int obstacleHitCount;
	bool playingEndlessLevel;
	bool endlessMusicPaused;

	void Awake() {
		instance = this;

		soundSources = new List<AudioSource>();
		for (int i = 0; i < 5; i++) {
			soundSources.Add(gameObject.AddComponent<AudioSource>());		
		}

		musicSource = gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;

		pauseMusicSource = gameObject.AddComponent<AudioSource>();
		pauseMusicSource.loop = true;
		pauseMusicSource.clip = pauseMusic;

		isSoundEnabled = true;
		if (PlayerPrefs.HasKey("soundEnabled")) {
			isSoundEnabled = PlayerPrefs.GetInt("soundEnabled") != 0;
		}
		AudioListener.volume = isSoundEnabled ? 1.0f : 0.0f;

		// Rounds a random value to a start index in 0..Length-1; with three clips and Random.value
		// 0.8 this gives (int)(1.6 + 0.5) = 2.
		last60sClipIndex = (int)((Random.value * (mainMusics60.Length - 1)) + .5);
		playingEndlessLevel = false;
	}

	void Start () {
	}

	void Update () {
		// Level music does not loop, so in endless mode a finished clip is replaced by the next
		// one; pausing clears the flag because a paused source also reports that it is not
		// playing.
		if (!musicSource.isPlaying && playingEndlessLevel) {
			Debug.Log("dfGUICamera");
			musicSource.clip = mainMusics60[last60sClipIndex];
			last60sClipIndex++;
			if (last60sClipIndex > mainMusics60.Length - 1) {
				last60sClipIndex = 0;
			}
			musicSource.Play();
		}
	}

	void OnDestroy() {
		instance = null;
	}

	void PlaySoundClip(AudioClip clip, float volume) {
		int i = 0;
		// Takes the first idle source and moves it to the end of the list, so the front of the
		// list holds the source that was started longest ago.
		foreach (AudioSource soundSource in soundSources) {
			if (!soundSource.isPlaying) {
				soundSources.RemoveAt(i);
				soundSources.Add(soundSource);

				soundSource.volume = volume;
				soundSource.clip = clip;
				soundSource.Play();

				// Returning right after changing the list keeps the foreach from stepping on
				// through a modified list, which would throw.
				return;
			}
			i++;
		}
		// When all five sources are busy, the one started longest ago is cut off and reused.
		AudioSource s = soundSources[0];
		soundSources.RemoveAt(0);
		soundSources.Add(s);

		s.volume = volume;
		s.clip = clip;
		s.Play();
	}

	public void HitObstacle() {
		PlaySoundClip(hitSounds[obstacleHitCount], 1.0f);

		// Hit sounds escalate and then stay on the last clip: with three clips, hits play 0, 1, 2,
		// 2 and so on until StartLevel resets the count.
		obstacleHitCount++;
		if (obstacleHitCount > hitSounds.Length - 1) {
			obstacleHitCount = hitSounds.Length - 1;
		}
	}

	public void MoveLeft() {
		PlaySoundClip(leftSwipeSound, 1.0f);
	}

	public void MoveRight() {
		PlaySoundClip(rightSwipeSound, 1.0f);
	}

	public void Flip() {
		PlaySoundClip(flipSound, 1.0f);
	}

	public void FallDown() {
		PlaySoundClip(gameOverSound, 1.0f);
	}

	public void FinishLine() {
		PlaySoundClip(finishSound, 1.0f);
	}

	public void StartLevel() {
		obstacleHitCount = 0;

		int i = 0;
		if (OctagonManager.Instance.IsEndlessMode()) {
			playingEndlessLevel = true;
			musicSource.clip = mainMusics60[last60sClipIndex];
			last60sClipIndex++;
			if (last60sClipIndex > mainMusics60.Length - 1) {
				last60sClipIndex = 0;
			}
		} else if (OctagonManager.Instance.GetCurrentLevelIndex() < 2) {
			i = (int)((Random.value * (mainMusics30.Length - 1)) + .5);
			musicSource.clip = mainMusics30[i];
		} else if (OctagonManager.Instance.GetCurrentLevelIndex() < 5) {
			i = (int)((Random.value * (mainMusics45.Length - 1)) + .5);
			musicSource.clip = mainMusics45[i];
		} else {
			musicSource.clip = mainMusics60[last60sClipIndex];
			last60sClipIndex++;
			if (last60sClipIndex > mainMusics60.Length - 1) {
				last60sClipIndex = 0;
			}
		}

		// Looping is turned off so that Update can see when a clip ends in endless mode; menu,
		// game-over and finish music turn it back on.
		musicSource.loop = false;
		musicSource.Play();
	}

	public void PauseGame() {
		playingEndlessLevel = false;
		musicSource.Pause();
		pauseMusicSource.Play();
	}

	public void ResumeGame() {
		playingEndlessLevel = OctagonManager.Instance.IsEndlessMode();
		musicSource.Play();
		pauseMusicSource.Stop();
	}

	public void EnterMainMenu() {
		pauseMusicSource.Stop();
		playingEndlessLevel = false;
		musicSource.loop = true;
		musicSource.clip = mainMenuMusic;
		musicSource.Play();
	}

	public void GameOver() {
		playingEndlessLevel = false;
		musicSource.loop = true;
		musicSource.clip = gameOverMusic;
		musicSource.Play();
	}

	public void PauseMusic() {
		// As in PauseGame, the flag is cleared so Update keeps the paused clip; ResumeMusic gives it back.
		endlessMusicPaused |= playingEndlessLevel;
		playingEndlessLevel = false;
		musicSource.Pause();
	}

	public void ResumeMusic() {
		playingEndlessLevel |= endlessMusicPaused;
		endlessMusicPaused = false;
		musicSource.Play();
	}

	public void Finish() {
		playingEndlessLevel = false;
		musicSource.loop = true;
		musicSource.clip = finishMusic;
		musicSource.Play();
	}

	public bool IsSoundEnabled() {
		return isSoundEnabled;
	}

	public void SetSoundEnabled(bool enabled) {
		isSoundEnabled = enabled;
		// Muting works through the global listener volume, which silences the effects and the
		// music together.
		AudioListener.volume = isSoundEnabled ? 1.0f : 0.0f;

		PlayerPrefs.SetInt("soundEnabled", isSoundEnabled ? 1 : 0);
	}

}
