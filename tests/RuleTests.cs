// The rules the jobs rest on, grouped by the part that holds them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the saved progress rules on the manager and in PlayerPrefs. The current and last played
/// indexes are kept between 0 and one past the highest finished level.
/// </summary>
public class ProgressRuleTests : GameTest {
	[Fact]
	public void SetCurrentLevelIndexClampsToTheUnlockedRange() {
		// With the highest finished index at 2, the top playable index is 3. So 7 clamps down to 3
		// and -1 clamps up to 0, and the clamped value is what gets stored.
		StartWith("highestFinishedLevelIndex", 2);
		Manager.SetCurrentLevelIndex(7);
		Assert.Equal(3, Manager.GetCurrentLevelIndex());
		Manager.SetCurrentLevelIndex(-1);
		Assert.Equal(0, Manager.GetCurrentLevelIndex());
		Assert.Equal(0, PlayerPrefs.GetInt("currentLevelIndex"));
	}

	[Fact]
	public void StoredIndexesAreClampedOnLoadAndEndlessNeedsPremium() {
		// A fresh temp file is loaded as the prefs store before the values are set, so the scene
		// built from that path reads exactly these values.
		string path = System.IO.Path.GetTempFileName();
		PlayerPrefs.Load(path);
		PlayerPrefs.SetInt("highestFinishedLevelIndex", 4);
		PlayerPrefs.SetInt("currentLevelIndex", 9);
		PlayerPrefs.SetInt("lastPlayedLevelIndex", 9);
		PlayerPrefs.SetInt("isEndlessMode", 1);
		// With 4 finished, the stored 9s clamp to 5 on load. The stored endless flag is ignored
		// while the player isn't premium.
		OctagonManager loaded = Scene.Build(path).octagonManager;
		Assert.Equal(5, loaded.GetCurrentLevelIndex());
		Assert.Equal(5, loaded.GetLastPlayedLevelIndex());
		Assert.False(loaded.IsEndlessMode());
		// Only a scene built after premium is set keeps the stored endless flag.
		PlayerPrefs.SetInt("isPremium", 1);
		Assert.True(Scene.Build(path).octagonManager.IsEndlessMode());
	}

	[Fact]
	public void CutLevelProgressStopsAtMinusOneAndPullsTheIndexesBack() {
		// Cutting by 1 takes the highest index from 3 to 2 and the current index from 4 to 3. Last
		// played stays at 2 because it is already inside the new range.
		StartWith("highestFinishedLevelIndex", 3, "currentLevelIndex", 4, "lastPlayedLevelIndex", 2);
		Manager.CutLevelProgress(1);
		Assert.Equal(2, Manager.GetHighestFinishedLevelIndex());
		Assert.Equal(3, Manager.GetCurrentLevelIndex());
		Assert.Equal(2, Manager.GetLastPlayedLevelIndex());
		// Cutting by 10 bottoms out at -1 rather than -7. That drags current and last played down
		// to 0.
		Manager.CutLevelProgress(10);
		Assert.Equal(-1, Manager.GetHighestFinishedLevelIndex());
		Assert.Equal(0, Manager.GetCurrentLevelIndex());
		Assert.Equal(0, PlayerPrefs.GetInt("lastPlayedLevelIndex"));
	}

	[Fact]
	public void CloudProgressOnlyRaisesTheRecord() {
		StartWith("highestFinishedLevelIndex", 3);
		// A cloud value below the local record of 3 is ignored. A higher one replaces the record
		// and is saved locally.
		Manager.PlayServicesLoadCloudDataForKeySucceeded(0, "1");
		Assert.Equal(3, Manager.GetHighestFinishedLevelIndex());
		Manager.PlayServicesLoadCloudDataForKeySucceeded(0, "5");
		Assert.Equal(5, Manager.GetHighestFinishedLevelIndex());
		Assert.Equal(5, PlayerPrefs.GetInt("highestFinishedLevelIndex"));
	}

