// One short test a job of shared/JOBS.md, driven through the host as a player would.
using System;
using System.IO;
using System.Linq;
using ChartboostSDK;
using UnityEngine;
using Xunit;

public class JobTests : GameTest {
	/// <summary>
	/// Gives the moment that many days before now as float seconds since a fixed epoch, the form
	/// stored under lastLevelCutTime. The float rounding costs far less than the hour-level checks
	/// can notice.
	/// </summary>
	static float DaysAgo(double days) {
		return (float)DateTime.Now.AddDays(-days).Subtract(new DateTime(2014, 1, 1)).TotalSeconds;
	}

	/// <summary>
	/// A saved highest finished level of 0 with no cut time gives the main menu its warning
	/// countdown, checked only as 23 or 24 hours and some minutes.
	/// </summary>
	[Fact]
	public void StartShowsTheMainMenuWithMusicSoundVersionPremiumCornerAndCountdown() {
		StartWith("highestFinishedLevelIndex", 0);
		Assert.Equal("mainMenuScreen", ScreenName);
		Assert.NotNull(Playing(n => n == "mainMenuMusic"));
		Assert.Equal("wSBSpeakerOn_r", Find<dfButton>("mainMenuScreenSoundButton").BackgroundSprite);
		Assert.Equal("1.1.9", Text("versionLabel"));
		Assert.True(Visible("premiumCorner"));
		Assert.True(Visible("mainMenuScreenWarningTimeLabel"));
		Assert.Matches("^2[34]:[0-5][0-9]$", Text("mainMenuScreenWarningTimeLabel"));
		// The alert text is in Printed because the base class redirected Console.Out into its
		// captured writer.
		Assert.Contains("Alert: SWIPE CONTROLS", Printed);
	}

	[Fact]
	public void DraggingTheMenuOctagonPicksTheModeAndEndlessNeedsPremium() {
		// The drag from y 200 to 650 selects endless mode and the reverse drag selects classic;
		// the five frames after each let the menu show the matching panel.
		Run("swipe 640 200 640 650", "wait 5");
		Assert.True(Manager.IsEndlessMode());
		Assert.True(Visible("mainMenuScreenEndlessPanel"));
		// Without premium, confirming endless opens the premium screen and drops the mode back to
		// classic.
		Run("key Return");
		Assert.Equal("premiumScreen", ScreenName);
		Assert.False(Manager.IsEndlessMode());
		Run("press HidePremium", "swipe 640 650 640 200", "wait 5");
		Assert.False(Manager.IsEndlessMode());
		Assert.True(Visible("mainMenuScreenClassicPanel"));
	}

	[Fact]
	public void StartScreenTellsLevelsFinishedOrThePracticeLevel() {
		Run("tap 400 300");
		Assert.Equal("startGameScreen", ScreenName);
		Assert.Contains("LEVELS FINISHED</span> <b><span style=\"color: #FB0025\">0", Text("startGameScreenHeaderLabel"));
		Assert.True(Visible("startGameScreenClassicSidePanelButtons0") && !Visible("startGameScreenEndlessSidePanelButtons0"));
		// StartWith rebuilds the scene on saved progress. Index 1 finished with index 0 current
		// means the current level is already done, so it is named practice level 1, the index plus
		// one.
		StartWith("highestFinishedLevelIndex", 1, "currentLevelIndex", 0);
		Run("key Return");
		Assert.True(Visible("startGameScreenHeaderPracticeLabel"));
		Assert.Contains("PRACTICE LEVEL <b>1", Text("startGameScreenHeaderPracticeLabel"));
	}

