/*
 * Holds the player's progress and settings, loads them from PlayerPrefs on Awake, writes each
 * change back at once, and builds each level's geometry. Level progress is kept as
 * highestFinishedLevelIndex, and currentLevelIndex and lastPlayedLevelIndex are clamped to at most
 * one past it. PlayGameServices receives scores and a cloud copy of that record, and cloud data
 * loaded on resume can only raise it. CreateNewLevel asks octagonGenerator to fill the parts list,
 * parents every part and the finish object under one container, and places the finish at the
 * returned level length. Other scripts reach the single live manager through Instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OctagonManager : MonoBehaviour {
	public OctagonGenerator octagonGenerator;
	public Material octagonMaterial;
    public Material obstacleMaterial;
	public GameObject finishPrefab;
    public BatchManager batch;

	/// <summary>
	/// Parts of the current level. CreateNewLevel destroys and clears them before the generator
	/// adds the next level's parts.
	/// </summary>
	private List<OctagonPart> parts;
	private GameObject finish;
	private int currentLevelIndex;
    private int lastPlayedLevelIndex;
    private bool isEndlessMode;
    /// <summary>
    /// Index of the best level ever finished. -1 means none, so the first playable level is -1 + 1
    /// = 0.
    /// </summary>
    private int highestFinishedLevelIndex;
	/// <summary>
	/// Z coordinate of the finish, as returned by the generator. It is 10 until the first
	/// CreateNewLevel.
	/// </summary>
	private float levelLength;
	private float lastLevelTime;
	private float longestTime;
    /// <summary>
    /// Kept in memory only and cleared each time a level is finished.
    /// </summary>
    private float longestDistance;
    // GameObject for all parts and the finish image:
    private GameObject octagonContainer;
    private bool isSwipeControls;
    private bool isControlsChanged;
    private bool isPremium;
    private int controlsHelpShownCount;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. OctagonPart reads the materials through it, so it is
    /// null before Awake and after destruction.
    /// </summary>
    private static OctagonManager instance;
	public static OctagonManager Instance {
		get { return instance; }
	}

    void Awake () {
        instance = this;
        lastLevelTime = 0f;
        levelLength = 10f;
        currentLevelIndex = 0;
        lastPlayedLevelIndex = 0;
        highestFinishedLevelIndex = -1;
        longestDistance = 0f;
        isEndlessMode = false;
        isSwipeControls = true;
        isControlsChanged = true;
        controlsHelpShownCount = 0;
        isPremium = false;
        // Each stored key overrides its default above. A missing key leaves the default, and
        // longestTime then keeps the field's 0.
        if (PlayerPrefs.HasKey("controlsHelpShownCount")) {
            controlsHelpShownCount = PlayerPrefs.GetInt("controlsHelpShownCount");
        }
        if (PlayerPrefs.HasKey("currentLevelIndex")) {
            currentLevelIndex = PlayerPrefs.GetInt("currentLevelIndex");
        }
        if (PlayerPrefs.HasKey("lastPlayedLevelIndex")) {
            lastPlayedLevelIndex = PlayerPrefs.GetInt("lastPlayedLevelIndex");
        }
        if (PlayerPrefs.HasKey("highestFinishedLevelIndex")) {
            highestFinishedLevelIndex = PlayerPrefs.GetInt("highestFinishedLevelIndex");
        }
        if (PlayerPrefs.HasKey("longestTime")) {
            longestTime = PlayerPrefs.GetFloat("longestTime");
        }
        if (PlayerPrefs.HasKey("isEndlessMode")) {
            isEndlessMode = PlayerPrefs.GetInt("isEndlessMode") != 0;
        }
        if (PlayerPrefs.HasKey("isSwipeControls")) {
            isSwipeControls = PlayerPrefs.GetInt("isSwipeControls") != 0;
        }
        if (PlayerPrefs.HasKey("isControlsChanged")) {
            isControlsChanged = PlayerPrefs.GetInt("isControlsChanged") != 0;
        }
        if (PlayerPrefs.HasKey("isPremium")) {
            isPremium = PlayerPrefs.GetInt("isPremium") != 0;
        }
        // Stored indexes may point past the unlocked range, so both are clamped to
        // highestFinishedLevelIndex + 1. For example, a stored 9 with a record of 3 becomes 4.
        if (currentLevelIndex > highestFinishedLevelIndex + 1) {
            currentLevelIndex = highestFinishedLevelIndex + 1;
        }
        if (lastPlayedLevelIndex > highestFinishedLevelIndex + 1) {
            lastPlayedLevelIndex = highestFinishedLevelIndex + 1;
        }
        // Endless mode is kept only for premium players. Only the in-memory value is turned off
        // here, and the stored flag is left as it is.
        if (!isPremium) {
            isEndlessMode = false;
        }
		parts = new List<OctagonPart>();
        // Created before any level exists, so every part and the finish can be parented to it and
        // shown or hidden together.
        octagonContainer = new GameObject();
        // These handlers are registered on static GPGManager events, and removed in OnDestroy.
        GPGManager.submitScoreFailedEvent += PlayServicesSubmitScoreFailed;
        GPGManager.submitScoreSucceededEvent += PlayServicesSubmitScoreSucceeded;
        GPGManager.loadCloudDataForKeySucceededEvent += PlayServicesLoadCloudDataForKeySucceeded;
        // batch is dereferenced without a null check, so the field must be assigned before Awake
        // runs.
        batch.Init();
    }

    void Start () {
    }

    void Update () {
    }

    void OnDestroy () {
        instance = null;
        GPGManager.submitScoreFailedEvent -= PlayServicesSubmitScoreFailed;
        GPGManager.submitScoreSucceededEvent -= PlayServicesSubmitScoreSucceeded;
        GPGManager.loadCloudDataForKeySucceededEvent -= PlayServicesLoadCloudDataForKeySucceeded;
        // Materials are shared, so both shader parameters are set back to 0 rather than keeping
        // the last gradient and camera positions.
        octagonMaterial.SetFloat("_GradientLinePos", 0f);
        octagonMaterial.SetFloat("_CameraZPos", 0f);
        obstacleMaterial.SetFloat("_GradientLinePos", 0f);
        obstacleMaterial.SetFloat("_CameraZPos", 0f);
    }

    void OnApplicationPause(bool pauseStatus) {
        // Check the pauseStatus to see if we are in the foreground
        // or background
        if (!pauseStatus) {
            //app resumed
            if (PlayGameServices.isSignedIn()) {
                // The data comes back through loadCloudDataForKeySucceededEvent, which is handled
                // by PlayServicesLoadCloudDataForKeySucceeded.
                PlayGameServices.loadCloudDataForKey(0, true);
            }
        }
    }

    public void PlayServicesSubmitScoreSucceeded(string leaderboardId, Dictionary<string, object> result) {
        Debug.Log("PlayServicesSubmitScoreSucceeded");
    }

    public void PlayServicesSubmitScoreFailed(string leaderboardId, string error) {
        Debug.Log("PlayServicesSubmitScoreFailed");
    }

    public void PlayServicesLoadCloudDataForKeySucceeded(int key, string data) {
        // The cloud string is the record written by UpdateFinishedLevelIndex or ResetProgress.
        // Convert.ToInt32 throws on non-numeric text.
        int loadedHighestFinishedLevelIndex = Convert.ToInt32(data);
        // Only raises the record: with local 4, a cloud "7" stores 7, while a cloud "2" is
        // ignored. currentLevelIndex is not moved here.
        if (loadedHighestFinishedLevelIndex > highestFinishedLevelIndex) {
            highestFinishedLevelIndex = loadedHighestFinishedLevelIndex;
            PlayerPrefs.SetInt("highestFinishedLevelIndex", highestFinishedLevelIndex);
        }
    }

    #region Level Indexes

    public int GetCurrentLevelIndex () {
        return currentLevelIndex;
    }

    public void SetCurrentLevelIndex (int levelIndex) {
        // Clamps to the range 0 to highestFinishedLevelIndex + 1. With a record of 2, a request of
        // 5 becomes 3 and -1 becomes 0; with no level finished, only 0 is allowed.
        levelIndex = Math.Min(Math.Max(0, levelIndex), highestFinishedLevelIndex + 1);
        // PlayerPrefs is written only when the value actually changes.
        if (levelIndex != currentLevelIndex) {
            currentLevelIndex = levelIndex;
            PlayerPrefs.SetInt("currentLevelIndex", currentLevelIndex);
            Debug.Log("Setting Current Level Index to " + currentLevelIndex);
        }
    }

    /// <summary>
    /// Reapplies the clamp to the current index, which is needed after the record has been lowered.
    /// </summary>
    public void CheckCurrentLevelIndex () {
        SetCurrentLevelIndex(currentLevelIndex);
    }

    #endregion

    #region Settings

    public bool IsEndlessMode () {
        return isEndlessMode;
    }

    /// <summary>
    /// Does not check premium. Awake only forces endless mode off for non-premium players at the
    /// next start.
    /// </summary>
    public void SetEndlessMode (bool enabled) {
        if (isEndlessMode != enabled) {
            isEndlessMode = enabled;
            PlayerPrefs.SetInt("isEndlessMode", isEndlessMode ? 1 : 0);
        }
    }

    /// <summary>
    /// Every call marks the controls as changed, even when the value stays the same.
    /// SetControlsAsUnchanged clears the mark.
    /// </summary>
    public void SetSwipeControls (bool enabled) {
        isSwipeControls = enabled;
        PlayerPrefs.SetInt("isSwipeControls", isSwipeControls ? 1 : 0);
        isControlsChanged = true;
        PlayerPrefs.SetInt("isControlsChanged", 1);
    }

    public bool IsSwipeControls () {
        return isSwipeControls;
    }

    public int GetControlsHelpShownCount () {
        return controlsHelpShownCount;
    }

    public void SetControlsHelpShownCount (int count) {
        controlsHelpShownCount = count;
        PlayerPrefs.SetInt("controlsHelpShownCount", controlsHelpShownCount);
    }

    public void SetControlsAsUnchanged () {
        isControlsChanged = false;
        PlayerPrefs.SetInt("isControlsChanged", 0);
    }

    public bool IsControlsChanged () {
        return isControlsChanged;
    }

    public bool IsPremium () {
        return isPremium;
    }

    /// <summary>
    /// Premium can only be turned on here; nothing in this class turns it off.
    /// </summary>
    public void SetPremium () {
        isPremium = true;
        PlayerPrefs.SetInt("isPremium", 1);
    }

    #endregion

    #region Time & Length

    public float GetLevelLength () {
        return levelLength;
    }

    public float GetLongestTime () {
        return longestTime;
    }

    public float GetLongestDistance () {
        return longestDistance;
    }

    public int GetHighestFinishedLevelIndex () {
        return highestFinishedLevelIndex;
    }

    public int GetLastPlayedLevelIndex () {
        return lastPlayedLevelIndex;
    }

    public float GetLastLevelTime () {
        return lastLevelTime;
    }

    public void UpdateLevelTime (float time) {
        lastLevelTime = time;
        if (PlayGameServices.isSignedIn()) {
            // Every run time is submitted, not just a best one, as whole milliseconds truncated:
            // 12.3456 s becomes 12345.
            PlayGameServices.submitScore("YOUR_ENDLESS_LEADERBOARD_ID", (int)(time * 1e3f));
        }
        // Only a new best is stored, so longestTime never decreases here.
        if (longestTime < time) {
            longestTime = time;
            PlayerPrefs.SetFloat("longestTime", longestTime);
        }
    }

    public void UpdateLevelDistance (float distance) {
        if (longestDistance < distance) {
            longestDistance = distance;
        }
    }

    public void UpdateFinishedLevelIndex (int levelIndex) {
        Debug.Log("level finished: " + levelIndex);
        if (PlayGameServices.isSignedIn()) {
            // The leaderboard gets a 1-based count, so finishing index 4 submits 5.
            PlayGameServices.submitScore("YOUR_CLASSIC_LEADERBOARD_ID", levelIndex + 1);
        }
        longestDistance = 0f;
        // Only a new record moves the player on. With a record of 3, finishing level 4 sets the
        // record to 4 and the current index to 5, while finishing level 2 changes neither.
        if (highestFinishedLevelIndex < levelIndex) {
            highestFinishedLevelIndex = levelIndex;
            PlayerPrefs.SetInt("highestFinishedLevelIndex", highestFinishedLevelIndex);
            SetCurrentLevelIndex(levelIndex + 1);
            GA.API.Design.NewEvent("highestFinishedLevelIndex:" + highestFinishedLevelIndex);
        }
        if (PlayGameServices.isSignedIn()) {
            // Written after the record is raised, so the cloud holds the new record.
            PlayGameServices.setStateData(highestFinishedLevelIndex.ToString(), 0);
            PlayGameServices.updateCloudDataForKey(0, true);
        }
    }

    #endregion

    #region Level Generation

    public void CreateNewLevel () {
        // destroy old OctagonParts:
        foreach (OctagonPart op in parts) {
            // Destroy removes the objects at the end of the frame, but the list is cleared at once
            // so the generator starts from an empty list.
            Destroy(op.gameObject);
        }
        parts.Clear();

        // create new OctagonParts:
        int finishSide = 0;
        Vector2 finishPivot = new Vector2(0f, 0f);
        // The generator fills parts and returns the level length, and it writes the finish
        // position and side through the two ref arguments.
        levelLength = octagonGenerator.GenerateLevel(currentLevelIndex, isEndlessMode, parts, ref finishPivot, ref finishSide);
        foreach (OctagonPart op in parts) {
            op.transform.parent = octagonContainer.transform;
        }
        // create finish image:        
        if (!finish) {
            // The finish is made once and reused for later levels, so its scale is computed from
            // octagonRadius only at that point.
            finish = (GameObject)Instantiate(finishPrefab);
            // This is the full length of one octagon side, twice tan(22.5°) times the radius; a
            // radius of 5 gives about 8.28.
            float scale = Mathf.Tan(22.5f * Mathf.Deg2Rad) * octagonGenerator.octagonRadius * 2f;
            finish.transform.localScale = new Vector3(scale, octagonGenerator.octagonRadius, scale);
            finish.transform.parent = octagonContainer.transform;
        }
        // Each side is 45° from the previous one, so side 2 turns the finish by 90°.
        finish.transform.eulerAngles = new Vector3(0f, 0f, 45f * finishSide);
        finish.transform.position = new Vector3(finishPivot.x, finishPivot.y, levelLength);
    }

    public void RegenerateLevel () {
        // The level about to be built is recorded as the last played one before generation starts.
        lastPlayedLevelIndex = currentLevelIndex;
        PlayerPrefs.SetInt("lastPlayedLevelIndex", lastPlayedLevelIndex);
        CreateNewLevel();
    }

    #endregion

    #region Shader Values

    public void UpdateCameraZPos (float cameraZPos) {
        // Both materials get the same value on each call, and OnDestroy sets it back to 0.
        octagonMaterial.SetFloat("_CameraZPos", cameraZPos);
        obstacleMaterial.SetFloat("_CameraZPos", cameraZPos);
    }

    #endregion

    #region Octagon View State

    public void ShowOctagon () {
        octagonContainer.SetActive(true);
    }

    public void HideOctagon () {
        octagonContainer.SetActive(false);
    }

    #endregion

    #region Reset Level Progress

    /// <summary>
    /// Clears only level progress and longestTime. longestDistance, the settings and premium keep
    /// their values.
    /// </summary>
    public void ResetProgress () {
        currentLevelIndex = 0;
        lastPlayedLevelIndex = 0;
        highestFinishedLevelIndex = -1;
        longestTime = 0f;

        Debug.Log("Progress did reset");

        PlayerPrefs.SetInt("currentLevelIndex", currentLevelIndex);
        PlayerPrefs.SetInt("lastPlayedLevelIndex", lastPlayedLevelIndex);
        PlayerPrefs.SetInt("highestFinishedLevelIndex", highestFinishedLevelIndex);
        PlayerPrefs.SetFloat("longestTime", longestTime);

        // The cloud record is also set to -1, but a later load on a device with a higher local
        // record keeps that higher record.
        if (PlayGameServices.isSignedIn()) {
            PlayGameServices.setStateData(highestFinishedLevelIndex.ToString(), 0);
            PlayGameServices.updateCloudDataForKey(0, true);
        }
    }

    #endregion

    #region Cut Level Progress

    public void CutLevelProgress (int cutLevelsCount) {
        // The record is floored at -1 and both indexes are clamped as in Awake. For example, a
        // record of 5 cut by 3 becomes 2, and a current index of 6 becomes 3.
        highestFinishedLevelIndex -= cutLevelsCount;
        if (highestFinishedLevelIndex < -1) {
            highestFinishedLevelIndex = -1;
        }
        if (currentLevelIndex > highestFinishedLevelIndex + 1) {
            currentLevelIndex = highestFinishedLevelIndex + 1;
        }
        if (lastPlayedLevelIndex > highestFinishedLevelIndex + 1) {
            lastPlayedLevelIndex = highestFinishedLevelIndex + 1;
        }

        // All three values are written even when they are unchanged.
        PlayerPrefs.SetInt("currentLevelIndex", currentLevelIndex);
        PlayerPrefs.SetInt("lastPlayedLevelIndex", lastPlayedLevelIndex);
        PlayerPrefs.SetInt("highestFinishedLevelIndex", highestFinishedLevelIndex);
    }

    #endregion
}