	[Fact]
	public void ResetProgressClearsTheRecordsAndTheCloud() {
		// After the reset, cloud slot 0 holds "-1", the same value as an empty local record.
		StartWith("highestFinishedLevelIndex", 3, "currentLevelIndex", 2, "longestTime", 12.5f);
		Run("press ShowGameCenter", "wait 2");
		Manager.ResetProgress();
		Assert.Equal(-1, Manager.GetHighestFinishedLevelIndex());
		Assert.Equal(0f, Manager.GetLongestTime());
		Assert.Equal(0f, PlayerPrefs.GetFloat("longestTime"));
		Assert.Equal("-1", PlayGameServices.cloudData[0]);
	}
}

public class PlayerRuleTests : GameTest {
	/// <summary>
	/// This origin is the pivot of the first octagon and of the floor that every level starts on.
	/// </summary>
	static readonly Vector2 centre = new Vector2(0f, 0f);

	[Fact]
	public void LevelSpeedFollowsTheLevelIndex() {
		// Finishing 70 levels lets every index in the table below be chosen without clamping.
		StartWith("highestFinishedLevelIndex", 70);
		// The expected max speed is the table value times 60. For example, index 40 gives 60 and
		// index 3 gives 35.7, each checked to 3 decimals.
		Dictionary<int, float> speeds = new Dictionary<int, float> { { 3, 0.595f }, { 10, 0.75f }, { 20, 0.85f }, { 40, 1f }, { 50, 1.015f }, { 60, 1.025f } };
		foreach (KeyValuePair<int, float> level in speeds) {
			Manager.SetCurrentLevelIndex(level.Key);
			// The reset is what rereads the level index into maxSpeed, so it must come after each
			// index change.
			scene.player.ResetPlayer();
			Assert.Equal(level.Value * 60f, scene.player.maxSpeed, 3);
		}
	}

	[Fact]
	public void TheRunnerFallsOnlyWhenIdleAndPastDistanceOne() {
		// With no walls at all, the runner is still short of z = 1 after 30 frames and there is no
		// game over yet. After 30 more frames it has fallen.
		PlayFirstLevel();
		ClearLevel();
		Run("wait 30");
		Assert.True(Z < 1f);
		Assert.Null(Playing(n => n == "gameOverSound"));
		Run("wait 30");
		Assert.NotNull(Playing(n => n == "gameOverSound"));

		Start(null);
		PlayFirstLevel();
		ClearLevel();
		// The only floor runs from z = 0 to 4. A jump from z ≥ 1.5 must carry the runner past 4
		// without falling, and it falls after landing beyond the floor.
		Part(centre, 0, 0f, 4f).SetAsOctagonPart();
		while (Z < 1.5f) {
			host.Frames(1);
		}
		Run("key UpArrow");
		bool overGapInFlight = false;
		for (int i = 0; i < 15; i++) {
			host.Frames(1);
			overGapInFlight |= Z > 4f && Playing(n => n == "gameOverSound") == null;
		}
		Assert.True(overGapInFlight);
		Run("wait 10");
		Assert.NotNull(Playing(n => n == "gameOverSound"));
	}

	[Fact]
	public void AnObstacleCountsOnceAndTheNextOneEscalates() {
		PlayFirstLevel();
		ClearLevel();
		Walls(centre, 0);
		// One obstacle spans z 20 to 35 and the next spans 50 to 52. Crossing the first should
		// give hitSounds0 and no second sound; reaching the next should give hitSounds1.
		Part(centre, 0, 20f, 35f).SetAsObstacle(OctagonPart.ObstacleJoinType.None);
		Part(centre, 0, 50f, 52f).SetAsObstacle(OctagonPart.ObstacleJoinType.None);
		HashSet<string> heard = new HashSet<string>();
		while (Z < 45f) {
			host.Frames(1);
			heard.Add(Playing(n => n.StartsWith("hitSounds")));
		}
		// A null entry comes from frames where no hit sound plays. Together with hitSounds0 as the
		// only other entry, it shows the long obstacle never escalated.
		Assert.Equal(new[] { null, "hitSounds0" }, heard.OrderBy(n => n));
		while (Z < 60f) {
			host.Frames(1);
			heard.Add(Playing(n => n == "hitSounds1"));
		}
		Assert.Contains("hitSounds1", heard);
	}