	[Fact]
	public void PlayingALevelGeneratesItShowsTheHelpOnceAndStartsItsMusic() {
		// Two Returns lead from the main menu through the start screen into play, where the
		// controls help shows until Space.
		Run("key Return", "key Return");
		Assert.Equal("gameScreen", ScreenName);
		Assert.NotEmpty(Parts(false));
		Assert.True(Visible("swipeControlsScreen"));
		Run("key Space");
		Assert.False(Visible("swipeControlsScreen"));
		Assert.NotNull(Playing(n => n.StartsWith("mainMusics30")));
		// After 120 frames with no input, the classic score is a percentage above zero.
		Run("wait 120");
		Assert.Matches(@"score: [1-9]\d*\.\d\d%", host.Show());
		Assert.False(Manager.IsControlsChanged());
	}

	[Fact]
	public void ArrowsMoveAlongASideRoundCornersAndFlipAndObstaclesShake() {
		// The generated walls go, so the run meets only these: sides 0, 7 and 4 round the centre,
		// side 5 at the left outer pivot of side 4, and side 5 again one step left along it.
		PlayFirstLevel();
		ClearLevel();
		OctagonGenerator g = scene.generator;
		Vector2 centre = new Vector2(0f, 0f), outer = g.LeftOuterPivot(centre, 4), along = g.LeftPivot(outer, 5);
		Walls(centre, 0, 7, 4);
		Walls(outer, 5);
		Walls(along, 5);
		// The z angle is 45 degrees times the side. LeftArrow takes side 0 to 7 (315), RightArrow
		// returns to 0, and UpArrow flips to side 4 (180). LeftArrow then rounds the corner onto
		// side 5 (225) at the outer pivot. Each wait lets the move finish.
		Run("key LeftArrow", "wait 15");
		Assert.Equal(315f, scene.player.transform.eulerAngles.z, 2);
		Run("key RightArrow", "wait 15", "key UpArrow", "wait 25");
		Assert.Equal(180f, scene.player.transform.eulerAngles.z, 2);
		Run("key LeftArrow", "wait 15");
		Assert.Equal(225f, scene.player.transform.eulerAngles.z, 2);
		Assert.Equal(outer.x, scene.player.transform.position.x, 3);
		Run("key LeftArrow", "wait 15");
		Assert.Equal(along.x, scene.player.transform.position.x, 3);
		Assert.Equal(along.y, scene.player.transform.position.y, 3);
		// An obstacle 20 to 24 units ahead is laid, and at most 200 frames run until a hit sound
		// plays. The first hit plays hitSounds0, and the shake leaves the camera's local x away
		// from 0.
		Part(along, 5, Z + 20f, Z + 24f).SetAsObstacle(OctagonPart.ObstacleJoinType.None);
		for (int i = 0; i < 200 && Playing(n => n.StartsWith("hitSounds")) == null; i++) {
			host.Frames(1);
		}
		Assert.Equal("hitSounds0", Playing(n => n.StartsWith("hitSounds")));
		Assert.NotEqual(0f, scene.mainCamera.transform.localPosition.x);
	}

	[Fact]
	public void FinishingALevelSavesTheRecordUnlocksTheNextAndSendsTheScore() {
		// Signing in first, by the game-center button and two frames, lets the finish reach the
		// board and the cloud.
		Run("press ShowGameCenter", "wait 2");
		PlayFirstLevel();
		// Finishing saves index 0 as the highest finished level, moves the current index to 1 and
		// writes "0" into the first cloud slot.
		FollowWay(4000);
		Assert.Equal("finishScreen", ScreenName);
		Assert.Contains("LEVEL <b><span style=\"color: #FB0025\">1", Text("finishScreenHeaderLabel"));
		Assert.EndsWith("!", Text("finishScreenCongratzLabel"));
		Assert.Equal(0, PlayerPrefs.GetInt("highestFinishedLevelIndex"));
		Assert.Equal(1, Manager.GetCurrentLevelIndex());
		Assert.Equal("0", PlayGameServices.cloudData[0]);
		// The board printed now lists the player first with 1.
		Run("press ShowGameCenter");
		Assert.Contains("leaderboard YOUR_CLASSIC_LEADERBOARD_ID: 1. You 1", Printed);
		Assert.Contains("don't have Cached Interstitial", Printed);
	}

