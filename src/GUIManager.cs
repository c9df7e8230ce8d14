/*
 * Runs the game's whole menu layer as one scene singleton: it switches between dfGUI panels,
 * drives the spinning menu octagons, formats the in-game score, and bridges to Google Play games,
 * billing, Unity Ads, Chartboost, Everyplay and native Android dialogs. Awake and Start restore
 * persisted counters from PlayerPrefs, hook the SDK events and build five RadialSprite octagons
 * under the camera. After that, every screen change goes through SetAndShowCurrentScreen, which
 * keeps currentScreen as the one active panel. Update and FixedUpdate branch on that field for
 * keys, taps, flings and octagon animation. Gameplay code calls back in through Instance to report
 * scores, game over and finished levels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ChartboostSDK;
using UnityEngine.Advertisements;

/// <summary>
/// GUI manager.
/// </summary>
public class GUIManager : MonoBehaviour
{		
		/// <summary>
		/// Cloned five times in Start; each clone must carry a RadialSprite component, because the
		/// result of GetComponent is used without a null check.
		/// </summary>
		public GameObject radialOctagonPrefab;
		public Camera mainCamera;

		/// <summary>
		/// Parent of the score digits. Start places it at GUI point (45,45), and
		/// SetAndShowCurrentScreen keeps it active only while gameScreen is current.
		/// </summary>
		public GameObject gameScore;
		/// <summary>
		/// Eight glyph slots filled left to right by UpdateScoreLabel. Slots 1, 3, 4, 6, 7 and 8
		/// get text there, while slots 2 and 5 only have their visibility and position changed, so
		/// whatever they show comes from the scene.
		/// </summary>
		public TextMesh scoreText1;
		public TextMesh scoreText2;
		public TextMesh scoreText3;
		public TextMesh scoreText4;
		public TextMesh scoreText5;
		public TextMesh scoreText6;
		public TextMesh scoreText7;
		public TextMesh scoreText8;

		/// <summary>
		/// octagonManager holds the level, mode, premium and controls state that this class only
		/// reads and toggles; nearly every screen method queries it before filling labels.
		/// </summary>
		public OctagonManager octagonManager;
		public Player player;
		public dfGUIManager dfUIRootManager;
		public GyroController gyroController;

		/// <summary>
		/// Premium upsell badge; it is visible only for non-premium players and only on the main
		/// menu, start, finish and game-over screens.
		/// </summary>
		public dfPanel premiumCorner;

		public dfPanel pauseScreen;
		public dfRichTextLabel pauseScreenHeaderLabel;
		
		public dfPanel gameScreen;

		public dfPanel gameOverScreen;
		public dfRichTextLabel gameOverScreenHeaderLabel;
		public dfRichTextLabel gameOverScreenFooterLabel;
		public dfRichTextLabel gameOverScreenResultsBestLabel;
		public dfRichTextLabel gameOverScreenResultsLastLabel;
		public dfRichTextLabel gameOverScreenResultsNewBestLabel;

		/// <summary>
		/// Each Everyplay button is shown and then hidden again in Start, so all five start out
		/// hidden.
		/// </summary>
		public dfButton gameOverScreenEveryplayButtom;
		public dfButton gameOverScreenRegenerateButton;
		public dfPanel gameOverScreenRegenerateButtonHelp;
		/// <summary>
		/// Side panel button arrays are filtered to their visible members and then stacked
		/// vertically by UpdatePositionForSidePanelButtons.
		/// </summary>
		public dfButton[] gameOverScreenSidePanelButtons;

		public dfPanel finishScreen;
		public dfRichTextLabel finishScreenHeaderLabel;
		public dfRichTextLabel finishScreenFooterLabel;
		public dfRichTextLabel finishScreenCongratzLabel;
		public dfRichTextLabel finishScreenTopPlayerLabel;
		public dfRichTextLabel finishScreenWarningLabel;
		public dfButton finishScreenEveryplayButtom;
		public dfButton[] finishScreenSidePanelButtons;

		public dfPanel startGameScreen;
		public dfRichTextLabel startGameScreenHeaderLabel;
		public dfRichTextLabel startGameScreenHeaderPracticeLabel;
		public dfPanel startGameScreenClassicSidePanel;
		public dfPanel startGameScreenEndlessSidePanel;
		public dfButton startGameScreenClassicEveryplayButtom;
		public dfButton startGameScreenEndlessEveryplayButtom;
		public dfButton[] startGameScreenClassicSidePanelButtons;
		public dfButton[] startGameScreenEndlessSidePanelButtons;
		/// <summary>
		/// Mini octagon decorations that SetAndShowCurrentScreen activates only while their own
		/// screen is current.
		/// </summary>
		public GameObject startGameScreenMiniOctagons;

		public dfPanel mainMenuScreen;
		public dfPanel mainMenuScreenEndlessPanel;
		public dfPanel mainMenuScreenClassicPanel;
		public dfPanel mainMenuScreenWarningPanel;
		public dfRichTextLabel mainMenuScreenWarningTextLabel;
		public dfRichTextLabel mainMenuScreenWarningTimeLabel;
		public dfButton mainMenuScreenEveryplayButtom;
		public dfButton mainMenuScreenSoundButton;
		public dfButton[] mainMenuScreenSidePanelButtons;

		public dfPanel creditsScreen;
		public dfButton creditsScreenSwipeControlsButtom;
		public dfButton creditsScreenTapControlsButtom;
		public dfRichTextLabel versionLabel;
		public GameObject creditsScreenMiniOctagons;
		public dfButton[] creditsScreenSidePanelButtons;
		
		public dfPanel selectLevelScreen;
		public dfRichTextLabel selectLevelScreenHeaderLabel;
		public dfLabel selectLevelScreenLevelLabel;

		public dfPanel premiumScreen;
		public dfRichTextLabel premiumScreenBuyLabel;
		
		/// <summary>
		/// While visible, it blocks all three keyboard handlers in Update. ShowChartboost shows it,
		/// and the Chartboost dismiss or fail callbacks hide it.
		/// </summary>
		public dfPanel modalScreen;

		/// <summary>
		/// In-game two-button dialog. The Enter and Escape keys map to its right and left buttons
		/// while it is visible, ahead of any screen handling.
		/// </summary>
		public dfPanel alertViewScreen;
		public dfButton alertViewLeftButton;
		public dfButton alertViewRightButton;
		public dfRichTextLabel alertViewTitleLabel;
		public dfRichTextLabel alertViewMessageLabel;
		
		public dfPanel octagonLogo;
		
		/// <summary>
		/// Controls help overlays that can cover gameScreen; while one is visible, Space, Enter and
		/// Escape dismiss it instead of pausing.
		/// </summary>
		public dfPanel tapControlsScreen;
		public dfPanel swipeControlsScreen;
		public dfPanel standaloneControlsScreen;
		
		public dfControl[] hiddenControlsOnDesktop;
		/// <summary>
		/// Every control listed here is hidden once in Start.
		/// </summary>
		public dfControl[] hiddenControlsOnMobile;
		
		/// <summary>
		/// Shown on the credits version label and appended to the feedback email body.
		/// </summary>
		private string bundleVersion = "1.1.9";
		
		/// <summary>
		/// The single active panel. Start sets it to mainMenuScreen before any switch happens,
		/// because SetAndShowCurrentScreen hides the old value and needs it to be non-null.
		/// </summary>
		private dfPanel currentScreen;
		/// <summary>
		/// The screen that was current when ShowPremium ran; HidePremium returns to it.
		/// </summary>
		private dfPanel prePremiumScreen;
		/// <summary>
		/// The screen that was current when the mouse or finger went down. A release counts as a
		/// tap only if the screen is unchanged, and the alert buttons set it to null so the release
		/// that closed an alert is never taken as a tap.
		/// </summary>
		private dfPanel mouseDownScreen;

		private LensManager lensManager;
		private StripsManager stripsManager;

		/// <summary>
		/// Fling speed in degrees per FixedUpdate step. It is clamped to ±180 on release and decays
		/// by a factor of 0.99 each step.
		/// </summary>
		private float octagonSpinVelocity = 0.0f;
		/// <summary>
		/// X Euler angle of blackOctagon on the main menu and the level select screen. Each 180
		/// degrees moves one entry, so faces sit at 0, 180, 360 and so on.
		/// </summary>
		private float octagonAngle = 0.0f;
		private Vector3 mouseStartPos;
		private Vector3 mouseLastPos;
		/// <summary>
		/// Last per-frame pointer movement whose vertical part exceeded 0.01 pixels; its y
		/// component sets the fling speed on release.
		/// </summary>
		private Vector3 mouseDeltaPos;
		private Vector2 touchStartPos;
		private Vector2 touchDeltaPos;

		/// <summary>
		/// Written every FixedUpdate step on the level select screen from the rounded angle, and
		/// read by StartSelectedLevel.
		/// </summary>
		private int selectedLevelIndex = 0;

		/// <summary>
		/// Last elapsed time passed to UpdateScoreLabel; the endless pause header shows it.
		/// </summary>
		private float lastElapsedTime = 0f;
		
		/// <summary>
		/// Set only by the Everyplay ReadyForRecording event. It gates StartRecording and decides
		/// whether sharing opens the modal or just Everyplay itself.
		/// </summary>
		private bool everyplayReadyForRecording = false;

		/// <summary>
		/// Persisted count of control-change confirmations. Once it reaches 1, AskForControlChange
		/// switches controls without asking.
		/// </summary>
		private int controlsChangedAlertViewShowCount = 0;

		// Play Google Services
		private bool loggingInToGameServices = false;

		// Google In-App Billing
		private bool inAppBillingSupported = false;
		/// <summary>
		/// Set when a purchase starts and cleared by either purchase callback, so repeated buy taps
		/// do nothing while one is pending.
		/// </summary>
		private bool buyingProductInProgress = false;
		/// <summary>
		/// Set before each inventory query and cleared by both query callbacks, so RestorePurchase
		/// cannot overlap another query.
		/// </summary>
		private bool queryingProductsInProgress = false;
		/// <summary>
		/// Marks an inventory query as a user restore, so the success and failure handlers show
		/// toasts that a silent query would not show.
		/// </summary>
		private bool restoringPurchaseInProgress = false;

		// Chartboost
		private int failedLevelCounterToShowChartboost = 0;

		// asked for review
		private int askForReviewShowCount = 0;
		/// <summary>
		/// Finished levels still needed before the next review prompt. It starts at 1 each launch
		/// and is reset to 2 after each prompt.
		/// </summary>
		private int askForReviewRequiredFinishedLevelCount = 0;
		
		// octagon
		private GameObject octagonHolder;
		
		/// <summary>
		/// The main octagon. Together with the two ghost copies behind it (sorting orders 2, 1 and
		/// 0), it forms a trailing echo when the ghosts are rotated a little further in Update.
		/// </summary>
		private RadialSprite blackOctagon;
		private RadialSprite blackGhostOctagon1;
		private RadialSprite blackGhostOctagon2;
		
		/// <summary>
		/// Progress rings drawn above blackOctagon (sorting orders 3 and 4). ShowGameOver sets
		/// their fill to the best result and the latest result.
		/// </summary>
		private RadialSprite blueOctagon;
		private RadialSprite redOctagon;
		
		// alert view
		private AlertViewType alertViewType;

		// last level countdown
		private System.DateTime referenceDateTime;
		
		/// <summary>
		/// Seconds since the last stored progress-cut time, advanced every frame. Once it passes
		/// 86400 (one day) outside gameplay, Update cuts level progress for non-premium players.
		/// </summary>
		private float timeSinceLastLevelCut;
		/// <summary>
		/// Accumulates frame time so that the main menu countdown label refreshes about once a
		/// second instead of every frame.
		/// </summary>
		private float lastLevelFinishWarningRefreshTimer;

		/// <summary>
		/// Set in Awake and cleared in OnDestroy; the public Instance property returns it.
		/// </summary>
		private static GUIManager instance;
		
		public static GUIManager Instance { get { return instance; } }

		#region unity life cycle

		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake()
		{			
				// If more than one GUIManager awakes, the last one wins Instance.
				instance = this;
				
				// Times are stored as float seconds from this fixed reference instant, so that
				// PlayerPrefs.SetFloat can hold them.
				referenceDateTime = new System.DateTime (2014, 1, 1);
				lastLevelFinishWarningRefreshTimer = 0;
				float currentTime = (float)System.DateTime.Now.Subtract (referenceDateTime).TotalSeconds;
				
				timeSinceLastLevelCut = 0;

				// When a cut time is stored, the elapsed time is now minus that stored time,
				// clamped to 0 if the clock went backwards. On first run, the current time is
				// stored, so the one-day countdown begins now.
				if (PlayerPrefs.HasKey ("lastLevelCutTime")) {
						timeSinceLastLevelCut = currentTime - PlayerPrefs.GetFloat ("lastLevelCutTime");
						if (timeSinceLastLevelCut < 0) {
								timeSinceLastLevelCut = 0;
						}
				} else {
						PlayerPrefs.SetFloat ("lastLevelCutTime", currentTime);
				}

				askForReviewShowCount = 0;
				
				// Persisted number of review prompts already shown; ShowFinish stops prompting at
				// 3, and a negative stored value is treated as 0.
				if (PlayerPrefs.HasKey ("askForReviewShowCount")) {
						askForReviewShowCount = PlayerPrefs.GetInt ("askForReviewShowCount");
				}
				
				if (askForReviewShowCount < 0) {
						askForReviewShowCount = 0;
				}
				
				// One qualifying finished level is needed before the first review prompt of each
				// launch.
				askForReviewRequiredFinishedLevelCount = 1;

				failedLevelCounterToShowChartboost = 0;
				
				everyplayReadyForRecording = false;
				// SDK callbacks are hooked here, before Start runs, so events raised during the
				// Start initialization are not missed.
				Everyplay.ReadyForRecording += OnEveryplayReadyForRecording;
				Everyplay.WasClosed += OnEveryplayWasClosed;
				
				GPGManager.authenticationSucceededEvent += PlayGameServicesAuthenticationSucceeded;
				GPGManager.authenticationFailedEvent += PlayGameServicesAuthenticationFailed;

				GPGManager.loadScoresSucceededEvent += PlayGameServicesLoadScoresSucceeded;
				GPGManager.loadScoresFailedEvent += PlayGameServicesLoadScoresFailed;

				// Unity Ads is initialized only on supported platforms. QuitGame still checks
				// Advertisement.isReady before showing an ad.
				if (Advertisement.isSupported) {
						Advertisement.allowPrecache = true;
						Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID");
						
						Debug.Log ("Unity Ads: Platform supported");
				} else {
						Debug.Log ("Unity Ads: Platform not supported");
				}
		}
		
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
				// Unity multitouch
				Input.simulateMouseWithTouches = true;

				// Play Google Services
				loggingInToGameServices = true;
				// loggingInToGameServices stays true until one of the two authentication handlers
				// clears it, and ShowGameCenter does nothing meanwhile.
				PlayGameServices.attemptSilentAuthentication ();

				// Google In-App Billing
				inAppBillingSupported = false;
				// All three billing guards start cleared. The billing-supported event then starts
				// the first inventory query.
				buyingProductInProgress = false;
				queryingProductsInProgress = false;
				restoringPurchaseInProgress = false;

				// production
				GoogleIAB.init ("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
				
				// A supported result triggers an inventory query for the premium product. An
				// unsupported result leaves inAppBillingSupported false, which turns
				// RestorePurchase and PurchasePremium into no-ops.
				GoogleIABManager.billingSupportedEvent += GoogleIABBillingSupported;
				GoogleIABManager.billingNotSupportedEvent += GoogleIABBillingNotSupported;
				
				GoogleIABManager.queryInventorySucceededEvent += GoogleIABQueryInventorySucceeded;
				GoogleIABManager.queryInventoryFailedEvent += GoogleIABQueryInventoryFailed;
				
				GoogleIABManager.purchaseSucceededEvent += GoogleIABPurchaseSucceeded;
				GoogleIABManager.purchaseFailedEvent += GoogleIABPurchaseFailed;
				
				// Chartboost
				Chartboost.didDisplayInterstitial += ChartboostDidDisplayInterstitial;
				// The dismiss and fail handlers are the only places that hide modalScreen after
				// ShowChartboost shows it.
				Chartboost.didDismissInterstitial += ChartboostDidDismissInterstitial;
				Chartboost.didCacheInterstitial += ChartboostDidCacheInterstitial;
				Chartboost.didFailToLoadInterstitial += ChartboostDidFailToLoadInterstitial;
				
				// Both managers are components on the player object. Every screen switch toggles
				// the lens particles and the strip style between menu and gameplay looks.
				lensManager = player.GetComponent<LensManager> ();
				stripsManager = player.GetComponent<StripsManager> ();
				
				// The main menu panel is assumed active in the scene, since it is not deactivated
				// with the others below.
				currentScreen = mainMenuScreen;
				mouseDownScreen = mainMenuScreen;
				
				// Puts the world into the same menu state used by pause, game over and finish:
				// player off, gameplay objects and octagon hidden, gyro rotation on.
				player.enabled = false;
				player.HideGameplayObjects ();
				
				octagonManager.HideOctagon ();
				
				AudioManager.Instance.EnterMainMenu ();
				
				lensManager.backgroundLensParticleSystem.renderer.enabled = false;
				stripsManager.EnableMenuStyle (true);
				gyroController.EnableRotation = true;
				
				gameOverScreenEveryplayButtom.Show ();
				finishScreenEveryplayButtom.Show ();
				startGameScreenClassicEveryplayButtom.Show ();
				startGameScreenEndlessEveryplayButtom.Show ();
				mainMenuScreenEveryplayButtom.Show ();
				gameOverScreenEveryplayButtom.Hide ();
				finishScreenEveryplayButtom.Hide ();
				startGameScreenClassicEveryplayButtom.Hide ();
				startGameScreenEndlessEveryplayButtom.Hide ();
				mainMenuScreenEveryplayButtom.Hide ();
				
				foreach (dfControl c in hiddenControlsOnMobile) {
						c.Hide ();
				}

				gameOverScreenFooterLabel.Text = "TAP TO RETRY";
				
				// Only visible buttons take part in the vertical centering, so hidden ones leave
				// no gap.
				List<dfButton> sidePanelButtons = new List<dfButton> ();
				
				foreach (dfButton c in mainMenuScreenSidePanelButtons) {
						if (c.IsVisible) {
								sidePanelButtons.Add (c);
						}
				}

				UpdatePositionForSidePanelButtons (sidePanelButtons);
				
				// The speaker sprite mirrors the stored sound setting; ToggleSound flips both
				// together.
				if (AudioManager.Instance.IsSoundEnabled ()) {
						mainMenuScreenSoundButton.BackgroundSprite = "wSBSpeakerOn_r";
				} else {
						mainMenuScreenSoundButton.BackgroundSprite = "wSBSpeakerOff_r";
				}

				premiumCorner.IsVisible = !octagonManager.IsPremium ();
				
				versionLabel.Text = bundleVersion;
				
				controlsChangedAlertViewShowCount = 0;
				
				if (PlayerPrefs.HasKey ("controlsChangedAlertViewShowCount")) {
						controlsChangedAlertViewShowCount = PlayerPrefs.GetInt ("controlsChangedAlertViewShowCount");
				}
				
				// On first launch, the flag is saved before the native controls alert is shown, so
				// the alert appears only once per install.
				if (!PlayerPrefs.HasKey ("firstTimeLaunched")) {
						PlayerPrefs.SetInt ("firstTimeLaunched", 1);

						ShowFirstTimeHelpForControls ();
				}

				// Stays empty until PlayGameServicesLoadScoresSucceeded finds another player's
				// score.
				finishScreenTopPlayerLabel.Text = string.Empty;

				// Replaced with a price-bearing text once the inventory query returns product
				// details.
				premiumScreenBuyLabel.Text = "<b>BUY NOW</b>";

				// Hidden for premium players here. UpdateLastFinishLevelWarningLabel then also
				// hides it until at least one level has been finished.
				mainMenuScreenWarningPanel.IsVisible = !octagonManager.IsPremium ();
				mainMenuScreenWarningTextLabel.IsVisible = !octagonManager.IsPremium ();
				mainMenuScreenWarningTimeLabel.IsVisible = !octagonManager.IsPremium ();
				UpdateLastFinishLevelWarningLabel ();
				
				// Every panel except the main menu is deactivated, so only currentScreen's
				// GameObject is active when the first switch happens.
				pauseScreen.gameObject.SetActive (false);
				gameScreen.gameObject.SetActive (false);
				gameOverScreen.gameObject.SetActive (false);
				finishScreen.gameObject.SetActive (false);
				creditsScreen.gameObject.SetActive (false);
				startGameScreen.gameObject.SetActive (false);
				premiumScreen.gameObject.SetActive (false);
				selectLevelScreen.gameObject.SetActive (false);
				modalScreen.gameObject.SetActive (false);
				tapControlsScreen.gameObject.SetActive (false);
				swipeControlsScreen.gameObject.SetActive (false);
				standaloneControlsScreen.gameObject.SetActive (false);
				alertViewScreen.gameObject.SetActive (false);
				
				ShowGameScore (false);

				// GUI positions use a 640-unit-tall space with the origin at the top-left,
				// converted to world space at depth 10.
				gameScore.transform.position = guiScreenPosToCameraPos (new Vector3 (45, 45, 10));

				// Screen.width / Screen.height * 320 is the horizontal centre of the 640-tall
				// space. On a 1920x1080 screen it is about 568.9, so the mini octagons sit near x
				// = 323.9.
				startGameScreenMiniOctagons.transform.position = guiScreenPosToCameraPos (new Vector3 ((float)Screen.width / Screen.height * 320.0f - 245, 504, 10));

				creditsScreenMiniOctagons.transform.position = guiScreenPosToCameraPos (new Vector3 (81, 76, 10));
				
				octagonLogo.IsVisible = false;
				
				startGameScreenMiniOctagons.SetActive (false);
				creditsScreenMiniOctagons.SetActive (false);
				
				// octagon
				octagonHolder = new GameObject ("octagon holder");
				// The holder is parented to the camera at z = 2, so the octagons move with the
				// camera; Update and the menu methods later change its local pose.
				octagonHolder.transform.parent = mainCamera.transform;
				octagonHolder.transform.localPosition = new Vector3 (0, 0, 2);
				
				// Each clone is tinted, parented at the holder origin and drawn on the GUI sorting
				// layer. Only blackOctagon starts with its renderer enabled, and
				// SetAndShowCurrentScreen decides which are drawn on each screen.
				blackOctagon = ((GameObject)Instantiate (radialOctagonPrefab)).GetComponent<RadialSprite> ();
				blackOctagon.RadialSpriteColor = new Color32 (0, 0, 0, 255);
				blackOctagon.transform.parent = octagonHolder.transform;
				blackOctagon.transform.localPosition = new Vector3 (0, 0, 0);
				blackOctagon.renderer.sortingLayerName = "GUI";
				blackOctagon.renderer.sortingOrder = 2;

				blackGhostOctagon1 = ((GameObject)Instantiate (radialOctagonPrefab)).GetComponent<RadialSprite> ();
				blackGhostOctagon1.RadialSpriteColor = new Color32 (123, 123, 123, 255);
				blackGhostOctagon1.transform.parent = octagonHolder.transform;
				blackGhostOctagon1.transform.localPosition = new Vector3 (0, 0, 0);
				blackGhostOctagon1.renderer.sortingLayerName = "GUI";
				blackGhostOctagon1.renderer.sortingOrder = 1;
				blackGhostOctagon1.renderer.enabled = false;

				blackGhostOctagon2 = ((GameObject)Instantiate (radialOctagonPrefab)).GetComponent<RadialSprite> ();
				blackGhostOctagon2.RadialSpriteColor = new Color32 (176, 176, 176, 255);
				blackGhostOctagon2.transform.parent = octagonHolder.transform;
				blackGhostOctagon2.transform.localPosition = new Vector3 (0, 0, 0);
				blackGhostOctagon2.renderer.sortingLayerName = "GUI";
				blackGhostOctagon2.renderer.sortingOrder = 0;
				blackGhostOctagon2.renderer.enabled = false;
				
				blueOctagon = ((GameObject)Instantiate (radialOctagonPrefab)).GetComponent<RadialSprite> ();
				blueOctagon.RadialSpriteColor = new Color32 (19, 156, 207, 255);
				blueOctagon.transform.parent = octagonHolder.transform;
				blueOctagon.transform.localPosition = new Vector3 (0, 0, 0);
				blueOctagon.renderer.sortingLayerName = "GUI";
				blueOctagon.renderer.sortingOrder = 3;
				blueOctagon.renderer.enabled = false;
				
				redOctagon = ((GameObject)Instantiate (radialOctagonPrefab)).GetComponent<RadialSprite> ();
				redOctagon.RadialSpriteColor = new Color32 (251, 0, 37, 255);
				redOctagon.transform.parent = octagonHolder.transform;
				redOctagon.transform.localPosition = new Vector3 (0, 0, 0);
				redOctagon.renderer.sortingLayerName = "GUI";
				redOctagon.renderer.sortingOrder = 4;
				redOctagon.renderer.enabled = false;

				// Scales all five octagons together through their shared parent.
				octagonHolder.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update()
		{
				// update last level finish countdown
				timeSinceLastLevelCut += Time.deltaTime * 1.0f;
				
				// The cut is deferred while playing or paused. Whole days are removed; for
				// example, 200000 s gives dayCount 2 and leaves 27200 s. The stored cut time
				// becomes now − 27200, so a restart resumes the same remainder.
				if (timeSinceLastLevelCut > 86400f && currentScreen != gameScreen && currentScreen != pauseScreen) {
							
						int dayCount = (int)(timeSinceLastLevelCut / 86400f);
						timeSinceLastLevelCut -= (dayCount * 3600 * 24);
	
						float currentTime = (float)System.DateTime.Now.Subtract (referenceDateTime).TotalSeconds;
						PlayerPrefs.SetFloat ("lastLevelCutTime", currentTime - timeSinceLastLevelCut);
						
						// Only non-premium players lose progress, but the countdown and the stored
						// time advance for everyone.
						if (!octagonManager.IsPremium ()) {
								octagonManager.CutLevelProgress (dayCount);
								UpdateLastFinishLevelWarningLabel ();
						}
				}
				
				// Subtracting 1 rather than resetting keeps the fractional overshoot, so refreshes
				// stay close to one per second.
				lastLevelFinishWarningRefreshTimer += Time.deltaTime;
				
				if (lastLevelFinishWarningRefreshTimer > 1.0f) {
						lastLevelFinishWarningRefreshTimer--;
						if (currentScreen == mainMenuScreen) {
								UpdateLastFinishLevelWarningLabel ();
						}
				}
				
				// menu pressed
				if (Input.GetKeyDown (KeyCode.Space) && !modalScreen.IsVisible) {
						// Space toggles pause during play. If a controls help overlay is covering
						// the game, it dismisses the overlay and starts the level instead.
						if (currentScreen == gameScreen) {
								if (tapControlsScreen.IsVisible || swipeControlsScreen.IsVisible || standaloneControlsScreen.IsVisible) {
										
										HideControlsHelpAndResumeGame ();
								} else {
										
										ShowPauseGame ();
								}
						} else if (currentScreen == pauseScreen) {
								ResumeGame ();
						}
				}

				// enter pressed
				else if (Input.GetKeyDown (KeyCode.Return) && !modalScreen.IsVisible) {
						// Enter confirms: the alert's right button first; otherwise the forward
						// action of the current screen, such as retry, next level, start selected
						// level or open the start screen.
						if (alertViewScreen.IsVisible) {
								AlertViewRightButtonPressed ();
						} else if (currentScreen == gameScreen) {
								if (tapControlsScreen.IsVisible || swipeControlsScreen.IsVisible || standaloneControlsScreen.IsVisible) {
										
										HideControlsHelpAndResumeGame ();
								}
						} else if (currentScreen == pauseScreen) {
								ShowStartGame ();
						} else if (currentScreen == gameOverScreen) {
								RestartLevel ();
						} else if (currentScreen == finishScreen) {
								PlayNextLevel ();
						} else if (currentScreen == startGameScreen) {
								PlayNextLevel ();
						} else if (currentScreen == selectLevelScreen) {
								StartSelectedLevel ();
						} else if (currentScreen == mainMenuScreen) {
								ShowStartGame ();
						}
				}

				// back pressed
				else if (Input.GetKeyUp (KeyCode.Escape) && !modalScreen.IsVisible) {
						// Escape is read on key up (Unity maps the Android back key to Escape). It
						// steps back one screen, and on the main menu it quits the application.
						if (alertViewScreen.IsVisible) {
								AlertViewLeftButtonPressed ();
						} else if (currentScreen == gameScreen) {
								if (tapControlsScreen.IsVisible || swipeControlsScreen.IsVisible || standaloneControlsScreen.IsVisible) {
										
										HideControlsHelpAndResumeGame ();
								} else {
										
										ShowPauseGame ();
								}
						} else if (currentScreen == pauseScreen) {
								ShowStartGame ();
						} else if (currentScreen == gameOverScreen) {
								ShowStartGame ();
						} else if (currentScreen == finishScreen) {
								ShowStartGame ();
						} else if (currentScreen == startGameScreen) {
								ShowMainMenu ();
						} else if (currentScreen == selectLevelScreen) {
								ShowStartGame ();
						} else if (currentScreen == creditsScreen) {
								ShowMainMenu ();
						} else if (currentScreen == premiumScreen) {
								ShowMainMenu ();
						} else if (currentScreen == mainMenuScreen) {
								Application.Quit ();
						}
				}
				
				// don't show menus when playing
				if (currentScreen == gameScreen) {
						// During gameplay, none of the pointer handling or octagon animation below
						// runs.
						return;
				}
				
				// touches

				if (Input.GetMouseButtonDown (0)) {
						// mouse
						mouseStartPos = Input.mousePosition;
						// A new press stops any running fling, resets the fling delta and
						// remembers which screen received the press.
						mouseLastPos = Input.mousePosition;
						octagonSpinVelocity = 0;
						mouseDownScreen = currentScreen;
						mouseDeltaPos = new Vector3 (0, 0, 0);
				}

				if (Input.GetMouseButtonUp (0)) {
						// Movement is scaled to the 640-unit space, so a tap is under 10 units of
						// travel regardless of resolution, and only counts if the screen did not
						// change between press and release.
						if ((Input.mousePosition - mouseStartPos).magnitude * 640f / Screen.height < 10 && currentScreen == mouseDownScreen) {
								// Taps more than 100 units from the right edge act as confirm; on
								// a 1080-pixel-high screen that edge strip is 168.75 pixels wide.
								// Taps inside the strip are treated like a release fling.
								if ((Screen.width - Input.mousePosition.x) * 640f / Screen.height > 100) {
								if (currentScreen == selectLevelScreen) {
										StartSelectedLevel ();
								} else if (currentScreen == mainMenuScreen) {
										ShowStartGame ();
								}
								} else {
										// Fling speed is the last frame's vertical movement times
										// 0.5 in 640-unit terms. For example, 54 px on a 1080-high
										// screen gives 54 × 0.5 × 640 / 1080 = 16 degrees per
										// step.
										octagonSpinVelocity = mouseDeltaPos.y * 0.5f * 640f / Screen.height;
										if (octagonSpinVelocity > 180) {
												octagonSpinVelocity = 180;
										} else if (octagonSpinVelocity < -180) {
												octagonSpinVelocity = -180;
										}
								}
						} else {
								// mouse
								octagonSpinVelocity = mouseDeltaPos.y * 0.5f * 640f / Screen.height;
								if (octagonSpinVelocity > 180) {
										octagonSpinVelocity = 180;
								} else if (octagonSpinVelocity < -180) {
										octagonSpinVelocity = -180;
								}
						}
				}

				if (Input.GetMouseButton (0)) {
						
						// Frames with almost no vertical movement are ignored, so a finger that
						// stops just before release keeps the earlier fling speed instead of
						// zeroing it.
						Vector3 _mouseDeltaPos = Input.mousePosition - mouseLastPos;
						
						if (_mouseDeltaPos.y < 0.01f && _mouseDeltaPos.y > -0.01f) {
						} else {
							mouseDeltaPos = _mouseDeltaPos;
						}

						// While dragging, the angle follows the pointer directly with the same 0.5
						// × 640 / height scale; FixedUpdate adds any fling on top.
						octagonAngle += (Input.mousePosition - mouseLastPos).y * 0.5f * 640f / Screen.height;
				}

				// Updated every frame, pressed or not, so the next press and drag start from a
				// fresh position.
				mouseLastPos = Input.mousePosition;
				
				// 3d octagon !!!
				if (currentScreen == startGameScreen || currentScreen == finishScreen || currentScreen == gameOverScreen || currentScreen == pauseScreen) {
						
						// This local shadows the field, so the automatic spin here never disturbs
						// the menu angle. Its value falls from 360 toward 0 once every 1/0.76 ≈
						// 1.32 s; at t = 1 it is (1 − 0.76) × 360 = 86.4.
						float octagonAngle = Time.timeSinceLevelLoad * 0.76f;
						octagonAngle = (1f - (octagonAngle - Mathf.Floor (octagonAngle))) * 360;

						Vector3 octagonAngleVec = new Vector3 (octagonAngle, 0, 0);
						blackOctagon.transform.localEulerAngles = octagonAngleVec;
						blueOctagon.transform.localEulerAngles = octagonAngleVec;
						redOctagon.transform.localEulerAngles = octagonAngleVec;
						
						// The ghosts lag 8.5 and 17 degrees behind the main octagons, which gives
						// the trailing echo.
						octagonAngleVec.x += 8.5f;
						blackGhostOctagon1.transform.localEulerAngles = octagonAngleVec;
						
						octagonAngleVec.x += 8.5f;
						blackGhostOctagon2.transform.localEulerAngles = octagonAngleVec;
						
						// The holder faces the gyro camera direction with x and y mirrored, and
						// moves back by 0.7 × tiltFactor from its base distance of 2.
						Vector3 newForwardDir = gyroController.cameraForwardDir;
						newForwardDir.x *= -1;
						newForwardDir.y *= -1;
						Quaternion octagonRotation = Quaternion.LookRotation (newForwardDir, new Vector3 (0, 1, 0));
						octagonHolder.transform.localRotation = octagonRotation;
						
						float octagonDistance = 2f + gyroController.tiltFactor * 0.7f;
						octagonHolder.transform.localPosition = new Vector3 (0, 0, octagonDistance);
				}
				
		}

		private void FixedUpdate()
		{
				if (currentScreen == selectLevelScreen) {

						// Fling speed is integrated once per fixed step. The angle wraps by 180 to
						// stay between −90 and one face past the newest level. With highest
						// finished index 2, the upper bound is 630, so 640 becomes 460.
						octagonAngle += octagonSpinVelocity;
						
						if (octagonAngle > (octagonManager.GetHighestFinishedLevelIndex () + 1) * 180 + 90) {
								octagonAngle -= 180;
						} else if (octagonAngle < -90) {
								octagonAngle += 180;
						}
						
						Vector3 octagonAngleVec = new Vector3 (octagonAngle, 0, 0);
						blackOctagon.transform.localEulerAngles = octagonAngleVec;
											
						// Rounds to the nearest face and clamps it to 0..highest+1. For example,
						// an angle of 200 gives floor(1.11 + 0.5) = 1, which is level 2.
						int levelIndex = (int)Mathf.Floor ((octagonAngleVec.x / 180.0f) + 0.5f);
						if (levelIndex < 0) {
								levelIndex = 0;
						} else if (levelIndex > octagonManager.GetHighestFinishedLevelIndex () + 1) {
								levelIndex = octagonManager.GetHighestFinishedLevelIndex () + 1;
						}
						
						selectedLevelIndex = levelIndex;
						
						// The face just past the highest finished level is the unplayed next
						// level, so it is labelled NEW instead of a number.
						if (octagonManager.GetHighestFinishedLevelIndex () + 1 == levelIndex) {
								selectLevelScreenLevelLabel.Text = "NEW";
						} else {
								selectLevelScreenLevelLabel.Text = (levelIndex + 1).ToString ();
						}
						
						// Exponential decay by 1% per fixed step, snapped to zero below 0.001 so
						// the spin ends in finite time.
						octagonSpinVelocity *= 0.99f;
						if (Mathf.Abs (octagonSpinVelocity) < 0.001f) {
								octagonSpinVelocity = 0.0f;
						}
				} else if (currentScreen == mainMenuScreen) {

						octagonAngle += octagonSpinVelocity;
						
						// The main menu angle is kept between −90 and 270, which holds two faces:
						// rounding to 0 selects classic mode and rounding to 1 selects endless.
						// Because SetEndlessMode is called every step, the mode follows the spin
						// live.
						if (octagonAngle > 180 * 1.5f) {
								octagonAngle -= 180;
						} else if (octagonAngle < -90) {
								octagonAngle += 180;
						}
						
						Vector3 octagonAngleVec = new Vector3 (octagonAngle, 0, 0);
						blackOctagon.transform.localEulerAngles = octagonAngleVec;
						
						int mode = (int)Mathf.Floor ((octagonAngleVec.x / 180.0f) + 0.5f);
						if (mode <= 0) {
								mainMenuScreenClassicPanel.Show ();
								mainMenuScreenEndlessPanel.Hide ();
								
								octagonManager.SetEndlessMode (false);
						} else {
								mainMenuScreenClassicPanel.Hide ();
								mainMenuScreenEndlessPanel.Show ();
								
								octagonManager.SetEndlessMode (true);
						}
						
						octagonSpinVelocity *= 0.99f;
						
						if (Mathf.Abs (octagonSpinVelocity) < 0.001f) {
								octagonSpinVelocity = 0.0f;
						}
				}
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy()
		{		
				// Clears the singleton so Instance returns null after this object is destroyed.
				instance = null;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Guis the screen position to camera position.
		/// </summary>
		/// <returns>The screen position to camera position.</returns>
		/// <param name="guiPos">Gui position.</param>
		private Vector3 guiScreenPosToCameraPos(Vector3 guiPos)
		{
				// Scales GUI units by Screen.height / 640 and flips y, because screen space starts
				// at the bottom. On a 1080-high screen, (45,45,10) becomes pixel (75.9, 1004.1) at
				// depth 10.
				return mainCamera.ScreenToWorldPoint (new Vector3 (Screen.height / 640f * guiPos.x,
						Screen.height - Screen.height / 640f * guiPos.y,
						guiPos.z));
		}
		
		/// <summary>
		/// Shows the game score.
		/// </summary>
		private void ShowGameScore(bool show)
		{
				gameScore.SetActive (show);
		}

		/// <summary>
		/// Sets the and show current screen.
		/// </summary>
		/// <param name="screen">Screen.</param>
		private void SetAndShowCurrentScreen(dfPanel screen)
		{
				// The old panel is hidden and deactivated before the new one is activated and
				// shown, which keeps exactly one panel active. The argument must be non-null
				// because it becomes currentScreen and is dereferenced next.
				currentScreen.Hide ();
				currentScreen.gameObject.SetActive (false);
				currentScreen = screen;
				currentScreen.gameObject.SetActive (true);
				currentScreen.Show ();
				ShowGameScore (currentScreen == gameScreen);

				// All octagon renderers are turned off first, then re-enabled per screen: the
				// black one with its ghosts for start, finish and pause, the black one with both
				// rings for game over, and the black one alone for the main menu and level select.
				blackOctagon.renderer.enabled = false;
				blackGhostOctagon1.renderer.enabled = false;
				blackGhostOctagon2.renderer.enabled = false;
				blueOctagon.renderer.enabled = false;
				redOctagon.renderer.enabled = false;
				
				if (currentScreen == startGameScreen || currentScreen == finishScreen || currentScreen == pauseScreen) {
						blackOctagon.renderer.enabled = true;
						blackGhostOctagon1.renderer.enabled = true;
						blackGhostOctagon2.renderer.enabled = true;
				} else if (currentScreen == gameOverScreen) {
						blackOctagon.renderer.enabled = true;
						blueOctagon.renderer.enabled = true;
						redOctagon.renderer.enabled = true;
				} else if (currentScreen == mainMenuScreen || currentScreen == selectLevelScreen) {
						blackOctagon.renderer.enabled = true;
				}
				
				octagonLogo.IsVisible = (currentScreen == startGameScreen);

				startGameScreenMiniOctagons.SetActive (currentScreen == startGameScreen);
				creditsScreenMiniOctagons.SetActive (currentScreen == creditsScreen);

				// The upsell badge is recomputed on every switch, so buying premium hides it on
				// all later screens too.
				premiumCorner.IsVisible = !octagonManager.IsPremium () && (currentScreen == mainMenuScreen
				|| currentScreen == startGameScreen
				|| currentScreen == finishScreen
				|| currentScreen == gameOverScreen);
		}
		
		/// <summary>
		/// Updates the position for side panel buttons.
		/// </summary>
		/// <param name="sidePanelButtons">Side panel buttons.</param>
		private void UpdatePositionForSidePanelButtons(List<dfButton> sidePanelButtons)
		{
				// Centres a column of 64-unit buttons with 38-unit gaps in the root's fixed
				// height, using integer arithmetic. With FixedHeight 640 and 3 buttons, the stack
				// is 268 units, so the y values are −186, −288 and −390.
				int position = -(dfUIRootManager.FixedHeight - sidePanelButtons.Count * 64 - (sidePanelButtons.Count - 1) * 38) / 2;
				
				foreach (dfButton c in sidePanelButtons) {
						Vector3 newPosition = c.Position;
						newPosition.y = position;
						c.Position = newPosition;
						
						position -= (64 + 38);
				}
		}
		
		/// <summary>
		/// Formats the score distance to text.
		/// </summary>
		/// <returns>The score distance to text.</returns>
		/// <param name="distance">Distance.</param>
		private string FormatScoreDistanceToText(float distance)
		{
				// Converts distance to a share of the level length, capped at 100 and shown with
				// two decimals, for example "25.00%".
				float distFinal = Mathf.Min (100f, distance / octagonManager.GetLevelLength () * 100.0f);
				
				return distFinal.ToString ("0.00") + "%";
		}
		
		private string FormatScoreTimeToText(float time)
		{
				// Splits off whole minutes: 75.5 gives "1 min 15.50 sec", and 9.25 gives "9.25
				// sec" without a minutes part.
				int mins = (int)(time / 60);
				float secs = time - mins * 60;
				
				if (mins > 0) {
						return mins + " min " + secs.ToString ("00.00") + " sec";
				}
				
				return secs.ToString ("0.00") + " sec";
		}
		
		private void ShowControlsHelpIfNeeded()
		{
				// When the controls setting has changed since the last play, the flag is cleared
				// and the matching help overlay replaces the game view with the player disabled;
				// HideControlsHelpAndResumeGame later starts the level audio. Otherwise the level
				// audio starts immediately.
				if (octagonManager.IsControlsChanged ()) {

						octagonManager.SetControlsAsUnchanged ();

						if (octagonManager.IsSwipeControls ()) {
								swipeControlsScreen.gameObject.SetActive (true);
								swipeControlsScreen.Show ();
						} else {
								tapControlsScreen.gameObject.SetActive (true);
								tapControlsScreen.Show ();
						}
						
						player.enabled = false;
						ShowGameScore (false);
						gameScreen.Hide ();
						
				} else {
						
						AudioManager.Instance.StartLevel ();
				}
		}
		
		/// <summary>
		/// The leaderboard is chosen by the current mode, both for showing scores and for loading
		/// them on the finish screen.
		/// </summary>
		private string CurrentLeaderboardID()
		{
				if (octagonManager.IsEndlessMode ()) {
						return "YOUR_ENDLESS_LEADERBOARD_ID";
				} else {
						return "YOUR_CLASSIC_LEADERBOARD_ID";
				}
		}
		
		private bool IsEndlessLeaderboardID(string leaderboardID)
		{
				return leaderboardID.Equals ("YOUR_ENDLESS_LEADERBOARD_ID");
		}

		#endregion

		#region Google Play Services

		/// <summary>
		/// Both authentication outcomes clear the pending flag, so ShowGameCenter becomes usable
		/// again even after a failure.
		/// </summary>
		public void PlayGameServicesAuthenticationSucceeded(string playerId)
		{
								loggingInToGameServices = false;

								Debug.Log ("PlayGameServicesAuthenticationSucceeded");
		}

		public void PlayGameServicesAuthenticationFailed(string error)
		{
								loggingInToGameServices = false;

								Debug.Log ("PlayGameServicesAuthenticationFailed");
		}

		public void PlayGameServicesLoadScoresSucceeded(List<GPGScore> scores)
		{
								// The label shows the first listed score that does not belong to
								// the local player. If every score is the player's own, or the
								// list is empty, the label keeps its previous text.
								GPGPlayerInfo playerInfo = PlayGameServices.getLocalPlayerInfo ();

								for(int i = 0; i < scores.Count; i++) {
										if (!playerInfo.playerId.Equals(scores[i].playerId)) {
												finishScreenTopPlayerLabel.Text = "<span style=\"color: #000000\">" + scores[i].displayName + "</span> LEVEL <b><span style=\"color: #139CCF\">" + scores[i].formattedScore + "</span></b>";
												break;
										}
								}

								Debug.Log("PlayGameServicesLoadScoresSucceeded");
		}
		
		public void PlayGameServicesLoadScoresFailed(string leaderboardID, string error)
		{
								Debug.Log ("PlayGameServicesLoadScoresFailed");
		}

		#endregion

		#region Google in-app billing

		public void GoogleIABBillingSupported()
		{
				// Billing support immediately triggers a quiet inventory query for the premium
				// product, which both fetches its price and detects an earlier purchase.
				inAppBillingSupported = true;

				string[] skus = new string[] { "premium" };
				queryingProductsInProgress = true;
				GoogleIAB.queryInventory( skus );

				Debug.Log ("GoogleIABBillingSupported");
		}
		
		public void GoogleIABBillingNotSupported(string error) 
		{
				Debug.Log ("GoogleIABBillingNotSupported");
		}

		public void GoogleIABQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> queriedSkuInfo)
		{				
				// Only the premium product's price is put into the buy label; any other product
				// details are just logged.
				foreach (GoogleSkuInfo g in queriedSkuInfo) {
						Debug.Log (g);

						if (g.productId.Equals ("premium")) {
								premiumScreenBuyLabel.Text = "<b>BUY NOW</b> FOR " + g.price;
								break;
						}
				}

				foreach (GooglePurchase p in purchases) {

						Debug.Log (p);

						// Premium is granted on the first purchased premium entry when it is not
						// already held. The restore toast appears only when the user asked for a
						// restore.
						if (!octagonManager.IsPremium () && p.productId.Equals ("premium") && p.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {

								if(restoringPurchaseInProgress) {
										EtceteraAndroid.showToast("Previous purchase of Premium restored", true);
								}

								octagonManager.SetPremium ();
								premiumCorner.Hide ();
								finishScreenWarningLabel.Hide ();
								mainMenuScreenWarningPanel.Hide ();

								if (currentScreen == premiumScreen) {
										HidePremium ();
								}

								break;
						}
				}

				// If a restore was requested and premium is still absent after scanning all
				// purchases, the user is told there was nothing to restore.
				if (restoringPurchaseInProgress && !octagonManager.IsPremium()) {
						EtceteraAndroid.showToast("No previous purchase of Premium to restore", true);
				}

				// Both guards are cleared at the end of each query, so a later restore or query
				// can start.
				queryingProductsInProgress = false;
				restoringPurchaseInProgress = false;

				Debug.Log ("GoogleIABQueryInventorySucceeded");
		}
		
		public void GoogleIABQueryInventoryFailed(string error) 
		{
				// Only a user-started restore reports the failure with a toast; the startup query
				// fails silently apart from the log.
				if(restoringPurchaseInProgress) {
						EtceteraAndroid.showToast("Something went wrong with restoring previous prurchase", true);
				}

				queryingProductsInProgress = false;
				restoringPurchaseInProgress = false;

				Debug.Log ("GoogleIABQueryInventoryFailed");
		}

		public void GoogleIABPurchaseSucceeded(GooglePurchase purchase)
		{
				// Grants premium and hides the upsell badge and both warnings. If the purchase
				// screen is open, it closes it and confirms with a toast.
				octagonManager.SetPremium ();
				premiumCorner.Hide ();
				finishScreenWarningLabel.Hide ();
				mainMenuScreenWarningPanel.Hide ();

				buyingProductInProgress = false;
				
				Debug.Log ("GoogleIABPurchaseSucceeded");

				if (currentScreen == premiumScreen) {
						HidePremium ();

						EtceteraAndroid.showToast("Premium successfully purchased", true);
				}
		}

		public void GoogleIABPurchaseFailed(string error)
		{
				buyingProductInProgress = false;

				Debug.Log ("GoogleIABPurchaseFailed " + error);

				// A failure whose message contains "Item Already Owned" is treated as proof of
				// ownership and grants premium the same way a successful purchase does; any other
				// error shows a failure toast.
				if (error.IndexOf ("Item Already Owned") != -1) {
						octagonManager.SetPremium ();
						premiumCorner.Hide ();
						finishScreenWarningLabel.Hide ();
						mainMenuScreenWarningPanel.Hide ();
						
						buyingProductInProgress = false;

						Debug.Log ("Already purchased - restoring premium");
						
						if (currentScreen == premiumScreen) {
								HidePremium ();

								EtceteraAndroid.showToast("You have already purchased Premium and it was now restored", true);
						}
				} else {
						EtceteraAndroid.showToast("Premium purchase failed", true);
				}
		}

		#endregion

		#region Chartboost SDK

		public void ChartboostDidDisplayInterstitial(CBLocation location) 
		{
				// Music pauses while an interstitial is on screen and resumes when it is
				// dismissed.
				Debug.Log ("ChartboostDidDisplayInterstitial");

				// Pause the background music.
				AudioManager.Instance.PauseMusic();
		}

		public void ChartboostDidDismissInterstitial(CBLocation location) 
		{
				Debug.Log ("ChartboostDidDismissInterstitial");

				// Resume the background music.
				AudioManager.Instance.ResumeMusic();

				// Only a dismissed interstitial resets the game-over counter; a failed load leaves
				// it counting, so the next game over tries again.
				failedLevelCounterToShowChartboost = 0;
				modalScreen.Hide ();
				modalScreen.gameObject.SetActive (false);
		}

		// The interstitial has been fetched and cached, and is now ready to be shown in-app
		public void ChartboostDidCacheInterstitial(CBLocation location) 
		{
				Debug.Log ("ChartboostDidCacheInterstitial");
		}

		// The interstitial has failed to load, an error object is passed explaining what went wrong.
		public void ChartboostDidFailToLoadInterstitial(CBLocation location, CBImpressionError error)
		{
				Debug.Log ("ChartboostDidFailToLoadInterstitial");

				// Removes the input-blocking modal that ShowChartboost put up.
				modalScreen.Hide ();
				modalScreen.gameObject.SetActive (false);
		}
		
		#endregion
		
		#region Everyplay

		public void OnEveryplayWasClosed()
		{
				// Resumes the music that ShowEveryplaySharing paused.
				AudioManager.Instance.ResumeMusic();
		}
		
		public void OnEveryplayReadyForRecording(bool enabled)
		{
				Debug.Log ("Everyplay enabled = " + enabled);
				everyplayReadyForRecording = enabled;
		}

		#endregion
		
		/// <summary>
		/// Updates the last finish level warning label.
		/// </summary>
		public void UpdateLastFinishLevelWarningLabel()
		{
				// Time left until the next progress cut, clamped at 0 and shown as hours:minutes.
				// With 50000 s elapsed, 36400 s remain, which is 10 h and 400 s, so the label
				// reads "10:06".
				float remainingHourTime = 86400f - timeSinceLastLevelCut;
				
				if (remainingHourTime < 0) {
						remainingHourTime = 0;
				}

				int hourCount = (int)(remainingHourTime / 3600);
				remainingHourTime -= (hourCount * 3600);
				int minCount = (int)(remainingHourTime / 60);
				remainingHourTime -= (minCount * 60);
				int secCount = (int)(remainingHourTime);

				mainMenuScreenWarningTimeLabel.Text = string.Empty
						+ hourCount.ToString ("00") + ":" + minCount.ToString ("00");

				// The countdown is shown only after at least one level has been finished (highest
				// index above −1) and only to non-premium players.
				mainMenuScreenWarningPanel.IsVisible = octagonManager.GetHighestFinishedLevelIndex () > -1 && !octagonManager.IsPremium ();
				mainMenuScreenWarningTextLabel.IsVisible = octagonManager.GetHighestFinishedLevelIndex () > -1 && !octagonManager.IsPremium ();
				mainMenuScreenWarningTimeLabel.IsVisible = octagonManager.GetHighestFinishedLevelIndex () > -1 && !octagonManager.IsPremium ();
		}

		/// <summary>
		/// Updates the time and distance.
		/// </summary>
		/// <param name="elapsedTime">Time.</param>
		/// <param name="distanceTraveled">Distance.</param>
		public void UpdateScoreLabel(float elapsedTime, float distanceTraveled)
		{
				// Endless mode shows time as m s.cc across the slots. For 75.25 s: minutes 1,
				// seconds 15, hundredths 25, so the slots read "1", "1", "5", "2", "5" and "s".
				lastElapsedTime = elapsedTime;

				if (octagonManager.IsEndlessMode ()) {

						int levelTimeMins = (int)(elapsedTime / 60);
						float levelTimeSec = elapsedTime - (levelTimeMins * 60);
						
						int levelTimeSecInt = Mathf.FloorToInt (levelTimeSec);
						int levelTimeSecRest = Mathf.FloorToInt ((levelTimeSec - levelTimeSecInt) * 100);

						scoreText1.text = levelTimeMins.ToString ();
						// The seconds tens digit is blank under ten seconds with no minutes, and
						// becomes a padding "0" once minutes are shown.
						scoreText3.text = (levelTimeSecInt < 10 ? (levelTimeMins == 0 ? string.Empty : "0") : (levelTimeSecInt / 10).ToString ());
						scoreText4.text = (levelTimeSecInt % 10).ToString ();
						scoreText6.text = (levelTimeSecRest / 10).ToString ();
						scoreText7.text = (levelTimeSecRest % 10).ToString ();
						scoreText8.text = "s";

						// When the tens digit is blank, the following slots shift left by one
						// digit width of 0.97.
						float offset = (scoreText3.text == string.Empty ? -0.97f : 0f);
						
						// Under one minute, the minute slots are hidden and the rest use the
						// compact layout; from one minute on, all eight slots use fixed wider
						// positions.
						if (levelTimeMins == 0) {
								scoreText1.renderer.enabled = false;
								scoreText2.renderer.enabled = false;
								scoreText3.renderer.enabled = true;
								scoreText4.renderer.enabled = true;
								scoreText5.renderer.enabled = true;
								scoreText6.renderer.enabled = true;
								scoreText7.renderer.enabled = true;
								scoreText8.renderer.enabled = true;
								
								scoreText3.transform.localPosition = new Vector3 (0, 0, 0);
								scoreText4.transform.localPosition = new Vector3 (0.97f + offset, 0, 0);
								scoreText5.transform.localPosition = new Vector3 (1.82f + offset, 0, 0);
								scoreText6.transform.localPosition = new Vector3 (2.67f + offset, 0, 0);
								scoreText7.transform.localPosition = new Vector3 (3.64f + offset, 0, 0);
								scoreText8.transform.localPosition = new Vector3 (4.61f + offset, 0, 0);
						} else {
								scoreText1.renderer.enabled = true;
								scoreText2.renderer.enabled = true;
								scoreText3.renderer.enabled = true;
								scoreText4.renderer.enabled = true;
								scoreText5.renderer.enabled = true;
								scoreText6.renderer.enabled = true;
								scoreText7.renderer.enabled = true;
								scoreText8.renderer.enabled = true;
								
								scoreText1.transform.localPosition = new Vector3 (0, 0, 0);
								scoreText2.transform.localPosition = new Vector3 (1.30f, 0, 0);
								scoreText3.transform.localPosition = new Vector3 (3.30f, 0, 0);
								scoreText4.transform.localPosition = new Vector3 (4.27f, 0, 0);
								scoreText5.transform.localPosition = new Vector3 (5.12f, 0, 0);
								scoreText6.transform.localPosition = new Vector3 (5.97f, 0, 0);
								scoreText7.transform.localPosition = new Vector3 (6.94f, 0, 0);
								scoreText8.transform.localPosition = new Vector3 (7.91f, 0, 0);
						}
				} else {

						// Classic mode shows progress as a percentage with two decimals. For
						// distance 37.5 of a 150-long level, that is 25, which fills the slots
						// with "2", "5", "0", "0" and "%".
						float distanceTraveledInPercents = Mathf.Min (100f, distanceTraveled / octagonManager.GetLevelLength () * 100.0f);

						int distanceTraveledInPercentsInt = Mathf.FloorToInt (distanceTraveledInPercents);
						int distanceTraveledInPercentsRest = Mathf.FloorToInt ((distanceTraveledInPercents - distanceTraveledInPercentsInt) * 100);

						scoreText3.text = (distanceTraveledInPercentsInt < 10 ? string.Empty : (distanceTraveledInPercentsInt / 10).ToString ());
						scoreText4.text = (distanceTraveledInPercentsInt % 10).ToString ();
						scoreText6.text = (distanceTraveledInPercentsRest / 10).ToString ();
						scoreText7.text = (distanceTraveledInPercentsRest % 10).ToString ();
						scoreText8.text = "%";
						
						// At 100% every slot is hidden, so the score vanishes when the level is
						// complete by distance.
						if (distanceTraveledInPercents >= 100) {
								// level complete by distance
								
								scoreText1.renderer.enabled = false;
								scoreText2.renderer.enabled = false;
								scoreText3.renderer.enabled = false;
								scoreText4.renderer.enabled = false;
								scoreText5.renderer.enabled = false;
								scoreText6.renderer.enabled = false;
								scoreText7.renderer.enabled = false;
								scoreText8.renderer.enabled = false;
						} else {
								scoreText1.renderer.enabled = false;
								scoreText2.renderer.enabled = false;
								scoreText3.renderer.enabled = true;
								scoreText4.renderer.enabled = true;
								scoreText5.renderer.enabled = true;
								scoreText6.renderer.enabled = true;
								scoreText7.renderer.enabled = true;
								scoreText8.renderer.enabled = true;
						}

						float offset = (scoreText3.text == string.Empty ? -0.97f : 0f);
						
						scoreText3.transform.localPosition = new Vector3 (0, 0, 0);
						scoreText4.transform.localPosition = new Vector3 (0.97f + offset, 0, 0);
						scoreText5.transform.localPosition = new Vector3 (1.82f + offset, 0, 0);
						scoreText6.transform.localPosition = new Vector3 (2.67f + offset, 0, 0);
						scoreText7.transform.localPosition = new Vector3 (3.64f + offset, 0, 0);
						// The percent sign sits at 4.77, a little further right than the "s" in
						// endless mode (4.61).
						scoreText8.transform.localPosition = new Vector3 (4.77f + offset, 0, 0);
				}
		}

		/// <summary>
		/// Shows the pause game.
		/// </summary>
		public void ShowPauseGame()
		{
				// Recording pauses first, then the menu state is restored the same way Start sets
				// it up, with the pause audio instead of the menu audio.
				Everyplay.PauseRecording();
		
				SetAndShowCurrentScreen (pauseScreen);
				
				player.enabled = false;
				player.HideGameplayObjects ();
				
				octagonManager.HideOctagon ();
				
				AudioManager.Instance.PauseGame ();
				
				lensManager.backgroundLensParticleSystem.renderer.enabled = false;
				stripsManager.EnableMenuStyle (true);
				gyroController.EnableRotation = true;
				
				if (octagonManager.IsEndlessMode ()) {
						pauseScreenHeaderLabel.Text = "TIME <b>" + this.FormatScoreTimeToText (lastElapsedTime) + "</b>";
				} else {
						// A level counts as practice when its index is at or below the highest
						// finished index; the header shows the index plus 1.
						pauseScreenHeaderLabel.Text = (octagonManager.GetCurrentLevelIndex () <= octagonManager.GetHighestFinishedLevelIndex () ? "PRACTICE " : string.Empty) + "LEVEL <b>" + (octagonManager.GetCurrentLevelIndex () + 1) + "</b>";
				}
		}

		/// <summary>
		/// Resumes the game.
		/// </summary>
		public void ResumeGame()
		{
				// Reverses ShowPauseGame step for step: recording resumes, the player and octagon
				// return, and gyro rotation is turned off for gameplay.
				Everyplay.ResumeRecording();
		
				SetAndShowCurrentScreen (gameScreen);
				
				player.enabled = true;
				player.ShowGameplayObjects ();
				
				octagonManager.ShowOctagon ();
				
				AudioManager.Instance.ResumeGame ();
				
				lensManager.backgroundLensParticleSystem.renderer.enabled = true;
				stripsManager.EnableMenuStyle (false);
				gyroController.EnableRotation = false;
		}

		/// <summary>
		/// Quits the game.
		/// </summary>
		public void QuitGame()
		{
				// Leaves the level for the start screen. For non-premium players, a ready Unity ad
				// is then shown with the game paused, and its result is only logged.
				player.HideFountainLensParticleSystem ();
				
				AudioManager.Instance.EnterMainMenu ();

				ShowStartGame ();

				if (!octagonManager.IsPremium () && Advertisement.isReady()) {
						ShowOptions options = new ShowOptions();
						options.pause = true;
						options.resultCallback = result => {
								Debug.Log(result.ToString());
						};

						Advertisement.Show(null, options);
				}
		}

		/// <summary>
		/// Asks to quit application.
		/// </summary>
		public void AskToQuitApplication()
		{
				// Fills the shared alert view for the quit question; AlertViewRightButtonPressed
				// reads alertViewType to decide what "quit" does.
				alertViewType = AlertViewType.QuitApplication;
				alertViewTitleLabel.Text = "QUIT GAME";
				alertViewMessageLabel.Text = "Do you really want to quit a game?";
				alertViewLeftButton.Text = "no";
				alertViewRightButton.Text = "quit";

				alertViewScreen.gameObject.SetActive (true);
				alertViewScreen.Show ();
		}

		/// <summary>
		/// Shows the Everyplay.
		/// </summary>
		public void ShowEveryplay()
		{
				// Everyplay calls are skipped on platforms where the SDK reports no support.
				if (!Everyplay.IsSupported ()) {
						return;
				}
				
				Everyplay.Show();
		}

		/// <summary>
		/// Shows the Everyplay sharing.
		/// </summary>
		public void ShowEveryplaySharing()
		{
				if (!Everyplay.IsSupported ()) {
						return;
				}
				
				// Without a recording to share, this opens Everyplay itself. Otherwise it tags the
				// level, pauses the music (resumed by OnEveryplayWasClosed) and opens the sharing
				// modal.
				if (!everyplayReadyForRecording) {
						ShowEveryplay ();
						
						return;
				}
				
				Everyplay.SetMetadata ("level", octagonManager.GetLastPlayedLevelIndex ());
				AudioManager.Instance.PauseMusic();
				Everyplay.ShowSharingModal();
		}

		/// <summary>
		/// Shows the chartboost.
		/// </summary>
		public void ShowChartboost()
		{
				// A cached interstitial is shown behind the modal input blocker. Without one, only
				// a cache request is made, and nothing is shown this time.
				if (Chartboost.hasInterstitial(CBLocation.Default)) {
						Debug.Log("have Cached Interstitial");

						modalScreen.gameObject.SetActive (true);
						modalScreen.Show ();

						Chartboost.showInterstitial(CBLocation.Default);
				} else {
						Debug.Log("don't have Cached Interstitial");
						Chartboost.cacheInterstitial(CBLocation.Default);
				}
		}

		/// <summary>
		/// Shows the game center.
		/// </summary>
		public void ShowGameCenter()
		{
				// Taps are ignored while silent sign-in is pending. A signed-in player sees the
				// all-time leaderboard for the current mode, and anyone else is asked to sign in.
				if (!loggingInToGameServices) {
						if (PlayGameServices.isSignedIn ()) {
								Debug.Log ("is signed in");
								PlayGameServices.showLeaderboard (CurrentLeaderboardID (), GPGLeaderboardTimeScope.AllTime);
						} else {
								Debug.Log ("is not signed in");
								
								PlayGameServices.authenticate ();
						}
				}
		}

		/// <summary>
		/// Shows the twitter.
		/// </summary>
		public void ShowTwitter()
		{

		}

		public void ShowGeneralShare()
		{
				// Each share button builds its text and hands it to ShareMessage, which opens the
				// Android share sheet.
				ShareMessage ("You will both love&hate this game! Octagon - A Minimal Arcade Game with Maximum Challenge - https://play.google.com/store/apps/details?id=com.example.octagon #octagongame");
		}

		public void ShowFinishedLevelShare()
		{
				// The share text uses the raw current level index, without the +1 that the
				// on-screen labels add.
				ShareMessage ("I reached level " + octagonManager.GetCurrentLevelIndex () + " in Octagon! Dare to beat me? https://play.google.com/store/apps/details?id=com.example.octagon #octagongame");
		}

		public void ShowEndlessLevelTimeShare()
		{
				// The time comes from octagonManager's last level time, formatted like the
				// on-screen results.
				ShareMessage ("I last " + FormatScoreTimeToText (octagonManager.GetLastLevelTime()) + " in Octagon! Dare to beat me? https://play.google.com/store/apps/details?id=com.example.octagon #octagongame");
		}

		/// <summary>
		/// Toggles the sound.
		/// </summary>
		public void ToggleSound()
		{
				// Flips the stored sound setting and the speaker sprite together, so they cannot
				// drift apart.
				if (AudioManager.Instance.IsSoundEnabled ()) {
						mainMenuScreenSoundButton.BackgroundSprite = "wSBSpeakerOff_r";
						AudioManager.Instance.SetSoundEnabled (false);
				} else {
						mainMenuScreenSoundButton.BackgroundSprite = "wSBSpeakerOn_r";
						AudioManager.Instance.SetSoundEnabled (true);
				}
		}

		/// <summary>
		/// Restarts the level.
		/// </summary>
		public void RestartLevel()
		{
				// RestartLevel, RegenerateAndRestartLevel and PlayNextLevel share one sequence:
				// switch to the game screen, check the level index, reset the player, show the
				// octagon, switch visuals to gameplay, maybe show controls help, then start
				// recording if Everyplay is ready. This variant regenerates the level only in
				// endless mode, so a classic retry replays the same layout.
				Everyplay.StopRecording();
			
				SetAndShowCurrentScreen (gameScreen);
				
				// restart level
				octagonManager.CheckCurrentLevelIndex ();

				player.enabled = true;
				player.ShowGameplayObjects ();
				player.ResetPlayer ();
				
				if (octagonManager.IsEndlessMode ()) {
						octagonManager.RegenerateLevel ();
				}

				octagonManager.ShowOctagon ();

				lensManager.backgroundLensParticleSystem.renderer.enabled = true;
				stripsManager.EnableMenuStyle (false);
				gyroController.EnableRotation = false;

				ShowControlsHelpIfNeeded ();

				if (everyplayReadyForRecording) {						
						Everyplay.StartRecording();
				}
		}

		public void RegenerateAndRestartLevelFromSidebar()
		{
				// Saving this key hides the regenerate hint on every later game over, because
				// ShowGameOver checks for it.
				PlayerPrefs.SetInt ("regenerateLevelHelpShown", 1);
				gameOverScreenRegenerateButtonHelp.Hide ();
				
				RegenerateAndRestartLevel ();
		}
		
		/// <summary>
		/// Regenerates and restarts the level.
		/// </summary>
		public void RegenerateAndRestartLevel()
		{
				// Unlike RestartLevel, this always builds a new level layout, whatever the mode.
				Everyplay.StopRecording();
		
				SetAndShowCurrentScreen (gameScreen);

				// restart level
				octagonManager.CheckCurrentLevelIndex ();
				
				player.enabled = true;
				player.ShowGameplayObjects ();
				player.ResetPlayer ();
				
				octagonManager.RegenerateLevel ();
				
				octagonManager.ShowOctagon ();
				
				lensManager.backgroundLensParticleSystem.renderer.enabled = true;
				stripsManager.EnableMenuStyle (false);
				gyroController.EnableRotation = false;
				
				ShowControlsHelpIfNeeded ();

				if (everyplayReadyForRecording) {						
						Everyplay.StartRecording();
				}
		}

		/// <summary>
		/// Plays the next level.
		/// </summary>
		public void PlayNextLevel()
		{
				// Follows the shared start sequence but does not stop the Everyplay recording
				// first, and always regenerates the level.
				SetAndShowCurrentScreen (gameScreen);
				
				// play next level
				octagonManager.CheckCurrentLevelIndex ();
				
				player.enabled = true;
				player.ShowGameplayObjects ();
				player.ResetPlayer ();
				
				octagonManager.RegenerateLevel ();
				
				octagonManager.ShowOctagon (); 
				
				lensManager.backgroundLensParticleSystem.renderer.enabled = true;
				stripsManager.EnableMenuStyle (false);
				gyroController.EnableRotation = false;
				
				ShowControlsHelpIfNeeded ();
				
				if (everyplayReadyForRecording) {						
						Everyplay.StartRecording();
				}
		}

		/// <summary>
		/// Shows the game over.
		/// </summary>
		public void ShowGameOver(float elapsedTime, float distanceTraveled)
		{
				// Stops recording and switches to the menu state with game-over audio. It then
				// fills the result rings and labels, lays out the side buttons, and counts towards
				// the next interstitial.
				Everyplay.StopRecording();
		
				SetAndShowCurrentScreen (gameOverScreen);
				
				player.enabled = false;
				player.HideGameplayObjects ();
				
				octagonManager.HideOctagon ();
				
				AudioManager.Instance.GameOver ();
				
				lensManager.backgroundLensParticleSystem.renderer.enabled = false;
				stripsManager.EnableMenuStyle (true);
				gyroController.EnableRotation = true;
				
				// The regenerate hint shows only in classic mode and only until the sidebar
				// regenerate button has been used once.
				gameOverScreenRegenerateButtonHelp.IsVisible = !PlayerPrefs.HasKey ("regenerateLevelHelpShown") && !octagonManager.IsEndlessMode ();
				
				if (octagonManager.IsEndlessMode ()) {
						gameOverScreenRegenerateButton.Hide ();
						gameOverScreenHeaderLabel.Hide ();
						
						// In endless mode the black octagon is hidden and the blue ring is full,
						// while the red ring shows this run against the best. For 30 s against a
						// 60 s best, the red ring is at 0.5.
						blackOctagon.renderer.enabled = false;
						
						blueOctagon.RadialSpriteProgress = 1;
						redOctagon.RadialSpriteProgress = elapsedTime / octagonManager.GetLongestTime ();
					
						string resultsText = string.Empty;
						
						// A time below the stored best shows the best time. Anything else,
						// including a tie, shows NEW BEST.
						if (elapsedTime < octagonManager.GetLongestTime ()) {
								resultsText = "<span style=\"color: #686D7F\">BEST </span><b><span style=\"color: #139CCF; character-spacing:3\">" + FormatScoreTimeToText (octagonManager.GetLongestTime ()) + "</span></b>";
								
								gameOverScreenResultsBestLabel.Text = resultsText;
								
								gameOverScreenResultsBestLabel.Show ();
								gameOverScreenResultsNewBestLabel.Hide ();
						} else {
								resultsText = "<span style=\"color: #FB0025\">NEW BEST</span>";
								
								gameOverScreenResultsNewBestLabel.Text = resultsText;
								
								gameOverScreenResultsNewBestLabel.Show ();
								gameOverScreenResultsBestLabel.Hide ();
						}
						
						resultsText = "<span style=\"color: #686D7F\">LAST </span><b><span style=\"color: #FB0025; character-spacing:3\">" + FormatScoreTimeToText (elapsedTime) + "</span></b>";
						gameOverScreenResultsLastLabel.Text = resultsText;
				} else {
						gameOverScreenRegenerateButton.Show ();
						gameOverScreenHeaderLabel.Show ();
						
						gameOverScreenHeaderLabel.Text = (octagonManager.GetCurrentLevelIndex () <= octagonManager.GetHighestFinishedLevelIndex () ? "PRACTICE " : string.Empty) + "LEVEL <b>" + (octagonManager.GetCurrentLevelIndex () + 1) + "</b>";
						
						// In classic mode both rings are fractions of the level length: blue for
						// the best distance and red for this run.
						blueOctagon.RadialSpriteProgress = octagonManager.GetLongestDistance () / octagonManager.GetLevelLength ();
						redOctagon.RadialSpriteProgress = distanceTraveled / octagonManager.GetLevelLength ();
					
					string resultsText = string.Empty;

					if (distanceTraveled < octagonManager.GetLongestDistance ()) {
							resultsText = "<span style=\"color: #686D7F\">BEST </span><b><span style=\"color: #139CCF; character-spacing:3\">" + FormatScoreDistanceToText (octagonManager.GetLongestDistance ()) + "</span></b>";
							
							gameOverScreenResultsBestLabel.Text = resultsText;
							
							gameOverScreenResultsBestLabel.Show ();
							gameOverScreenResultsNewBestLabel.Hide ();
							} else {
							resultsText = "<span style=\"color: #FB0025\">NEW BEST</span>";
							
							gameOverScreenResultsNewBestLabel.Text = resultsText;
							
							gameOverScreenResultsNewBestLabel.Show ();
							gameOverScreenResultsBestLabel.Hide ();
						}
						
						resultsText = "<span style=\"color: #686D7F\">LAST </span><b><span style=\"color: #FB0025; character-spacing:3\">" + FormatScoreDistanceToText (distanceTraveled) + "</span></b>";
						gameOverScreenResultsLastLabel.Text = resultsText;
				}
				
				List<dfButton> sidePanelButtons = new List<dfButton> ();
				
				foreach (dfButton c in gameOverScreenSidePanelButtons) {
						if (c.IsVisible) {
								sidePanelButtons.Add (c);
						}
				}
				
				UpdatePositionForSidePanelButtons (sidePanelButtons);
				
				// show
				failedLevelCounterToShowChartboost++;
				
				if (!octagonManager.IsPremium () && failedLevelCounterToShowChartboost >= 5) {
						this.ShowChartboost ();
				}
		}

		/// <summary>
		/// Shows the finish.
		/// </summary>
		public void ShowFinish()
		{
				Everyplay.StopRecording();

				// reset lats level cut time if finish level is played
				timeSinceLastLevelCut = 0.0f;
				
				float currentTime = (float)System.DateTime.Now.Subtract (referenceDateTime).TotalSeconds;
				PlayerPrefs.SetFloat ("lastLevelCutTime", currentTime);
				
				// Requests leaderboard scores now; PlayGameServicesLoadScoresSucceeded fills the
				// top-player label later, when they arrive.
				PlayGameServices.loadScoresForLeaderboard (CurrentLeaderboardID (), GPGLeaderboardTimeScope.AllTime,
						true, false);

				SetAndShowCurrentScreen (finishScreen);
				
				player.enabled = false;
				player.HideGameplayObjects ();
				
				octagonManager.HideOctagon ();
				
				AudioManager.Instance.Finish ();
				
				lensManager.backgroundLensParticleSystem.renderer.enabled = false;
				stripsManager.EnableMenuStyle (true);
				gyroController.EnableRotation = true;
				
				// Compares the current and last played level indices. When they are equal, the
				// header gets the PRACTICE prefix and the footer reads TAP TO PRACTICE NEXT.
				bool isPractice = (octagonManager.GetCurrentLevelIndex () != octagonManager.GetLastPlayedLevelIndex ());
				finishScreenHeaderLabel.Text = (isPractice ? string.Empty : "PRACTICE ") + "LEVEL <b><span style=\"color: #FB0025\">" + (octagonManager.GetLastPlayedLevelIndex () + 1) + "</span></b>";
				
				string[] congratzText = new string[] {
						"CRITICAL HIT!",
						"EPIC!",
						"AMAZEBALLS!",
						"WHAT A BELTER!",
						"BRILLIANT!",
						"PERFECTION!",
						"CHECK YOU OUT!",
						"THAT'S HOW IT'S DONE!"
				};
				
				// Rounds Random.value × 7 to the nearest whole number, which gives an index from 0
				// to 7 into the eight phrases.
				finishScreenCongratzLabel.Text = congratzText [(int)(UnityEngine.Random.value * (congratzText.Length - 1) + 0.5f)];
				finishScreenFooterLabel.Text = isPractice ? "TAP TO PLAY NEXT" : "TAP TO PRACTICE NEXT";
				
				List<dfButton> sidePanelButtons = new List<dfButton> ();
				
				foreach (dfButton c in finishScreenSidePanelButtons) {
						if (c.IsVisible) {
								sidePanelButtons.Add (c);
						}
				}
				
				UpdatePositionForSidePanelButtons (sidePanelButtons);
				
				finishScreenWarningLabel.IsVisible = !octagonManager.IsPremium ();
				
				// Each finished level adds 3 to octagonManager's controls help counter.
				octagonManager.SetControlsHelpShownCount (octagonManager.GetControlsHelpShownCount () + 3);

				// Once the highest finished index reaches 3, each finish lowers the requirement.
				// At zero, with fewer than three prompts so far, it prompts for a review, saves
				// the count and requires two more finishes. For example, the prompts come on the
				// 1st, 3rd and 5th qualifying finishes of a launch.
				if (octagonManager.GetHighestFinishedLevelIndex () >= 3 && askForReviewRequiredFinishedLevelCount > 0) {
						askForReviewRequiredFinishedLevelCount--;
				}
				
				if (askForReviewRequiredFinishedLevelCount <= 0 && askForReviewShowCount < 3) {
						askForReviewShowCount++;
						PlayerPrefs.SetInt ("askForReviewShowCount", askForReviewShowCount);
						askForReviewRequiredFinishedLevelCount = 2;
						
						// Ask for review ! ! !
						AskForReview ();
				} else if (!octagonManager.IsPremium ()) {
						// A finish that does not prompt for a review tries an interstitial for
						// non-premium players instead.
						this.ShowChartboost ();
				}
		}

		/// <summary>
		/// Shows the start game.
		/// </summary>
		public void ShowStartGame()
		{
				// Endless mode needs premium, so a non-premium player is moved back to classic
				// mode and sent to the purchase screen, which will return to the screen they came
				// from.
				if (octagonManager.IsEndlessMode () && !octagonManager.IsPremium ()) {
						// endless mode is premium-disabled
						octagonManager.SetEndlessMode (false);
					
						ShowPremium ();
				
						return;
				}
				
				SetAndShowCurrentScreen (startGameScreen);
				
				// The endless start screen shows the best time and the endless side buttons. The
				// classic start screen shows either the practice level or the count of finished
				// levels.
				if (octagonManager.IsEndlessMode ()) {
						startGameScreenClassicSidePanel.Hide ();
						startGameScreenEndlessSidePanel.Show ();
						
						startGameScreenHeaderLabel.Text = "<span style=\"color: #686D7F\">BEST TIME</span> <b><span style=\"color: #FB0025\">" + FormatScoreTimeToText (octagonManager.GetLongestTime ()) + "</span></b>";
						startGameScreenHeaderLabel.Show ();
						startGameScreenHeaderPracticeLabel.Hide ();
						
						List<dfButton> sidePanelButtons = new List<dfButton> ();
						
						foreach (dfButton c in startGameScreenEndlessSidePanelButtons) {
								if (c.IsVisible) {
										sidePanelButtons.Add (c);
								}
						}
						
						UpdatePositionForSidePanelButtons (sidePanelButtons);
				} else {
						startGameScreenClassicSidePanel.Show ();
						startGameScreenEndlessSidePanel.Hide ();
						
						// If the current level has already been finished, the start screen names
						// it as a practice level; otherwise it shows how many levels are finished.
						if (octagonManager.GetCurrentLevelIndex () <= octagonManager.GetHighestFinishedLevelIndex ()) {
								startGameScreenHeaderPracticeLabel.Text = "<span style=\"color: #FB0025\">PRACTICE LEVEL <b>" + (octagonManager.GetCurrentLevelIndex () + 1) + "</b></span>";
								startGameScreenHeaderPracticeLabel.Show ();
								startGameScreenHeaderLabel.Hide ();
						} else {
								startGameScreenHeaderLabel.Text = "<span style=\"color: #686D7F\">LEVELS FINISHED</span> <b><span style=\"color: #FB0025\">" + (octagonManager.GetHighestFinishedLevelIndex () + 1) + "</span></b>";
								startGameScreenHeaderLabel.Show ();
								startGameScreenHeaderPracticeLabel.Hide ();
						}
						
						List<dfButton> sidePanelButtons = new List<dfButton> ();
						
						foreach (dfButton c in startGameScreenClassicSidePanelButtons) {
								if (c.IsVisible) {
										sidePanelButtons.Add (c);
								}
						}
						
						UpdatePositionForSidePanelButtons (sidePanelButtons);
				}
		}
		
		/// <summary>
		/// Shows the main menu.
		/// </summary>
		public void ShowMainMenu()
		{
				// The octagon is turned to the face of the current mode (0 for classic, 180 for
				// endless) with the spin stopped. The holder pose is reset because Update moves
				// and rotates it on other screens.
				SetAndShowCurrentScreen (mainMenuScreen);
				
				if (octagonManager.IsEndlessMode ()) {
						mainMenuScreenClassicPanel.Hide ();
						mainMenuScreenEndlessPanel.Show ();
						
						octagonAngle = 180;
				} else {
						mainMenuScreenClassicPanel.Show ();
						mainMenuScreenEndlessPanel.Hide ();
						
						octagonAngle = 0;
				}
				
				octagonSpinVelocity = 0;
				blackOctagon.transform.localEulerAngles = new Vector3 (octagonAngle, 0, 0);
				
				octagonHolder.transform.localPosition = new Vector3 (0, 0, 2f);
				octagonHolder.transform.localRotation = Quaternion.identity;

				// The warning starts hidden for premium players, and the label update then also
				// hides it when no level has been finished.
				mainMenuScreenWarningPanel.IsVisible = !octagonManager.IsPremium ();
				mainMenuScreenWarningTextLabel.IsVisible = !octagonManager.IsPremium ();
				mainMenuScreenWarningTimeLabel.IsVisible = !octagonManager.IsPremium ();
				UpdateLastFinishLevelWarningLabel ();
		}

		/// <summary>
		/// Shows the credits.
		/// </summary>
		public void ShowCredits()
		{
				SetAndShowCurrentScreen (creditsScreen);
				
				// Only the button for the active scheme is visible. After layout, the hidden one
				// is moved to the visible one's position, so toggling swaps them in place.
				creditsScreenSwipeControlsButtom.IsVisible = octagonManager.IsSwipeControls ();
				creditsScreenTapControlsButtom.IsVisible = !octagonManager.IsSwipeControls ();

				List<dfButton> sidePanelButtons = new List<dfButton> ();
				
				foreach (dfButton c in creditsScreenSidePanelButtons) {
						if (c.IsVisible) {
								sidePanelButtons.Add (c);
						}
				}
				
				UpdatePositionForSidePanelButtons (sidePanelButtons);
				
				if (creditsScreenSwipeControlsButtom.IsVisible) {
						creditsScreenTapControlsButtom.Position = creditsScreenSwipeControlsButtom.Position;
				} else if (creditsScreenTapControlsButtom.IsVisible) {
						creditsScreenSwipeControlsButtom.Position = creditsScreenTapControlsButtom.Position;
				}
		}
		
		#region select level

		public void ShowSelectLevel()
		{
				// The level select screen opens on the current level: the angle is index × 180, so
				// level index 3 starts at 540 degrees.
				SetAndShowCurrentScreen (selectLevelScreen);

				selectLevelScreenHeaderLabel.Text = "LEVELS FINISHED <b><span style=\"color: #FB0025\">" + (octagonManager.GetHighestFinishedLevelIndex () + 1) + "</span></b>";
				
				// If the current level is the first unfinished one, it is labelled NEW, matching
				// the label FixedUpdate shows for that face.
				if (octagonManager.GetHighestFinishedLevelIndex () + 1 == octagonManager.GetCurrentLevelIndex ()) {
						selectLevelScreenLevelLabel.Text = "NEW";
				} else {
						selectLevelScreenLevelLabel.Text = (octagonManager.GetCurrentLevelIndex () + 1).ToString ();
				}

				selectedLevelIndex = octagonManager.GetCurrentLevelIndex ();
				octagonSpinVelocity = 0;
				octagonAngle = octagonManager.GetCurrentLevelIndex () * 180;
				blackOctagon.transform.localEulerAngles = new Vector3 (octagonAngle, 0, 0);

				octagonHolder.transform.localPosition = new Vector3 (0, 0, 2f);
				octagonHolder.transform.localRotation = Quaternion.identity;
		}
		
		public void StartSelectedLevel()
		{
				// The selected level becomes current and starts through PlayNextLevel, which
				// regenerates it.
				octagonManager.SetCurrentLevelIndex (selectedLevelIndex);
				
				PlayNextLevel ();
		}

		#endregion

		#region premium

		public void ShowPremium()
		{
				// The purchase screen remembers where it was opened from; HidePremium switches
				// back there after purchase or restore.
				prePremiumScreen = currentScreen;

				SetAndShowCurrentScreen (premiumScreen);
		}

		public void HidePremium()
		{
				SetAndShowCurrentScreen (prePremiumScreen);
		}

		public void RestorePurchase()
		{
				Debug.Log ("restore");

				// A restore runs only when billing is supported and no other inventory query is
				// running. It reuses the startup query path, with the restore flag turning on
				// user-facing toasts.
				if (!queryingProductsInProgress && inAppBillingSupported) {
						restoringPurchaseInProgress = true;

						string[] skus = new string[] { "premium" };
						queryingProductsInProgress = true;
						GoogleIAB.queryInventory( skus );
				}
		}

		public void PurchasePremium()
		{
				Debug.Log ("purchase");

				// A purchase starts only when billing is supported and no other purchase is
				// pending; the flag is cleared by the success or failure callback.
				if (!buyingProductInProgress && inAppBillingSupported) {
						buyingProductInProgress = true;
						GoogleIAB.purchaseProduct ("premium");
				}
		}

		#endregion

		#region other

		public void OpenWebPage(string url)
		{
				Application.OpenURL (url);
		}
      
		public void ShowFlowWebPage()
		{
				OpenWebPage ("http://studio.example");
		}
        
		public void ShowObdetixWebPage()
		{
				OpenWebPage ("http://designer.example");
		}
        
		public void ShowDalvelioWebPage()
		{
				OpenWebPage ("http://artist.example");
		}

		public void ShowPriridorWebPage()
		{
				OpenWebPage ("http://musician.example");
		}

		public void ShowPlayStorePage()
		{
				OpenWebPage ("https://play.google.com/store/apps/details?id=com.example.octagon");
		}

		public void ShowAppstorePage()
		{
				OpenWebPage ("https://itunes.apple.com/app/octagon-minimal-arcade-game/idYOUR_APP_STORE_ID?ls=1&mt=8");
		}
		
		public void AskForReview()
		{
				// Shows the native review dialog with custom button titles; the result is not
				// handled here.
				EtceteraAndroid.askForReviewSetButtonTitles ("Remind me later", "No, get of my back", "Rate the game");
				EtceteraAndroid.askForReviewNow ("RATE OCTAGON", "Thanks for playing our game! If you’re having fun, rate Octagon and help us to make it even better. The Octagon Team", false);
		}

		public void OpenReviewPageInStore()
		{
				EtceteraAndroid.openReviewPageInPlayStore (false);
		}

		/// <summary>
		/// Escapes the URLE xtra.
		/// </summary>
		/// <returns>The URLE xtra.</returns>
		/// <param name="url">URL.</param>
		public string EscapeURLExtra(string url)
		{
				// EscapeURL encodes spaces as "+"; replacing "+" with "%20" encodes them the other
				// way. A literal plus sign is already "%2B" at that point, so only spaces change.
				return WWW.EscapeURL (url).Replace ("+", "%20");
		}

		/// <summary>
		/// Asks for feedback.
		/// </summary>
		public void AskForFeedback()
		{
				string subject = "Octagon feedback";
				string email = "support@studio.example";
				// The feedback body carries the OS, the device model and bundleVersion, to help
				// identify the device that sent it.
				string body = "*** " + SystemInfo.operatingSystem + ", " + SystemInfo.deviceModel + ", v. " + bundleVersion + " ***";
				
				Debug.Log (body);
				
				EtceteraAndroid.showEmailComposer (email, subject, body, false);
		}
		
		/// <summary>
		/// Shares the message.
		/// </summary>
		/// <param name="message">Message.</param>
		public void ShareMessage(string message)
		{
				// Builds an Android ACTION_SEND intent with plain-text content and starts it from
				// Unity's current activity, which opens the system share chooser.
				AndroidJavaClass intentClass = new AndroidJavaClass ("android.content.Intent");
				AndroidJavaObject intentObject = new AndroidJavaObject ("android.content.Intent");
				intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
				intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<AndroidJavaObject>("EXTRA_TEXT"), message);
				intentObject.Call<AndroidJavaObject>("setType", "text/plain");
				AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
				currentActivity.Call ("startActivity", intentObject);
		}
		
		#endregion

		#region controls and reset

		/// <summary>
		/// Asks to reset.
		/// </summary>
		public void AskToReset()
		{
				// Both alert events are subscribed just before the native alert opens. Each
				// handler removes both again, so a later alert from another feature on the same
				// events cannot trigger a reset.
				EtceteraAndroidManager.alertButtonClickedEvent += AskToResetAlertButtonClickedEvent;
				EtceteraAndroidManager.alertCancelledEvent += AskToResetAlertCancelledEvent;

				EtceteraAndroid.showAlert ("RESET GAME", "Do you really want to reset your game? All progress will be lost.", "yes", "no");
		}

		public void AskToResetAlertButtonClickedEvent(string buttonText)
		{
				EtceteraAndroidManager.alertButtonClickedEvent -= AskToResetAlertButtonClickedEvent;
				EtceteraAndroidManager.alertCancelledEvent -= AskToResetAlertCancelledEvent;

				// The alert returns the button title, so the check must match the "yes" title
				// passed to showAlert exactly.
				if (buttonText == "yes") {
						octagonManager.ResetProgress ();
				}
		}

		public void AskToResetAlertCancelledEvent()
		{
				EtceteraAndroidManager.alertButtonClickedEvent -= AskToResetAlertButtonClickedEvent;
				EtceteraAndroidManager.alertCancelledEvent -= AskToResetAlertCancelledEvent;
		}
		
		/// <summary>
		/// Changes the controls.
		/// </summary>
		public void ChangeControls()
		{
				// Flips the control scheme, then refreshes the two credits buttons so the visible
				// one matches the new scheme.
				octagonManager.SetSwipeControls (!octagonManager.IsSwipeControls ());
				creditsScreenSwipeControlsButtom.IsVisible = octagonManager.IsSwipeControls ();
				creditsScreenTapControlsButtom.IsVisible = !octagonManager.IsSwipeControls ();
		}

		/// <summary>
		/// Asks for control change.
		/// </summary>
		public void AskForControlChange()
		{
				// Only the first change on a device asks for confirmation, and the count is saved
				// before the alert opens. Later taps switch controls at once.
				if (controlsChangedAlertViewShowCount < 1) {
						
						controlsChangedAlertViewShowCount++;
						PlayerPrefs.SetInt ("controlsChangedAlertViewShowCount", controlsChangedAlertViewShowCount);

						string message = "You are about to change " + (octagonManager.IsSwipeControls() ? "swipe" : "tap") + " controls to " + (octagonManager.IsSwipeControls() ? "tap" : "swipe") + " controls. Are you sure?";

						EtceteraAndroidManager.alertButtonClickedEvent += AskForControlChangeAlertButtonClickedEvent;
						EtceteraAndroidManager.alertCancelledEvent += AskForControlChangeAlertCancelledEvent;
						
						EtceteraAndroid.showAlert ("Controls", message, "change", "close");
				} else {
						
						ChangeControls ();
				}
		}

		public void AskForControlChangeAlertButtonClickedEvent(string buttonText)
		{
				// Both handlers are removed on any button, so the subscription lasts for exactly
				// one alert.
				EtceteraAndroidManager.alertButtonClickedEvent -= AskForControlChangeAlertButtonClickedEvent;
				EtceteraAndroidManager.alertCancelledEvent -= AskForControlChangeAlertCancelledEvent;
				
				if (buttonText == "change") {
						ChangeControls ();
				}
		}
		
		public void AskForControlChangeAlertCancelledEvent()
		{
				EtceteraAndroidManager.alertButtonClickedEvent -= AskForControlChangeAlertButtonClickedEvent;
				EtceteraAndroidManager.alertCancelledEvent -= AskForControlChangeAlertCancelledEvent;
		}

		/// <summary>
		/// Sets the tap control.
		/// </summary>
		public void SetTapControl()
		{
				// The tap and swipe buttons both go through the same confirm-and-toggle path, so
				// each flips whichever scheme is active.
				AskForControlChange ();
		}

		/// <summary>
		/// Sets the swipe control.
		/// </summary>
		public void SetSwipeControl()
		{
				AskForControlChange ();
		}

		/// <summary>
		/// Hides the controls help and resume game.
		/// </summary>
		public void HideControlsHelpAndResumeGame()
		{
				// Reverses the overlay step of ShowControlsHelpIfNeeded: enables the player and
				// score, hides and deactivates all three help panels, shows the game view, then
				// starts the level audio.
				player.enabled = true;
				ShowGameScore (true);
				tapControlsScreen.Hide ();
				swipeControlsScreen.Hide();
				standaloneControlsScreen.Hide ();
				tapControlsScreen.gameObject.SetActive (false);
				swipeControlsScreen.gameObject.SetActive (false);
				standaloneControlsScreen.gameObject.SetActive (false);
				gameScreen.Show ();
				
				AudioManager.Instance.StartLevel ();
		}

		/// <summary>
		/// Shows the first time help for controls.
		/// </summary>
		public void ShowFirstTimeHelpForControls()
		{
				// This one-time alert uses the same subscribe-then-unsubscribe pattern as the
				// other native alerts; it has a single "ok" button and no action.
				EtceteraAndroidManager.alertButtonClickedEvent += ShowFirstTimeHelpForControlsAlertButtonClickedEvent;
				EtceteraAndroidManager.alertCancelledEvent += ShowFirstTimeHelpForControlsAlertCancelledEvent;
				
				EtceteraAndroid.showAlert (octagonManager.IsSwipeControls () ? "SWIPE CONTROLS" : "TAP CONTROLS", "You can now change swipe to tap controls. Go to the info screen and tap a pink icon on the right to switch it.", "ok");
		}

		public void ShowFirstTimeHelpForControlsAlertButtonClickedEvent(string buttonText)
		{
				EtceteraAndroidManager.alertButtonClickedEvent -= ShowFirstTimeHelpForControlsAlertButtonClickedEvent;
				EtceteraAndroidManager.alertCancelledEvent -= ShowFirstTimeHelpForControlsAlertCancelledEvent;
		}

		public void ShowFirstTimeHelpForControlsAlertCancelledEvent()
		{
				EtceteraAndroidManager.alertButtonClickedEvent -= ShowFirstTimeHelpForControlsAlertButtonClickedEvent;
				EtceteraAndroidManager.alertCancelledEvent -= ShowFirstTimeHelpForControlsAlertCancelledEvent;
		}

		#endregion

		#region alert view

		public void AlertViewLeftButtonPressed()
		{
				// Clearing this stops the release of the click that closed the alert from counting
				// as a tap on the screen underneath.
				mouseDownScreen = null;
				
				alertViewScreen.Hide ();
				alertViewScreen.gameObject.SetActive (false);
		}
		
		public void AlertViewRightButtonPressed()
		{
				mouseDownScreen = null;
				
				alertViewScreen.Hide ();
				alertViewScreen.gameObject.SetActive (false);
				
				// The action is picked by the type stored when the alert was filled;
				// AskToQuitApplication sets QuitApplication.
				if (alertViewType == AlertViewType.ResetProgress) {
						octagonManager.ResetProgress ();
				} else if (alertViewType == AlertViewType.QuitApplication) {
						Application.Quit ();
				}
		}

		#endregion
		
		/// <summary>
		/// Gets the current screen.
		/// </summary>
		/// <returns>The current screen.</returns>
		public dfPanel getCurrentScreen()
		{
				// Lets other components check which panel is active, for example to tell gameplay
				// from menus.
				return currentScreen;
		}
		
		#region classes
		
		/// <summary>
		/// Selects what the alert view's right button does in AlertViewRightButtonPressed.
		/// </summary>
		private enum AlertViewType
		{
				ResetProgress,
				QuitApplication
		}
		
		#endregion
}