	/// <summary>Each move with the walls it needs, the key, and where it ends.</summary>
	[Fact]
	public void EveryMoveEndsWhereItsPivotAndSidePutTheRunner() {
		OctagonGenerator g = null;
		// The seven moves are two sidesteps onto neighbouring octagons, two rotations in place,
		// two onto outer octagons, and the UpArrow flip to side 4.
		for (int move = 0; move < 7; move++) {
			// The scene restarts for each move so that every move starts from side 0 at the
			// centre.
			Start(null);
			g = scene.generator;
			Vector2[] pivots = { g.LeftPivot(centre, 0), g.RightPivot(centre, 0), centre, centre, g.LeftOuterPivot(centre, 0), g.RightOuterPivot(centre, 0), centre };
			int[] sides = { 0, 0, 7, 1, 1, 7, 4 };
			string[] keys = { "LeftArrow", "RightArrow", "LeftArrow", "RightArrow", "LeftArrow", "RightArrow", "UpArrow" };
			PlayFirstLevel();
			ClearLevel();
			Walls(centre, 0);
			// The target wall sits at the move's pivot on its end side, for example side 7 at the
			// centre for LeftArrow, which ends at 315°.
			Walls(pivots[move], sides[move]);
			Run("wait 60", "key " + keys[move]);
			Vector3 last = scene.player.playerBody.transform.position;
			for (int i = 0; i < 30; i++) {
				host.Frames(1);
				Vector3 body = scene.player.playerBody.transform.position;
				// A shift of 0.6 or more between frames counts as a jump, so the move must animate
				// smoothly.
				Assert.True(((Vector2)body - (Vector2)last).magnitude < 0.6f, keys[move] + " to side " + sides[move] + " jumps at frame " + i);
				last = body;
			}
			Assert.Equal(pivots[move].x, scene.player.transform.position.x, 3);
			Assert.Equal(pivots[move].y, scene.player.transform.position.y, 3);
			// The end angle is side × 45°, for example side 4 gives 180°.
			Assert.Equal(sides[move] * 45f, scene.player.transform.eulerAngles.z, 2);
		}
	}

	void PlayInAWholeOctagon() {
		PlayFirstLevel();
		ClearLevel();
		// Walls on all eight sides mean every rotation and flip lands on a wall.
		Walls(centre, 0, 1, 2, 3, 4, 5, 6, 7);
	}