	[Fact]
	public void GameOverShowsTheResultsAndRetryKeepsTheLayoutWhileRegenerateMakesANewOne() {
		// With no input, the game ends within 5000 frames. The first result is a new best, with
		// three enabled octagon clones and the regenerate hint showing.
		PlayFirstLevel();
		WaitFor("gameOverScreen", 5000);
		Assert.Contains("NEW BEST", Text("gameOverScreenResultsNewBestLabel"));
		Assert.Matches(@"LAST .*\d\.\d\d%", Text("gameOverScreenResultsLastLabel"));
		RadialSprite[] octagons = EngineLoop.Objects.Select(o => o.GetComponent<RadialSprite>()).Where(r => r && r.renderer.enabled && r.name.EndsWith("(Clone)")).ToArray();
		Assert.Equal(3, octagons.Length);
		Assert.True(Visible("gameOverScreenRegenerateButtonHelp"));
		string layout = Layout();
		// Return retries on the same walls, so the layout string matches.
		Run("key Return");
		Assert.Equal(layout, Layout());
		Run("wait 55", "key UpArrow");
		WaitFor("gameOverScreen", 100);
		Assert.Contains("BEST", Text("gameOverScreenResultsBestLabel"));
		// Regenerating lays new walls, so the layout differs, and the hint is gone by the next
		// game over.
		Run("press RegenerateAndRestartLevelFromSidebar");
		Assert.NotEqual(layout, Layout());
		WaitFor("gameOverScreen", 5000);
		Assert.False(Visible("gameOverScreenRegenerateButtonHelp"));
	}

	/// <summary>
	/// Each wall becomes side@fromPos, joined in the order the engine lists objects, so equal
	/// strings mean the same sides and start positions in the same order.
	/// </summary>
	string Layout() {
		return string.Join(";", Parts(false).Select(p => p.GetSide() + "@" + p.GetFromPos()));
	}

	[Fact]
	public void PauseShowsTheLevelResumesOrLeavesAndQuitShowsAVideoAd() {
		// Space pauses, showing level 1 and disabling the player; Space again resumes. Escape then
		// Return leaves to the start screen.
		PlayFirstLevel();
		Run("wait 10", "key Space");
		Assert.Equal("pauseScreen", ScreenName);
		Assert.Equal("LEVEL <b>1</b>", Text("pauseScreenHeaderLabel"));
		Assert.False(scene.player.enabled);
		Run("key Space");
		Assert.Equal("gameScreen", ScreenName);
		Assert.True(scene.player.enabled);
		Run("key Escape", "key Return");
		Assert.Equal("startGameScreen", ScreenName);
		// QuitGame on the pause screen of a new run also returns to the start screen and prints a
		// video ad.
		Run("key Return", "key Escape", "press QuitGame", "wait 2");
		Assert.Equal("startGameScreen", ScreenName);
		Assert.Contains("Ad: a video ad shows", Printed);
	}