	[Fact]
	public void HeldKeysRepeatAfterHalfASecondAndAPressDuringAMoveWaits() {
		PlayInAWholeOctagon();
		// One move left takes side 0 to side 7, which is 315°.
		Run("hold LeftArrow 20", "wait 20");
		Assert.Equal(315f, scene.player.transform.eulerAngles.z, 2);
		// At once, again after 0.5 s, and once more as the key, still held, waits for that move's end.
		Run("hold LeftArrow 40", "wait 20");
		Assert.Equal(180f, scene.player.transform.eulerAngles.z, 2);
		// Starting at 180°, the second press arrives mid-move and runs afterwards, so both count:
		// 180 + 90 = 270°.
		Run("key RightArrow", "key RightArrow", "wait 30");
		Assert.Equal(270f, scene.player.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void TapsAndSwipesMoveAndFlipByScreenHalf() {
		PlayInAWholeOctagon();
		// A leftward swipe rotates left to 315°. An upward swipe then flips by 180° to 135°.
		Run("swipe 900 300 700 300", "wait 15");
		Assert.Equal(315f, scene.player.transform.eulerAngles.z, 2);
		Run("swipe 600 200 600 400", "wait 25");
		Assert.Equal(135f, scene.player.transform.eulerAngles.z, 2);
		Manager.SetSwipeControls(false);
		// With swipes off, the left tap goes 135 to 90, then two right taps reach 180.
		Run("tap 300 100", "wait 15", "tap 1000 100", "wait 15", "tap 1000 100", "wait 15");
		Assert.Equal(180f, scene.player.transform.eulerAngles.z, 2);
		// A tap at this spot leaves the angle at 180°.
		Run("tap 1275 715", "wait 15");
		Assert.Equal(180f, scene.player.transform.eulerAngles.z, 2);
		// A tap at y 600 flips 180° to 0°. The modulo accepts 360 as well as 0.
		Run("tap 300 600", "wait 25");
		Assert.Equal(0f, scene.player.transform.eulerAngles.z % 360f, 2);
	}
}

public class GeneratorRuleTests : GameTest {
	/// <summary>
	/// The level starts at the origin on side 0, and the generator moves the finish pivot and side
	/// through the refs.
	/// </summary>
	List<OctagonPart> Generate(int levelIndex, bool endless, out float length, out Vector2 finishPivot, out int finishSide) {
		List<OctagonPart> parts = new List<OctagonPart>();
		finishPivot = new Vector2(0f, 0f);
		finishSide = 0;
		length = scene.generator.GenerateLevel(levelIndex, endless, parts, ref finishPivot, ref finishSide);
		return parts;
	}

	/// <summary>From the floor at z = 0, each next stretch lies one move away and overlaps by more than that move covers.</summary>
	[Fact]
	public void TheWayLeadsFromTheFloorToTheFinish() {
		// Index -1 is run in endless mode, alongside a first and a harder normal level.
		foreach (int levelIndex in new[] { 0, 25, -1 }) {
			float length;
			Vector2 finishPivot;
			int finishSide;
			List<OctagonPart> walls = Generate(levelIndex, levelIndex < 0, out length, out finishPivot, out finishSide).Where(p => !p.IsObstacle()).ToList();
			// Single fails unless exactly one wall starts at z = 0.
			OctagonPart at = walls.Single(p => p.GetFromPos() == 0f);
			Assert.Equal(0, at.GetSide());
			Assert.Equal(0f, at.GetPivot().magnitude);
			while (at.GetToPos() < length) {
				OctagonPart from = at;
				// A step needs a later-ending wall, reachable by some move, that overlaps the
				// current one by more than 21.2 for a flip or 10.6 for a sideways move. First
				// throws and fails the test if no such wall exists.
				at = walls.First(p => p.GetToPos() > from.GetToPos() && p.GetFromPos() >= from.GetFromPos() && MoveKey(from.GetPivot(), from.GetSide(), p) != KeyCode.None
					&& from.GetToPos() - p.GetFromPos() > (MoveKey(from.GetPivot(), from.GetSide(), p) == KeyCode.UpArrow ? 21.2f : 10.6f));
			}
			Assert.Equal(finishSide, at.GetSide());
			Assert.Equal(0f, (at.GetPivot() - finishPivot).magnitude, 3);
		}
	}

	[Fact]
	public void ObstaclesStandOnWallsAndJoinTheirNeighbours() {
		float length;
		Vector2 pivot;
		int side;
		List<OctagonPart> parts = Generate(25, false, out length, out pivot, out side);
		List<OctagonPart> obstacles = parts.Where(p => p.IsObstacle()).ToList();
		Assert.NotEmpty(obstacles);
		foreach (OctagonPart o in obstacles) {
			Assert.Equal(9, o.gameObject.layer);
			// Each obstacle (layer 9) must lie inside a wall (layer 8) with the same pivot and
			// side.
			Assert.Contains(parts, w => !w.IsObstacle() && w.gameObject.layer == 8 && w.GetSide() == o.GetSide() && Same(w.GetPivot(), o.GetPivot()) && w.GetFromPos() <= o.GetFromPos() && o.GetToPos() <= w.GetToPos());
			bool left = obstacles.Any(n => Same(n.GetPivot(), o.GetPivot()) && n.GetSide() == scene.generator.LeftInnerSide(o.GetSide()) && n.GetFromPos() < o.GetToPos() && o.GetFromPos() < n.GetToPos());
			bool right = obstacles.Any(n => Same(n.GetPivot(), o.GetPivot()) && n.GetSide() == scene.generator.RightInnerSide(o.GetSide()) && n.GetFromPos() < o.GetToPos() && o.GetFromPos() < n.GetToPos());
			// The expected mesh comes from overlapping obstacles on the inner sides. For example,
			// a left neighbour only gives ObstacleMeshLeft.
			string join = left ? (right ? "LeftRight" : "Left") : (right ? "Right" : "None");
			Assert.Equal("ObstacleMesh" + join, o.GetComponent<MeshFilter>().sharedMesh.name);
		}
	}

	[Fact]
	public void RegenerationGivesANewLayoutAndHigherLevelsAreHarderAndLonger() {
		float[] length = new float[2], obstacles = new float[2], wallLength = new float[2];
		string first = null;
		// Even runs build level 0 and odd runs build level 25, three of each.
		for (int i = 0; i < 6; i++) {
			int hard = i % 2;
			Vector2 pivot;
			int side;
			float levelLength;
			List<OctagonPart> parts = Generate(hard * 25, false, out levelLength, out pivot, out side);
			string layout = string.Join(";", parts.Select(p => p.GetSide() + "@" + p.GetFromPos()));
			// Each layout is compared with the most recent level 0 layout, which is null on the
			// first run.
			Assert.NotEqual(first, layout);
			first = hard == 0 ? layout : first;
			length[hard] = levelLength;
			// Obstacles per unit of length and mean wall length are summed over three runs for
			// each level.
			obstacles[hard] += parts.Count(p => p.IsObstacle()) / levelLength;
			wallLength[hard] += parts.Where(p => !p.IsObstacle()).Average(p => p.GetToPos() - p.GetFromPos());
		}
		Assert.True(length[1] > length[0]);
		Assert.True(obstacles[1] > obstacles[0]);
		Assert.True(wallLength[1] < wallLength[0]);
	}
}

public class AudioRuleTests : GameTest {
	int Sources(string clip) {
		// Counts the sources on the audio manager that are playing the named clip right now.
		return scene.audioManager.gameObject.GetComponents<AudioSource>().Count(s => s.isPlaying && s.clip.name == clip);
	}

	[Fact]
	public void HitSoundsEscalateThenRepeatTheLastUntilTheNextLevel() {
		for (int i = 0; i < 4; i++) {
			scene.audioManager.HitObstacle();
		}
		// Four hits play clips 0, 1, 2, 2, because the last clip repeats.
		Assert.Equal(new[] { 1, 1, 2 }, new[] { Sources("hitSounds0"), Sources("hitSounds1"), Sources("hitSounds2") });
		scene.audioManager.StartLevel();
		scene.audioManager.HitObstacle();
		// StartLevel restarts the sequence, so hitSounds0 plays again while the first copy is
		// still sounding.
		Assert.Equal(2, Sources("hitSounds0"));
	}

	[Fact]
	public void EndlessMusicRotatesThroughTheSixtySecondClips() {
		Manager.SetEndlessMode(true);
		scene.audioManager.StartLevel();
		string first = Playing(n => n.StartsWith("mainMusics60"));
		// After the first wait a different clip plays, and after the second the first clip is
		// back.
		Run("wait 3610");
		string second = Playing(n => n.StartsWith("mainMusics60"));
		Assert.NotNull(second);
		Assert.NotEqual(first, second);
		Run("wait 3600");
		Assert.Equal(first, Playing(n => n.StartsWith("mainMusics60")));
	}
}

public class ScreenRuleTests : GameTest {
	string Score() {
		string shown = host.Show();
		int at = shown.IndexOf("score: ");
		// The 7 skips the "score: " text, and the value runs to the end of that line.
		return shown.Substring(at + 7, shown.IndexOf('\n', at) - at - 7).Trim();
	}

	[Fact]
	public void ScoreShowsThePerCentRunOrTheTime() {
		PlayFirstLevel();
		float length = Manager.GetLevelLength();
		// The label takes time first and distance second. Half the level shows 50.00%, and a
		// distance past the end shows nothing.
		scene.gui.UpdateScoreLabel(0f, length / 2f);
		Assert.Equal("50.00%", Score());
		scene.gui.UpdateScoreLabel(0f, length * 0.05f);
		Assert.Equal("5.00%", Score());
		scene.gui.UpdateScoreLabel(0f, length * 1.2f);
		Assert.Equal(string.Empty, Score());
		Manager.SetEndlessMode(true);
		scene.gui.UpdateScoreLabel(65.25f, 0f);
		// Endless mode shows the time, with minutes only from 60 s up.
		Assert.Equal("1:05.25s", Score());
		scene.gui.UpdateScoreLabel(7.5f, 0f);
		Assert.Equal("7.50s", Score());
	}

	void FailOnce() {
		// With the level cleared the runner falls, and Return restarts from the game over screen.
		ClearLevel();
		WaitFor("gameOverScreen", 300);
		Run("key Return");
	}

	[Fact]
	public void FreePlayersGetAnInterstitialAfterFiveFailuresAndPremiumPlayersNone() {
		PlayFirstLevel();
		for (int i = 0; i < 4; i++) {
			FailOnce();
		}
		Assert.DoesNotContain("Cached Interstitial", Printed);
		// The fifth failure is the first to ask for an interstitial. None is cached, so the sixth
		// shows a blank one, which leaves no modal screen behind.
		FailOnce();
		Assert.Contains("don't have Cached Interstitial", Printed);
		FailOnce();
		Run("wait 3");
		Assert.Contains("Interstitial: a blank interstitial shows", Printed);
		Assert.False(Visible("modalScreen"));

		StartWith("isPremium", 1);
		PlayFirstLevel();
		for (int i = 0; i < 6; i++) {
			FailOnce();
		}
		Run("key Escape", "key Escape", "press QuitGame", "wait 2");
		// Only the log after the last platform line is checked, so the free run's requests are
		// left out.
		Assert.DoesNotContain("Cached Interstitial", Printed.Substring(Printed.LastIndexOf("Ads: Platform")));
		Assert.DoesNotContain("Ad: a video ad shows", Printed);
	}

	[Fact]
	public void FinishAsksForReviewOnceEnoughLevelsAreFinished() {
		// With four levels finished, reaching the finish shows the review prompt once and counts
		// it.
		StartWith("highestFinishedLevelIndex", 3, "currentLevelIndex", 4);
		PlayFirstLevel();
		FollowWay(6000);
		Assert.Equal("finishScreen", ScreenName);
		Assert.Contains("Review prompt: RATE OCTAGON", Printed);
		Assert.Equal(1, PlayerPrefs.GetInt("askForReviewShowCount"));
		Assert.DoesNotContain("Cached Interstitial", Printed);
	}

	[Fact]
	public void RestoreAndAnAlreadyOwnedItemGrantPremium() {
		GoogleIAB.AnswerPaidForTest(true);
		// Restoring a paid purchase grants premium, shows a toast and returns to the main menu.
		Run("press ShowPremium", "press RestorePurchase", "wait 2");
		Assert.Contains("Toast: Previous purchase of Premium restored", Printed);
		Assert.True(Manager.IsPremium());
		Assert.Equal("mainMenuScreen", ScreenName);

		Start(null);
		GoogleIAB.AnswerPaidForTest(true);
		// Buying an item that is already owned grants premium too, but with a different toast.
		Run("press ShowPremium", "press PurchasePremium", "wait 2");
		Assert.Contains("Toast: You have already purchased Premium and it was now restored", Printed);
		Assert.True(Manager.IsPremium());
	}
}