	[Fact]
	public void EndlessModeCountsTimeSpeedsUpRotatesMusicAndKeepsTheBestTime() {
		// After AnswerPaidForTest(false) a purchase succeeds, as the premium test shows, so this
		// run buys premium before dragging to endless.
		GoogleIAB.AnswerPaidForTest(false);
		Run("press ShowGameCenter", "press ShowPremium", "press PurchasePremium", "wait 2", "swipe 640 200 640 650", "key Return");
		Assert.Contains("BEST TIME", Text("startGameScreenHeaderLabel"));
		Assert.True(Visible("startGameScreenEndlessSidePanelButtons0") && !Visible("startGameScreenClassicSidePanelButtons0"));
		// After 120 frames the score is in seconds and maxSpeed has passed 45. Pausing the music
		// silences the mainMusics60 track, and resuming brings back the same one.
		Run("key Return", "key Space", "wait 120");
		Assert.True(Manager.IsEndlessMode());
		Assert.Matches(@"score: \d\.\d\ds", host.Show());
		Assert.True(scene.player.maxSpeed > 45f);
		string track = Playing(n => n.StartsWith("mainMusics60"));
		Assert.NotNull(track);
		scene.audioManager.PauseMusic();
		Run("wait 2");
		Assert.Null(Playing(n => n.StartsWith("mainMusics60")));
		scene.audioManager.ResumeMusic();
		Assert.Equal(track, Playing(n => n.StartsWith("mainMusics60")));
		// The best time goes to the endless board in milliseconds: a longest time of 12.5 seconds
		// is submitted as 12500.
		WaitFor("gameOverScreen", 5000);
		Assert.True(Manager.GetLongestTime() > 0f);
		Assert.Equal((long)(Manager.GetLongestTime() * 1000f), PlayGameServices.leaderboards["YOUR_ENDLESS_LEADERBOARD_ID"][0].value);
		Assert.Contains("NEW BEST", Text("gameOverScreenResultsNewBestLabel"));
	}

	[Fact]
	public void SelectLevelPicksALevelByDraggingAndStartsIt() {
		// With index 1 finished and 2 current, the selector opens on "NEW". After the drag
		// settles, Return starts the shown level: "NEW" is index 2, and a number n is index n - 1,
		// so "2" gives 1.
		StartWith("highestFinishedLevelIndex", 1, "currentLevelIndex", 2);
		Run("press ShowSelectLevel");
		Assert.Equal("NEW", Text("selectLevelScreenLevelLabel"));
		Run("swipe 640 500 640 380", "wait 1500");
		string picked = Text("selectLevelScreenLevelLabel");
		Run("key Return");
		Assert.Equal("gameScreen", ScreenName);
		Assert.Equal(picked == "NEW" ? 2 : int.Parse(picked) - 1, Manager.GetCurrentLevelIndex());
	}

	[Fact]
	public void CreditsSwitchTheControlsOpenTheWebPagesAndShowTheVersion() {
		Run("press ShowCredits");
		Assert.True(Visible("creditsScreenSwipeControlsButtom"));
		// Tap control is only set once the alert is answered with change; switching back to swipe
		// needs no alert.
		Run("press SetTapControl");
		Assert.Contains("Alert: Controls", Printed);
		Run("alert change");
		Assert.False(Manager.IsSwipeControls());
		Assert.True(Visible("creditsScreenTapControlsButtom"));
		Run("press SetSwipeControl");
		Assert.True(Manager.IsSwipeControls());
		Run("press ShowFlowWebPage", "press ShowPriridorWebPage");
		Assert.Contains("Opens page: http://studio.example", Printed);
		Assert.Contains("Opens page: http://musician.example", Printed);
		Assert.Equal("1.1.9", Text("versionLabel"));
	}

	[Fact]
	public void SoundSwitchesOffAndStaysOffAfterARestart() {
		// A prefs file keeps the sound setting across Start. Muting sets the volume to 0, a
		// restart keeps 0 and the off sprite, and a second toggle gives 1.
		string prefs = Path.GetTempFileName();
		Start(prefs);
		Run("press ToggleSound");
		Assert.Equal(0f, AudioListener.volume);
		Start(prefs);
		Assert.Equal(0f, AudioListener.volume);
		Assert.Equal("wSBSpeakerOff_r", Find<dfButton>("mainMenuScreenSoundButton").BackgroundSprite);
		Run("press ToggleSound");
		Assert.Equal(1f, AudioListener.volume);
	}

	[Fact]
	public void PremiumShowsThePriceAndTheStoreAnswersUnpaid() {
		Run("press ShowPremium");
		Assert.Equal("<b>BUY NOW</b> FOR $1.99", Text("premiumScreenBuyLabel"));
		// Unpaid, purchase and restore only print failure toasts. The last press matches no button
		// name, so the host says so.
		Run("press PurchasePremium", "wait 2", "press RestorePurchase", "wait 2", "press GoogleIABPurchaseFailed Item Already Owned");
		Assert.Contains("No such button: GoogleIABPurchaseFailed Item Already Owned", Printed);
		Assert.Contains("Toast: Premium purchase failed", Printed);
		Assert.Contains("Toast: No previous purchase of Premium to restore", Printed);
		Assert.False(Manager.IsPremium());
		Run("press HidePremium");
		Assert.Equal("mainMenuScreen", ScreenName);
		// Once the store answers paid, purchase makes the player premium, returns to the main menu
		// and hides the premium corner.
		GoogleIAB.AnswerPaidForTest(false);
		Run("press ShowPremium", "press PurchasePremium", "wait 2");
		Assert.True(Manager.IsPremium());
		Assert.Contains("Toast: Premium successfully purchased", Printed);
		Assert.Equal("mainMenuScreen", ScreenName);
		Assert.False(Visible("premiumCorner"));
	}

	[Fact]
	public void ResetAsksFirstAndNoKeepsTheProgress() {
		StartWith("highestFinishedLevelIndex", 3, "currentLevelIndex", 2);
		// Answering no keeps index 3. Yes resets the highest finished index to -1 in memory and in
		// PlayerPrefs, and the current index to 0.
		Run("press AskToReset", "alert no");
		Assert.Equal(3, Manager.GetHighestFinishedLevelIndex());
		Run("press AskToReset", "alert yes");
		Assert.Equal(-1, Manager.GetHighestFinishedLevelIndex());
		Assert.Equal(0, Manager.GetCurrentLevelIndex());
		Assert.Equal(-1, PlayerPrefs.GetInt("highestFinishedLevelIndex"));
	}

	[Fact]
	public void EachFullDayWithoutAFinishTakesALevelOffFreePlayers() {
		// Each full day since the cut time takes a level from a free player. 2.5 days give two
		// cuts: highest 3 to 1 and current 4 to 2. The half day left reads as 11 or 12 hours.
		StartWith("highestFinishedLevelIndex", 3, "currentLevelIndex", 4, "lastLevelCutTime", DaysAgo(2.5));
		Assert.Equal(1, Manager.GetHighestFinishedLevelIndex());
		Assert.Equal(2, Manager.GetCurrentLevelIndex());
		Assert.Matches("^1[12]:[0-5][0-9]$", Text("mainMenuScreenWarningTimeLabel"));
		// A premium player keeps every level after the same gap and sees no warning panel.
		StartWith("highestFinishedLevelIndex", 3, "isPremium", 1, "lastLevelCutTime", DaysAgo(2.5));
		Assert.Equal(3, Manager.GetHighestFinishedLevelIndex());
		Assert.False(Visible("mainMenuScreenWarningPanel"));
	}

	[Fact]
	public void PlayGamesSignsInShowsTheBoardMergesTheCloudAndNamesTheTopPlayer() {
		Run("press ShowGameCenter", "wait 2");
		Assert.True(PlayGameServices.isSignedIn());
		Run("press ShowGameCenter");
		Assert.Contains("leaderboard YOUR_CLASSIC_LEADERBOARD_ID", Printed);
		// A higher level in the first cloud slot is merged in when the app pauses and resumes,
		// raising the highest finished index to 4.
		PlayGameServices.cloudData[0] = "4";
		Run("app pause", "app resume", "wait 2");
		Assert.Equal(4, Manager.GetHighestFinishedLevelIndex());
		PlayGameServices.submitScore("YOUR_CLASSIC_LEADERBOARD_ID", 3);
		// Ada's 9 is put first on the board, so the next finish names her as top player with level
		// 9.
		PlayGameServices.leaderboards["YOUR_CLASSIC_LEADERBOARD_ID"].Insert(0, new GPGScore { playerId = "ada", displayName = "Ada", value = 9 });
		Run("press ShowSelectLevel", "press PlayNextLevel", "key Space");
		FollowWay(6000);
		Run("wait 2");
		Assert.Contains("Ada</span> LEVEL <b><span style=\"color: #139CCF\">9", Text("finishScreenTopPlayerLabel"));
	}

	[Fact]
	public void ShareFeedbackAndStoreButtonsHandTheirWorkToTheDevice() {
		// Each button prints the device action it would take; the last percent-encodes "a b+c" as
		// a%20b%2Bc.
		Run("press ShowGeneralShare", "press ShowFinishedLevelShare", "press ShowEndlessLevelTimeShare", "press AskForFeedback", "press AskForReview",
			"press OpenReviewPageInStore", "press ShowPlayStorePage", "press ShowAppstorePage", "press OpenWebPage http://example.org", "press EscapeURLExtra a b+c");
		Assert.Contains("Starts activity: action android.content.Intent.ACTION_SEND, type text/plain, extras android.content.Intent.EXTRA_TEXT=You will both", Printed);
		Assert.Contains("EXTRA_TEXT=I reached level 0 in Octagon!", Printed);
		Assert.Contains("EXTRA_TEXT=I last 0.00 sec in Octagon!", Printed);
		Assert.Contains("E-mail composer: to support@studio.example, subject Octagon feedback", Printed);
		Assert.Contains("Review prompt: RATE OCTAGON", Printed);
		Assert.Contains("Opens the store's review page", Printed);
		Assert.Contains("Opens page: https://play.google.com/store/apps/details?id=com.example.octagon", Printed);
		Assert.Contains("Opens page: https://itunes.apple.com/app/", Printed);
		Assert.Contains("Opens page: http://example.org", Printed);
		Assert.Contains("a%20b%2Bc", Printed);
	}

	[Fact]
	public void QuitAsksInTheAlertViewAndEscapeOnTheMainMenuQuits() {
		// The quit alert closes on Escape without quitting and quits on Return.
		Run("press AskToQuitApplication");
		Assert.True(Visible("alertViewScreen"));
		Assert.Equal("QUIT GAME", Text("alertViewTitleLabel"));
		Run("key Escape");
		Assert.False(Visible("alertViewScreen"));
		Assert.False(Application.isQuitRequested);
		Run("press AskToQuitApplication", "key Return");
		Assert.True(Application.isQuitRequested);
		Start(null);
		Run("key Escape");
		Assert.True(Application.isQuitRequested);
	}

	[Fact]
	public void EveryplaySaysItIsNotSupportedAndTheGameGoesOn() {
		// Both buttons print that the feature is unsupported, and play still starts afterwards.
		Run("press ShowEveryplay", "press ShowEveryplaySharing");
		Assert.Contains("Everyplay: not supported here", Printed);
		PlayFirstLevel();
		Assert.Equal("gameScreen", ScreenName);
	}

	[Fact]
	public void MenuOctagonSpinsAndFollowsTheTilt() {
		// On the start screen, the octagon with sorting order 2 changes its x angle over frames
		// while the holder faces straight ahead. A tilt held for 60 frames turns the holder's
		// forward axis by over 0.2 and moves it past z 2.1.
		Run("key Return");
		Transform black = EngineLoop.Objects.Select(o => o.GetComponent<RadialSprite>()).First(r => r && r.renderer.sortingOrder == 2).transform;
		Transform holder = EngineLoop.Objects.First(o => o.name == "octagon holder").transform;
		float angle = black.localEulerAngles.x;
		Run("wait 10");
		Assert.NotEqual(angle, black.localEulerAngles.x);
		Assert.Equal(0f, (holder.localRotation * Vector3.forward - Vector3.forward).magnitude, 3);
		Run("tilt 0.5 0.3 -0.8", "wait 60");
		Assert.True((holder.localRotation * Vector3.forward - Vector3.forward).magnitude > 0.2f);
		Assert.True(holder.localPosition.z > 2.1f);
	}
}
