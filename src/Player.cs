/*
 * Drives the player along a tunnel of octagons. It reads keys, taps and swipes and turns each into
 * a short animation that moves the player to another octagon side or octagon center, while the
 * player also advances along z every fixed step. Update and HandleTouches choose a move. The Move
 * and Jump methods only record the target pivot, side and duration in shared fields. FixedUpdate
 * advances animationProgress, places the transforms through UpdatePos, and commits the target
 * pivot and side once progress reaches 1. Physics raycasts decide which moves land on floor, when
 * the player falls and when an obstacle is hit, and ResetPlayer sets the starting speed, position
 * and input state.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Current animation. None means idle, and only then are new moves started; any other value
    /// means animationProgress is running from 0 to 1.
    /// </summary>
    private enum AnimationState
    {
        None,
        MoveToLeft,
        MoveToLeftInner,
        MoveToLeftOuter,
        MoveToRight,
        MoveToRightInner,
        MoveToRightOuter,
        JumpToTopFromLeft,
        JumpToTopFromRight,
        Jump,
        WaitForEnd,
        FallDown
    }

    /// <summary>
    /// Multiplier applied to currentSpeed each fixed step while below the speed cap, so growth is
    /// geometric rather than linear.
    /// </summary>
    public float acceleration = 1.1f;
    /// <summary>
    /// Multiplier applied to currentSpeed each fixed step after the level length is passed, until
    /// the speed drops to 0.001 or below.
    /// </summary>
    public float decceleration = 0.9f;
    /// <summary>
    /// Seconds for a side or pivot move. At a 1/60 second step, progress grows by 0.1 per step, so
    /// a move takes 10 steps.
    /// </summary>
    public float moveAnimationDuration = 0.16666667f;
    /// <summary>
    /// Seconds for a flip to the opposing side. The finishing Jump and WaitForEnd use twice this
    /// value.
    /// </summary>
    public float jumpAnimationDuration = 0.33333334f;
    public float fallAnimationDuration = 1f;
    public float cameraZOffset = 11f;
    /// <summary>
    /// Downward acceleration used by the FallDown offset in UpdatePos, in units per second squared
    /// of animation time.
    /// </summary>
    public float gravity = 6f;
    /// <summary>
    /// Cap in units per second. FixedUpdate compares currentSpeed against maxSpeed / 60, treating
    /// sixty fixed steps as one second. ResetPlayer overwrites it per level, and endless mode
    /// overwrites it every step.
    /// </summary>
    public float maxSpeed = 45f;
    public ParticleSystem fountainLensParticleSystem;
    public Camera mainCamera;
    public GameObject playerBody;
    public GameObject playerBodyHull;
    public GameObject playerShadow;
    public Material playerShadowMaterial;
    public OctagonGenerator octagonGenerator;
    public OctagonManager octagonManager;
    public GUIManager guiManager;
    public float playerBodySize;
    public float shadowAlphaAnimationDuration = 0.1f;
    public bool slowMode;
    /// <summary>
    /// Center of the octagon the player currently stands in, in the XY plane. It changes only when
    /// an animation finishes.
    /// </summary>
    private Vector2 pivot;
    /// <summary>
    /// Index of the octagon side the player stands on. Each step of 1 turns the player by 45
    /// degrees.
    /// </summary>
    private int side;
    private float animationDuration;
    private float animationProgress;
    /// <summary>
    /// Distance added to distanceTraveled per fixed step, not per second.
    /// </summary>
    private float currentSpeed;
    private float distanceTraveled;
    /// <summary>
    /// Target pivot and side for the running animation. They are copied into pivot and side only
    /// when animationProgress reaches 1, so raycasts during a move still use the starting position.
    /// </summary>
    private Vector2 animationEndPivot;
    private int animationEndSide;
    /// <summary>
    /// Distance from the pivot to the body center when standing on a side: the octagon radius minus
    /// half the body size, so the body rests on the floor.
    /// </summary>
    private float bodyDistanceFromPivot;
    private float octagonBigRadius;
    /// <summary>
    /// Set when a flip to the opposing side finishes. It makes a following fall also drift by the
    /// flip's speed. It is cleared on the next idle step that does not start a fall.
    /// </summary>
    private bool jumpedToNothingOnOtherSide;
    private int hitObstaclesCount;
    /// <summary>
    /// Z of the last obstacle counted. Only colliders farther along z are counted, so one obstacle
    /// hit over several steps counts once.
    /// </summary>
    private float hitObstacleZ;
    /// <summary>
    /// Seconds of camera shake left. UpdatePos jitters the camera while this is above zero.
    /// </summary>
    private float cameraShakeTime;
    private bool alreadyJumpedAtTheEnd;
    /// <summary>
    /// Shadow fade direction: -1 fades out, 1 fades in, 0 holds the current alpha.
    /// </summary>
    private int shadowAlphaAnimationDirection;
    private float shadowAlpha;
    private double elapsedTime;
    /// <summary>
    /// Set to 1 on a press and to -1 once a swipe has been acted on, so a single press triggers at
    /// most one swipe move.
    /// </summary>
    private int controlTouchFingerID;
    private Vector2 controlTouchStartPos;
    private Transform shadowTransform;
    private Transform bodyTransform;
    private Transform hullTransform;
    private Transform cameraTransform;
    private Transform thisTransform;
    /// <summary>
    /// Key-repeat state. lastKeyCode is the last accepted key, or Escape once that key is released.
    /// nextKeyCode is a key pressed during an animation, to be run when it ends, or Escape for
    /// none. lastKeyCodeCounter counts consecutive accepts of the same held key.
    /// </summary>
    private float lastKeyDownTime;
    private KeyCode lastKeyCode;
    private KeyCode nextKeyCode;
    private int lastKeyCodeCounter;
    private StripsManager stripsManager;
    private AnimationState animationState;

    private void Awake()
    {
        // The code converts between per-second and per-step values with a factor of 60.
        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        stripsManager = GetComponent<StripsManager>();
        shadowTransform = playerShadow.GetComponent<Transform>();
        bodyTransform = playerBody.GetComponent<Transform>();
        hullTransform = playerBodyHull.GetComponent<Transform>();
        cameraTransform = mainCamera.GetComponent<Transform>();
        thisTransform = GetComponent<Transform>();
        // Reading Renderer.material gives this renderer its own material instance, so later alpha
        // changes affect only this shadow.
        playerShadowMaterial = playerShadow.GetComponent<Renderer>().material;
        bodyTransform.localScale = new Vector3(playerBodySize, playerBodySize, 1f);
        // Example: with octagonRadius 2 and playerBodySize 1, the body center sits 1.5 from the
        // pivot.
        bodyDistanceFromPivot = octagonGenerator.octagonRadius - playerBodySize / 2f;
    }

    private void Update()
    {
        // Records the press point for swipe measurement even while an animation blocks
        // HandleTouches.
        if (Input.GetMouseButtonDown(0))
        {
            controlTouchStartPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            controlTouchFingerID = 1;
        }
        // Keyboard moves are accepted only until the level length is reached. After that, the end
        // sequence in FixedUpdate takes over.
        if (distanceTraveled < octagonManager.GetLevelLength())
        {
            // Once the last accepted key is released, the key is forgotten by setting lastKeyCode
            // to the Escape sentinel. Pressing it again is then accepted at once instead of
            // waiting out the 0.5 second repeat delay.
            if (!Input.GetKey(KeyCode.LeftArrow) && lastKeyCode == KeyCode.LeftArrow || (!Input.GetKey(KeyCode.RightArrow) && lastKeyCode == KeyCode.RightArrow || (!Input.GetKey(KeyCode.UpArrow) && lastKeyCode == KeyCode.UpArrow || (!Input.GetKey(KeyCode.A) && lastKeyCode == KeyCode.A || (!Input.GetKey(KeyCode.D) && lastKeyCode == KeyCode.D || !Input.GetKey(KeyCode.W) && lastKeyCode == KeyCode.W)))))
            {
                lastKeyCode = KeyCode.Escape;
            }
            // A branch fires for a buffered key when idle, or for a held key that is new, or a
            // held key after 0.5 seconds, or a held key already repeating. Holding Left: the first
            // step accepts it with counter 0. Further steps are refused until 0.5 seconds pass.
            // Then it is accepted with counter 1, and from then on it repeats as each animation
            // ends. The else-if chain gives Left, Right, Up, A, D, W that priority.
            if (nextKeyCode == KeyCode.LeftArrow && animationState == AnimationState.None || Input.GetKey(KeyCode.LeftArrow) && (Time.timeSinceLevelLoad - lastKeyDownTime > 0.5f || lastKeyCode != KeyCode.LeftArrow || lastKeyCodeCounter > 0))
            {
                // During an animation the key is only buffered in nextKeyCode, and it runs on the
                // first idle frame.
                if (animationState == AnimationState.None)
                {
                    nextKeyCode = KeyCode.Escape;
                    if (lastKeyCode == KeyCode.LeftArrow)
                    {
                        lastKeyCodeCounter++;
                    }
                    else
                    {
                        lastKeyCodeCounter = 0;
                    }
                    lastKeyCode = KeyCode.LeftArrow;
                    lastKeyDownTime = Time.timeSinceLevelLoad;
                    AudioManager.Instance.MoveLeft();
                    HandleLeftMove();
                }
                else
                {
                    nextKeyCode = KeyCode.LeftArrow;
                }
            }
            else
            {
                if (nextKeyCode == KeyCode.RightArrow && animationState == AnimationState.None || Input.GetKey(KeyCode.RightArrow) && (Time.timeSinceLevelLoad - lastKeyDownTime > 0.5f || lastKeyCode != KeyCode.RightArrow || lastKeyCodeCounter > 0))
                {
                    if (animationState == AnimationState.None)
                    {
                        nextKeyCode = KeyCode.Escape;
                        if (lastKeyCode == KeyCode.RightArrow)
                        {
                            lastKeyCodeCounter++;
                        }
                        else
                        {
                            lastKeyCodeCounter = 0;
                        }
                        lastKeyCode = KeyCode.RightArrow;
                        lastKeyDownTime = Time.timeSinceLevelLoad;
                        AudioManager.Instance.MoveRight();
                        HandleRightMove();
                    }
                    else
                    {
                        nextKeyCode = KeyCode.RightArrow;
                    }
                }
                else
                {
                    if (nextKeyCode == KeyCode.UpArrow && animationState == AnimationState.None || Input.GetKey(KeyCode.UpArrow) && (Time.timeSinceLevelLoad - lastKeyDownTime > 0.5f || lastKeyCode != KeyCode.UpArrow || lastKeyCodeCounter > 0))
                    {
                        if (animationState == AnimationState.None)
                        {
                            nextKeyCode = KeyCode.Escape;
                            if (lastKeyCode == KeyCode.UpArrow)
                            {
                                lastKeyCodeCounter++;
                            }
                            else
                            {
                                lastKeyCodeCounter = 0;
                            }
                            lastKeyCode = KeyCode.UpArrow;
                            lastKeyDownTime = Time.timeSinceLevelLoad;
                            AudioManager.Instance.Flip();
                            // Up and W always flip with the clockwise jump and do not check
                            // CanJumpToTop. A flip onto nothing ends in a fall after the jump.
                            JumpToTopFromRight();
                        }
                        else
                        {
                            nextKeyCode = KeyCode.UpArrow;
                        }
                    }
                    else
                    {
                        if (nextKeyCode == KeyCode.A && animationState == AnimationState.None || Input.GetKey(KeyCode.A) && (Time.timeSinceLevelLoad - lastKeyDownTime > 0.5f || lastKeyCode != KeyCode.A || lastKeyCodeCounter > 0))
                        {
                            if (animationState == AnimationState.None)
                            {
                                nextKeyCode = KeyCode.Escape;
                                if (lastKeyCode == KeyCode.A)
                                {
                                    lastKeyCodeCounter++;
                                }
                                else
                                {
                                    lastKeyCodeCounter = 0;
                                }
                                lastKeyCode = KeyCode.A;
                                lastKeyDownTime = Time.timeSinceLevelLoad;
                                AudioManager.Instance.MoveLeft();
                                HandleLeftMove();
                            }
                            else
                            {
                                nextKeyCode = KeyCode.A;
                            }
                        }
                        else
                        {
                            if (nextKeyCode == KeyCode.D && animationState == AnimationState.None || Input.GetKey(KeyCode.D) && (Time.timeSinceLevelLoad - lastKeyDownTime > 0.5f || lastKeyCode != KeyCode.D || lastKeyCodeCounter > 0))
                            {
                                if (animationState == AnimationState.None)
                                {
                                    nextKeyCode = KeyCode.Escape;
                                    if (lastKeyCode == KeyCode.D)
                                    {
                                        lastKeyCodeCounter++;
                                    }
                                    else
                                    {
                                        lastKeyCodeCounter = 0;
                                    }
                                    lastKeyCode = KeyCode.D;
                                    lastKeyDownTime = Time.timeSinceLevelLoad;
                                    AudioManager.Instance.MoveRight();
                                    HandleRightMove();
                                }
                                else
                                {
                                    nextKeyCode = KeyCode.D;
                                }
                            }
                            else
                            {
                                if (nextKeyCode == KeyCode.W && animationState == AnimationState.None || Input.GetKey(KeyCode.W) && (Time.timeSinceLevelLoad - lastKeyDownTime > 0.5f || lastKeyCode != KeyCode.W || lastKeyCodeCounter > 0))
                                {
                                    if (animationState == AnimationState.None)
                                    {
                                        nextKeyCode = KeyCode.Escape;
                                        if (lastKeyCode == KeyCode.W)
                                        {
                                            lastKeyCodeCounter++;
                                        }
                                        else
                                        {
                                            lastKeyCodeCounter = 0;
                                        }
                                        lastKeyCode = KeyCode.W;
                                        lastKeyDownTime = Time.timeSinceLevelLoad;
                                        AudioManager.Instance.Flip();
                                        JumpToTopFromRight();
                                    }
                                    else
                                    {
                                        nextKeyCode = KeyCode.W;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // Touch input is read only while idle, so a tap during an animation is dropped rather than
        // buffered.
        if (animationState == AnimationState.None && distanceTraveled < octagonManager.GetLevelLength())
        {
            HandleTouches();
        }
    }

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step. slowMode slows animation, shadow
        // and shake timers to a tenth, but distance still grows by currentSpeed each step.
        float scaledDeltaTime = Time.deltaTime * (slowMode ? 0.1f : 1f);
        if (cameraShakeTime > 0f)
        {
            cameraShakeTime -= scaledDeltaTime;
        }
        if (distanceTraveled < octagonManager.GetLevelLength())
        {
            // Scales with progress through the level. Example: halfway through, this gives 0.25
            // degrees in radians, signed by the last move direction.
            stripsManager.globalAngleStep = distanceTraveled / octagonManager.GetLevelLength() * 0.5f * Mathf.Deg2Rad * stripsManager.globalAngleStepSign;
            if (octagonManager.IsEndlessMode())
            {
                // Endless mode raises the cap with distance: 0.75 at distance 0 (45 per second
                // after the 60 factor), capped at 1.055 (63.3 per second).
                float endlessProgress = distanceTraveled * 0.00012602395f;
                maxSpeed = 0.75f + 0.305f * endlessProgress;
                if (maxSpeed > 1.055f)
                {
                    maxSpeed = 1.055f;
                }
                maxSpeed *= 60f;
            }
            // Because growth is multiplicative, a speed of exactly zero never grows. From
            // ResetPlayer's 0.001 and a 1.1 factor, reaching 0.75 per step takes about 70 steps
            // before the clamp.
            if (currentSpeed < maxSpeed / 60f)
            {
                currentSpeed *= acceleration;
                if (currentSpeed > maxSpeed / 60f)
                {
                    currentSpeed = maxSpeed / 60f;
                }
            }
        }
        else
        {
            // Past the level length: starts the particle effect once, stops shaking, and brakes.
            // When speed falls to 0.001 or below, the first such step plays the finishing Jump,
            // and a later idle step starts WaitForEnd, whose end shows the result.
            if (!fountainLensParticleSystem.isPlaying)
            {
                Debug.Log(elapsedTime);
                fountainLensParticleSystem.gameObject.SetActive(true);
                fountainLensParticleSystem.Play();
            }
            cameraShakeTime = 0f;
            currentSpeed *= decceleration;
            if (currentSpeed <= 0.001f)
            {
                currentSpeed = 0f;
                if (!alreadyJumpedAtTheEnd)
                {
                    alreadyJumpedAtTheEnd = true;
                    Jump();
                    AudioManager.Instance.FinishLine();
                }
                else
                {
                    if (animationState == AnimationState.None)
                    {
                        WaitForEnd();
                    }
                }
            }
        }
        // Forward motion and the clock stop during a fall, so the score reflects where the floor
        // ran out.
        if (animationState != AnimationState.FallDown)
        {
            distanceTraveled += currentSpeed;
            elapsedTime += Time.deltaTime;
        }
        if (animationState != AnimationState.None && animationProgress < 1f)
        {
            // Progress grows by step over duration. Example: a 1/3 second flip at a 1/60 step adds
            // 0.05 per step and needs 20 steps.
            animationProgress += 1f / animationDuration * scaledDeltaTime;
            if (animationProgress > 1f)
            {
                animationProgress = 1f;
            }
        }
        // With no floor under the player, the shadow fades out. Otherwise it fades back in, except
        // during jumps, where the jump methods already set it fading out. The distance checks skip
        // the very start and the finished level.
        if (CanFallDown(false) && distanceTraveled > 1f && distanceTraveled < octagonManager.GetLevelLength())
        {
            shadowAlphaAnimationDirection = -1;
        }
        else
        {
            if (animationState != AnimationState.Jump && animationState != AnimationState.JumpToTopFromLeft && animationState != AnimationState.JumpToTopFromRight)
            {
                shadowAlphaAnimationDirection = 1;
            }
        }
        // The alpha from the previous step is applied before this step's fade, so the shadow lags
        // the fade by one step.
        playerShadowMaterial.SetColor("_Color", new Color(1f, 1f, 1f, shadowAlpha));
        if (shadowAlphaAnimationDirection < 0)
        {
            // At 0.1 seconds and a 1/60 step, alpha moves by 1/6 per step and reaches its end in 6
            // steps.
            shadowAlpha -= scaledDeltaTime / shadowAlphaAnimationDuration;
            if (shadowAlpha < 0f)
            {
                shadowAlpha = 0f;
                shadowAlphaAnimationDirection = 0;
            }
        }
        else
        {
            if (shadowAlphaAnimationDirection > 0)
            {
                shadowAlpha += scaledDeltaTime / shadowAlphaAnimationDuration;
                if (shadowAlpha > 1f)
                {
                    shadowAlpha = 1f;
                    shadowAlphaAnimationDirection = 0;
                }
            }
        }
        guiManager.UpdateScoreLabel((float)elapsedTime, distanceTraveled);
        if (Input.GetMouseButtonDown(0))
        {
            controlTouchStartPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            controlTouchFingerID = 1;
        }
        // An idle player with no floor under it starts falling. Otherwise any flip-drift flag is
        // cleared, the shadow is shown fully, and touch input is read.
        if (animationState == AnimationState.None)
        {
            if (CanFallDown(false) && distanceTraveled > 1f && distanceTraveled < octagonManager.GetLevelLength())
            {
                animationDuration = fallAnimationDuration;
                animationState = AnimationState.FallDown;
                AudioManager.Instance.FallDown();
            }
            else
            {
                if (distanceTraveled < octagonManager.GetLevelLength())
                {
                    jumpedToNothingOnOtherSide = false;
                    shadowAlpha = 1f;
                    HandleTouches();
                }
            }
        }
        // Obstacles are ignored while flipping across the tunnel.
        if (animationState != AnimationState.JumpToTopFromLeft && animationState != AnimationState.JumpToTopFromRight)
        {
            CheckObstacleHit();
        }
        // Transforms are placed after all state changes, and the camera z is then passed to
        // OctagonManager.
        UpdatePos();
        octagonManager.UpdateCameraZPos(cameraTransform.position.z);
        // Finishing an animation: a fall ends the run with a game over. WaitForEnd records either
        // elapsed time (endless) or the completed level. Every other animation commits its target
        // pivot and side.
        if (animationProgress >= 1f)
        {
            if (animationState == AnimationState.FallDown)
            {
                if (octagonManager.IsEndlessMode())
                {
                    octagonManager.UpdateLevelTime((float)elapsedTime);
                }
                else
                {
                    octagonManager.UpdateLevelDistance(distanceTraveled);
                }
                guiManager.ShowGameOver((float)elapsedTime, distanceTraveled);
            }
            else
            {
                if (animationState == AnimationState.WaitForEnd)
                {
                    if (octagonManager.IsEndlessMode())
                    {
                        octagonManager.UpdateLevelTime((float)elapsedTime);
                        guiManager.ShowGameOver((float)elapsedTime, distanceTraveled);
                    }
                    else
                    {
                        octagonManager.UpdateLevelDistance(octagonManager.GetLevelLength());
                        octagonManager.UpdateFinishedLevelIndex(octagonManager.GetCurrentLevelIndex());
                        guiManager.ShowFinish();
                    }
                }
                else
                {
                    pivot = animationEndPivot;
                    side = animationEndSide;
                }
            }
            if (animationState == AnimationState.JumpToTopFromLeft || animationState == AnimationState.JumpToTopFromRight)
            {
                jumpedToNothingOnOtherSide = true;
            }
            animationState = AnimationState.None;
            animationProgress = 0f;
            // Rechecked right after committing the new pivot and side, so landing where there is
            // no floor starts the fall on the same step.
            if (CanFallDown(false) && distanceTraveled > 1f && distanceTraveled < octagonManager.GetLevelLength())
            {
                animationDuration = fallAnimationDuration;
                animationState = AnimationState.FallDown;
                AudioManager.Instance.FallDown();
            }
        }
    }

    /// <summary>
    /// Tries the left move variants in priority order. Moves that will have floor by the time the
    /// animation ends come first (inner turn, then outer wrap), then the same two with floor under
    /// the player now. As a last resort it slides to the neighbor pivot without checking floor,
    /// which can lead to a fall.
    /// </summary>
    private void HandleLeftMove()
    {
        // Also sets the strip rotation sign that FixedUpdate multiplies into globalAngleStep.
        stripsManager.closeAngleStep = -Mathf.Deg2Rad;
        stripsManager.globalAngleStepSign = -1f;
        if (CanMoveToLeftInner(true))
        {
            MoveToLeftInner();
        }
        else
        {
            if (CanMoveToLeftOuter(true))
            {
                MoveToLeftOuter();
            }
            else
            {
                if (CanMoveToLeftInner(false))
                {
                    MoveToLeftInner();
                }
                else
                {
                    if (CanMoveToLeftOuter(false))
                    {
                        MoveToLeftOuter();
                    }
                    else
                    {
                        MoveToLeft();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirror of HandleLeftMove with the right-hand variants and a positive strip rotation sign.
    /// </summary>
    private void HandleRightMove()
    {
        stripsManager.closeAngleStep = Mathf.Deg2Rad;
        stripsManager.globalAngleStepSign = 1f;
        if (CanMoveToRightInner(true))
        {
            MoveToRightInner();
        }
        else
        {
            if (CanMoveToRightOuter(true))
            {
                MoveToRightOuter();
            }
            else
            {
                if (CanMoveToRightInner(false))
                {
                    MoveToRightInner();
                }
                else
                {
                    if (CanMoveToRightOuter(false))
                    {
                        MoveToRightOuter();
                    }
                    else
                    {
                        MoveToRight();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles one frame of pointer input in one of two modes, chosen by octagonManager. Tap mode
    /// acts on the press itself. Swipe mode waits for the held pointer to travel far enough.
    /// </summary>
    private void HandleTouches()
    {
        if (Input.GetMouseButtonDown(0))
        {
            controlTouchStartPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            controlTouchFingerID = 1;
            // Rescales the press point to a frame 640 units high with proportional width. Taps
            // inside the top-right 88 by 88 corner of that frame are ignored.
            float referenceWidth = (float)Screen.width / Screen.height * 640f;
            float touchX = controlTouchStartPos.x / Screen.width * referenceWidth;
            float touchY = controlTouchStartPos.y / Screen.height * 640f;
            if (!octagonManager.IsSwipeControls() && (touchX <= referenceWidth - 88f || touchY <= 552f))
            {
                // Tap mode: the lower half moves toward the tapped side. The upper half flips, and
                // the tapped half picks the flip direction.
                if (Input.mousePosition.y < Screen.height / 2)
                {
                    // halfWidth comes from integer division. Example: on an 801 pixel screen,
                    // halfWidth is 400, so x below 400 moves left, x above 401 moves right, and x
                    // of 400 to 401 does nothing.
                    float halfWidth = Screen.width / 2;
                    if (Input.mousePosition.x < halfWidth)
                    {
                        AudioManager.Instance.MoveLeft();
                        HandleLeftMove();
                    }
                    else
                    {
                        if (Input.mousePosition.x > Screen.width - halfWidth)
                        {
                            AudioManager.Instance.MoveRight();
                            HandleRightMove();
                        }
                    }
                }
                else
                {
                    AudioManager.Instance.Flip();
                    if (Input.mousePosition.x > Screen.width * 0.5)
                    {
                        JumpToTopFromLeft();
                    }
                    else
                    {
                        JumpToTopFromRight();
                    }
                }
            }
        }
        if (Input.GetMouseButton(0) && octagonManager.IsSwipeControls() && controlTouchFingerID != -1)
        {
            Vector2 swipeDelta = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - controlTouchStartPos;
            // Screen.dpi converts the pixel distance to inches, so the threshold is about 0.153
            // inch regardless of screen density.
            float swipeInches = swipeDelta.magnitude / Screen.dpi;
            if (swipeInches > 0.153f)
            {
                // Atan2 gives -180 to 180 degrees. It is shifted to 0 to 360 so the quadrants read
                // as plain ranges: right around 0, up 45 to 135, left 135 to 225. A downward
                // swipe, above 225 up to 315, does nothing but still uses up the press.
                float swipeAngle = Mathf.Rad2Deg * Mathf.Atan2(swipeDelta.y, swipeDelta.x);
                if (swipeAngle < 0f)
                {
                    swipeAngle += 360f;
                }
                if (swipeAngle <= 45f || swipeAngle > 315f)
                {
                    AudioManager.Instance.MoveRight();
                    HandleRightMove();
                }
                else
                {
                    if (swipeAngle >= 135f && swipeAngle <= 225f)
                    {
                        AudioManager.Instance.MoveLeft();
                        HandleLeftMove();
                    }
                    else
                    {
                        if (swipeAngle > 45f && swipeAngle <= 135f)
                        {
                            AudioManager.Instance.Flip();
                            // The flip direction comes from where the swipe started, not where it
                            // ended.
                            if (controlTouchStartPos.x > Screen.width * 0.5)
                            {
                                JumpToTopFromLeft();
                            }
                            else
                            {
                                JumpToTopFromRight();
                            }
                        }
                    }
                }
                controlTouchFingerID = -1;
            }
        }
    }

    /// <summary>
    /// The move methods only set up an animation: state, duration, and the target pivot and side.
    /// FixedUpdate commits the target when progress reaches 1. An inner move keeps the pivot and
    /// changes only the side.
    /// </summary>
    private void MoveToLeftInner()
    {
        animationState = AnimationState.MoveToLeftInner;
        animationDuration = moveAnimationDuration;
        animationEndPivot = pivot;
        animationEndSide = octagonGenerator.LeftInnerSide(side);
    }

    /// <summary>
    /// An outer move changes both pivot and side.
    /// </summary>
    private void MoveToLeftOuter()
    {
        animationState = AnimationState.MoveToLeftOuter;
        animationDuration = moveAnimationDuration;
        animationEndPivot = octagonGenerator.LeftOuterPivot(pivot, side);
        animationEndSide = octagonGenerator.LeftOuterSide(side);
    }

    /// <summary>
    /// A plain move slides to the neighbor pivot and keeps the same side.
    /// </summary>
    private void MoveToLeft()
    {
        animationState = AnimationState.MoveToLeft;
        animationDuration = moveAnimationDuration;
        animationEndPivot = octagonGenerator.LeftPivot(pivot, side);
        animationEndSide = side;
    }

    private void MoveToRightInner()
    {
        animationState = AnimationState.MoveToRightInner;
        animationDuration = moveAnimationDuration;
        animationEndPivot = pivot;
        animationEndSide = octagonGenerator.RightInnerSide(side);
    }

    private void MoveToRightOuter()
    {
        animationState = AnimationState.MoveToRightOuter;
        animationDuration = moveAnimationDuration;
        animationEndPivot = octagonGenerator.RightOuterPivot(pivot, side);
        animationEndSide = octagonGenerator.RightOuterSide(side);
    }

    private void MoveToRight()
    {
        animationState = AnimationState.MoveToRight;
        animationDuration = moveAnimationDuration;
        animationEndPivot = octagonGenerator.RightPivot(pivot, side);
        animationEndSide = side;
    }

    /// <summary>
    /// A flip to the opposing side of the same octagon. The two flip methods differ only in the
    /// rotation direction UpdatePos uses. The shadow fades out for the jump.
    /// </summary>
    private void JumpToTopFromLeft()
    {
        animationState = AnimationState.JumpToTopFromLeft;
        animationDuration = jumpAnimationDuration;
        animationEndPivot = pivot;
        animationEndSide = octagonGenerator.OpposingSide(side);
        shadowAlphaAnimationDirection = -1;
    }

    private void JumpToTopFromRight()
    {
        animationState = AnimationState.JumpToTopFromRight;
        animationDuration = jumpAnimationDuration;
        animationEndPivot = pivot;
        animationEndSide = octagonGenerator.OpposingSide(side);
        shadowAlphaAnimationDirection = -1;
    }

    /// <summary>
    /// Finishing jump in place. animationEndPivot and animationEndSide are not set, so on
    /// completion the values left from the last move are committed.
    /// </summary>
    private void Jump()
    {
        animationState = AnimationState.Jump;
        animationDuration = jumpAnimationDuration * 2f;
        shadowAlphaAnimationDirection = -1;
    }

    /// <summary>
    /// Pause that lasts twice the jump time. Its completion in FixedUpdate shows the result.
    /// </summary>
    private void WaitForEnd()
    {
        animationState = AnimationState.WaitForEnd;
        animationDuration = jumpAnimationDuration * 2f;
    }

    /// <summary>
    /// Each check reports whether floor exists on the side a move would end on, probed by
    /// RayCastSideFromPivot at the end pivot and side. useFuturePos probes where the player will be
    /// along z when a move animation ends.
    /// </summary>
    private bool CanMoveToLeft(bool useFuturePos)
    {
        return RayCastSideFromPivot(octagonGenerator.LeftPivot(pivot, side), side, useFuturePos);
    }

    private bool CanMoveToLeftOuter(bool useFuturePos)
    {
        return RayCastSideFromPivot(octagonGenerator.LeftOuterPivot(pivot, side), octagonGenerator.LeftOuterSide(side), useFuturePos);
    }

    private bool CanMoveToLeftInner(bool useFuturePos)
    {
        return RayCastSideFromPivot(pivot, octagonGenerator.LeftInnerSide(side), useFuturePos);
    }

    private bool CanMoveToRight(bool useFuturePos)
    {
        return RayCastSideFromPivot(octagonGenerator.RightPivot(pivot, side), side, useFuturePos);
    }

    private bool CanMoveToRightOuter(bool useFuturePos)
    {
        return RayCastSideFromPivot(octagonGenerator.RightOuterPivot(pivot, side), octagonGenerator.RightOuterSide(side), useFuturePos);
    }

    private bool CanMoveToRightInner(bool useFuturePos)
    {
        return RayCastSideFromPivot(pivot, octagonGenerator.RightInnerSide(side), useFuturePos);
    }

    private bool CanJumpToTop(bool useFuturePos)
    {
        return RayCastSideFromPivot(pivot, octagonGenerator.OpposingSide(side), useFuturePos);
    }

    /// <summary>
    /// True when no floor is found under the current pivot and side at the current z.
    /// </summary>
    private bool CanFallDown(bool useFuturePos)
    {
        return !RayCastSideFromPivot(pivot, side, useFuturePos);
    }

    private bool RayCastSideFromPivot(Vector2 pivot, int side, bool useFuturePos)
    {
        // The future offset is the distance covered during one move animation: duration × 60 steps
        // × speed. Example: 1/6 s × 60 × 0.75 = 7.5 units ahead.
        float rayZ = distanceTraveled + (useFuturePos ? moveAnimationDuration * 60f * currentSpeed : 0f);
        Ray ray = new Ray();
        ray.origin = Vector2To3(pivot, rayZ);
        Vector2 opposingPivot = octagonGenerator.OpposingPivot(pivot, side);
        // Unity normalizes a Ray's direction when it is set. The origin therefore moves exactly
        // radius − partHeight/2 from the pivot toward OpposingPivot, and the cast of length
        // partHeight probes the band from radius − partHeight/2 to radius + partHeight/2, where
        // that side's floor would be.
        ray.direction = Vector2To3(opposingPivot, rayZ) - ray.origin;
        ray.origin += ray.direction * (octagonGenerator.octagonRadius - octagonGenerator.octagonPartHeight / 2f);
        RaycastHit raycastHit;
        // Only colliders on the layers selected by this mask count as floor.
        if (Physics.Raycast(ray, out raycastHit, octagonGenerator.octagonPartHeight, 256))
        {
            return true;
        }
        return false;
    }

    private void CheckObstacleHit()
    {
        Ray ray = new Ray();
        ray.origin = thisTransform.position;
        // Casts along the player's local down, up to one octagon radius. Only colliders on the
        // layers selected by mask 512 count as obstacles.
        ray.direction = thisTransform.TransformDirection(new Vector3(0f, -1f, 0f));
        RaycastHit raycastHit;
        if (Physics.Raycast(ray, out raycastHit, octagonGenerator.octagonRadius, 512))
        {
            Vector3 position = raycastHit.collider.gameObject.transform.position;
            if (position.z > hitObstacleZ)
            {
                AudioManager.Instance.HitObstacle();
                hitObstacleZ = position.z;
                hitObstaclesCount++;
                // The shake lengthens with each hit: the first lasts 10/60 second, the second
                // 40/60, the third 70/60.
                cameraShakeTime = (30 * hitObstaclesCount - 20f) / 60f;
            }
        }
    }

    private Vector3 Vector2To3(Vector2 vec2, float zCoord)
	{
		return new Vector3(vec2.x, vec2.y, zCoord);
	}

    private Vector2 PlayerBodyPosXY(Vector2 pivot, int side)
    {
        // Side 0 gives -90 degrees, so the body sits straight below the pivot. Side 2 gives 0
        // degrees, to its right. Each side adds 45 degrees.
        float angle = side * Mathf.PI / 4f - 1.5707964f;
        return PositionAtCircle(pivot, angle, bodyDistanceFromPivot);
    }

    /// <summary>
    /// Solves two lines written as Ax + By = C with Cramer's rule. Parallel lines make the
    /// determinant zero, and float division then yields infinity or NaN.
    /// </summary>
    private Vector2 IntersectLines(Vector2 line1V1, Vector2 line1V2, Vector2 line2V1, Vector2 line2V2)
    {
        float line1A = line1V2.y - line1V1.y;
        float line1B = line1V1.x - line1V2.x;
        float line1C = line1A * line1V1.x + line1B * line1V1.y;
        float line2A = line2V2.y - line2V1.y;
        float line2B = line2V1.x - line2V2.x;
        float line2C = line2A * line2V1.x + line2B * line2V1.y;
        float determinant = line1A * line2B - line2A * line1B;
        float x = (line2B * line1C - line1B * line2C) / determinant;
        float y = (line1A * line2C - line2A * line1C) / determinant;
        return new Vector2(x, y);
    }

    /// <summary>
    /// During an outer move, the transform turns 45 degrees around OpposingPivot. This returns how
    /// far from that center the body should be at the current angle, so it follows the floor's
    /// outline instead of a circle. The path is modeled as four segments: start body position,
    /// corner near the start, the midpoint beyond the shared edge, corner near the end, end body
    /// position. The ray from OpposingPivot at the current angle is intersected with the active
    /// segment.
    /// </summary>
    private float PlayerBodyDistanceFromOuterPivotForOuterMoveAnimation()
    {
        bool isRightMove = animationState == AnimationState.MoveToRightOuter;
        // 0.3926991 is π/8, so x is half an octagon side length for apothem octagonRadius. y lifts
        // the corner by half the body size, measured along the corner's bisector.
        Vector2 cornerOffset = new Vector2(Mathf.Tan(0.3926991f) * octagonGenerator.octagonRadius, playerBodySize / 2f / Mathf.Cos(0.3926991f));
        float cornerAngle = Mathf.Atan(cornerOffset.x / (cornerOffset.y + octagonGenerator.octagonRadius));
        float outerRadius = octagonGenerator.octagonRadius / Mathf.Cos(0.3926991f) + playerBodySize / 2f / Mathf.Cos(0.3926991f);
        Vector2 outerPivot = octagonGenerator.OpposingPivot(pivot, side);
        int opposingSide = octagonGenerator.OpposingSide(side);
        float angle = opposingSide * Mathf.PI / 4f - 1.5707964f + animationProgress * Mathf.PI / 4f * (isRightMove ? -1 : 1);
        Vector2 rayEnd = PositionAtCircle(outerPivot, angle, outerRadius);
        Vector2 startBodyPos = PlayerBodyPosXY(pivot, side);
        Vector2 startCorner = pivot + octagonGenerator.TransformVectorFromBottomSideSpaceToAnySideSpace(new Vector2(cornerOffset.x * (isRightMove ? 1 : -1), cornerOffset.y - octagonGenerator.octagonRadius), side);
        float middleAngle = opposingSide * Mathf.PI / 4f - 1.5707964f + 0.3926991f * (isRightMove ? -1 : 1);
        Vector2 middlePoint = PositionAtCircle(outerPivot, middleAngle, outerRadius);
        Vector2 endCorner = animationEndPivot + octagonGenerator.TransformVectorFromBottomSideSpaceToAnySideSpace(new Vector2(cornerOffset.x * (isRightMove ? -1 : 1), cornerOffset.y - octagonGenerator.octagonRadius), animationEndSide);
        Vector2 endBodyPos = PlayerBodyPosXY(animationEndPivot, animationEndSide);
        // The swept angle picks the segment. Example: with octagonRadius 2 and playerBodySize 1,
        // cornerAngle is about 18 degrees. The first segment is used while progress is below about
        // 0.40, the corner-to-middle segments until about 0.60 (split at 0.5), and the last
        // segment after that.
        if (animationProgress * Mathf.PI / 4f < cornerAngle)
        {
            return (IntersectLines(startBodyPos, startCorner, outerPivot, rayEnd) - outerPivot).magnitude;
        }
        if (animationProgress * Mathf.PI / 4f < 0.7853982f - cornerAngle)
        {
            if (animationProgress < 0.5f)
            {
                return (IntersectLines(startCorner, middlePoint, outerPivot, rayEnd) - outerPivot).magnitude;
            }
            return (IntersectLines(middlePoint, endCorner, outerPivot, rayEnd) - outerPivot).magnitude;
        }
        else
        {
            return (IntersectLines(endCorner, endBodyPos, outerPivot, rayEnd) - outerPivot).magnitude;
        }
    }

    private Vector2 PositionAtCircle(Vector2 center, float angle, float radius)
    {
        Vector2 offset = new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
        return center + offset;
    }

    private void UpdatePos()
    {
        // Starts from the resting pose on the current pivot and side, then each animation state
        // adjusts position, rotation, hull spin, body roll, body offset and shadow tilt from
        // animationProgress.
        Vector2 position = pivot;
        float rotation = side * Mathf.PI / 4f;
        float bodyRoll = 0f;
        float hullRotation = 0f;
        float bodyOffsetY = -bodyDistanceFromPivot;
        float shadowRotation = 0f;
        // Triangle wave: 0 at the start, 1 at the midpoint, 0 at the end. It is used as jump
        // height.
        float jumpProgress = (animationProgress < 0.5f) ? (animationProgress * 2f) : (1f - (animationProgress - 0.5f) * 2f);
        // Runs from 0 up to 1 at progress 0.25, down to -1 at 0.75, and back to 0 at 1. It gives
        // the shadow a sway of up to π/20 (9 degrees) each way.
        float swayProgress;
        if (animationProgress < 0.25f)
        {
            swayProgress = animationProgress * 4f;
        }
        else
        {
            if (animationProgress < 0.75f)
            {
                swayProgress = 1f - (animationProgress - 0.25f) * 4f;
            }
            else
            {
                swayProgress = -(1f - animationProgress) * 4f;
            }
        }
        if (animationState == AnimationState.MoveToLeft)
        {
            position = Vector2.Lerp(pivot, animationEndPivot, animationProgress);
            hullRotation += animationProgress * Mathf.PI / 4f;
        }
        else
        {
            if (animationState == AnimationState.MoveToLeftInner)
            {
                // An inner move rotates the whole rig by 45 degrees about the unchanged pivot, so
                // the body rolls onto the adjacent side.
                rotation -= animationProgress * Mathf.PI / 4f;
                hullRotation += animationProgress * Mathf.PI / 4f;
                shadowRotation = swayProgress * Mathf.PI / 20f;
            }
            else
            {
                if (animationState == AnimationState.MoveToLeftOuter)
                {
                    Vector2 outerPivot = octagonGenerator.OpposingPivot(pivot, side);
                    float angle = side * Mathf.PI / 4f + 1.5707964f + animationProgress * Mathf.PI / 4f;
                    // The transform circles OpposingPivot at twice the radius. The body offset
                    // below then pulls the body in to the distance computed for the floor outline.
                    position = PositionAtCircle(outerPivot, angle, octagonGenerator.octagonRadius * 2f);
                    rotation += animationProgress * Mathf.PI / 4f;
                    hullRotation += animationProgress * Mathf.PI / 4f;
                    bodyOffsetY = -2f * octagonGenerator.octagonRadius + PlayerBodyDistanceFromOuterPivotForOuterMoveAnimation();
                    shadowRotation = -swayProgress * Mathf.PI / 20f;
                }
                else
                {
                    if (animationState == AnimationState.MoveToRight)
                    {
                        position = Vector2.Lerp(pivot, animationEndPivot, animationProgress);
                        hullRotation -= animationProgress * Mathf.PI / 4f;
                    }
                    else
                    {
                        if (animationState == AnimationState.MoveToRightInner)
                        {
                            rotation += animationProgress * Mathf.PI / 4f;
                            hullRotation -= animationProgress * Mathf.PI / 4f;
                            shadowRotation = -swayProgress * Mathf.PI / 20f;
                        }
                        else
                        {
                            if (animationState == AnimationState.MoveToRightOuter)
                            {
                                Vector2 outerPivot2 = octagonGenerator.OpposingPivot(pivot, side);
                                float angle2 = side * Mathf.PI / 4f + 1.5707964f - animationProgress * Mathf.PI / 4f;
                                position = PositionAtCircle(outerPivot2, angle2, octagonGenerator.octagonRadius * 2f);
                                rotation -= animationProgress * Mathf.PI / 4f;
                                hullRotation -= animationProgress * Mathf.PI / 4f;
                                bodyOffsetY = -2f * octagonGenerator.octagonRadius + PlayerBodyDistanceFromOuterPivotForOuterMoveAnimation();
                                shadowRotation = swayProgress * Mathf.PI / 20f;
                            }
                            else
                            {
                                if (animationState == AnimationState.JumpToTopFromLeft)
                                {
                                    rotation -= animationProgress * Mathf.PI;
                                    bodyRoll = animationProgress * Mathf.PI * 2f;
                                    // The body moves from -bodyDistanceFromPivot through the pivot
                                    // at mid-jump and back out. Because the transform turns 180
                                    // degrees meanwhile, it lands on the opposing side while
                                    // rolling one full turn.
                                    bodyOffsetY = bodyDistanceFromPivot * (jumpProgress - 1f);
                                }
                                else
                                {
                                    if (animationState == AnimationState.JumpToTopFromRight)
                                    {
                                        rotation += animationProgress * Mathf.PI;
                                        bodyRoll = animationProgress * Mathf.PI * 2f;
                                        bodyOffsetY = bodyDistanceFromPivot * (jumpProgress - 1f);
                                    }
                                    else
                                    {
                                        if (animationState == AnimationState.Jump)
                                        {
                                            // The finishing jump rises and returns to the same
                                            // side while rolling two full turns.
                                            bodyRoll = animationProgress * Mathf.PI * 4f;
                                            bodyOffsetY = bodyDistanceFromPivot * (jumpProgress - 1f);
                                        }
                                        else
                                        {
                                            if (animationState == AnimationState.FallDown)
                                            {
                                                // The fall offset uses elapsed seconds t = progress
                                                // × fallAnimationDuration. Free fall drops g·t²/2,
                                                // so 3 units after 1 second at gravity 6. After a
                                                // flip onto nothing, the flip's speed 2R /
                                                // jumpAnimationDuration × t is added.
                                                bodyOffsetY = -bodyDistanceFromPivot - gravity * Mathf.Pow(animationProgress * fallAnimationDuration, 2f) / 2f - (jumpedToNothingOnOtherSide ? (2f * octagonGenerator.octagonRadius / jumpAnimationDuration * animationProgress * fallAnimationDuration) : 0f);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        // The player moves along z by distance traveled, so the z axis is the tunnel's length.
        thisTransform.position = Vector2To3(position, distanceTraveled);
        thisTransform.eulerAngles = new Vector3(0f, 0f, rotation * Mathf.Rad2Deg);
        if (cameraShakeTime > 0f)
        {
            float shakeAmount = 1f + 0.25f * hitObstaclesCount;
            // The shake is a random offset each step whose range widens by 0.25 per obstacle hit.
            cameraTransform.localPosition = new Vector3((Random.value - 0.5f) * shakeAmount, (Random.value - 0.5f) * shakeAmount, cameraZOffset);
        }
        else
        {
            cameraTransform.localPosition = new Vector3(0f, 0f, cameraZOffset);
        }
        // Using the player's up keeps the camera turning with the player's side.
        cameraTransform.LookAt(thisTransform.position, thisTransform.up);
        bodyTransform.localPosition = new Vector3(0f, bodyOffsetY, 0f);
        bodyTransform.localEulerAngles = new Vector3(bodyRoll * Mathf.Rad2Deg, 0f, 0f);
        hullTransform.localEulerAngles = new Vector3(0f, 0f, hullRotation * Mathf.Rad2Deg);
        shadowTransform.localEulerAngles = new Vector3(90f, 0f, shadowRotation * Mathf.Rad2Deg);
    }

    /// <summary>
    /// Puts the player at the tunnel start on side 0 and clears input, animation, shake and shadow
    /// state. It then sets the speed cap from the level index, unless in endless mode, where
    /// FixedUpdate sets the cap.
    /// </summary>
    public void ResetPlayer()
    {
        nextKeyCode = KeyCode.Escape;
        lastKeyCode = KeyCode.Escape;
        lastKeyCodeCounter = 0;
        lastKeyDownTime = -1f;
        controlTouchFingerID = -1;
        animationState = AnimationState.None;
        distanceTraveled = 0f;
        animationProgress = 0f;
        // Nonzero because acceleration multiplies the speed and could never grow from zero.
        currentSpeed = 0.001f;
        pivot = new Vector2(0f, 0f);
        side = 0;
        cameraShakeTime = 0f;
        hitObstaclesCount = 0;
        hitObstacleZ = 0f;
        alreadyJumpedAtTheEnd = false;
        shadowAlphaAnimationDirection = 0;
        shadowAlpha = 1f;
        elapsedTime = 0.0;
        maxSpeed = 0.75f;
        if (!octagonManager.IsEndlessMode())
        {
            // Caps per level, after the factor 60: level 0 gives 33, level 9 gives 41.1, level 20
            // gives 51, levels 35 to 44 give 60, level 54 and above give 61.5. Index 10 matches no
            // branch and keeps the default 0.75, which gives 45.
            int currentLevelIndex = octagonManager.GetCurrentLevelIndex();
            if (currentLevelIndex < 10)
            {
                maxSpeed = currentLevelIndex * 0.015f + 0.55f;
            }
            else
            {
                if (currentLevelIndex > 10 && currentLevelIndex < 36)
                {
                    maxSpeed += (currentLevelIndex - 10) * 0.01f;
                }
                else
                {
                    if (currentLevelIndex > 35 && currentLevelIndex < 45)
                    {
                        maxSpeed = 1f;
                    }
                    else
                    {
                        if (currentLevelIndex > 44 && currentLevelIndex < 55)
                        {
                            maxSpeed += 0.25f + (currentLevelIndex - 44) * 0.0025f;
                        }
                        else
                        {
                            if (currentLevelIndex > 54)
                            {
                                maxSpeed = 1.025f;
                            }
                        }
                    }
                }
            }
        }
        maxSpeed *= 60f;
        stripsManager.ResetStrips();
        fountainLensParticleSystem.Stop();
        fountainLensParticleSystem.gameObject.SetActive(false);
        guiManager.UpdateScoreLabel((float)elapsedTime, distanceTraveled);
        // Places the transforms and camera right away so the reset pose shows before the next
        // fixed step.
        UpdatePos();
        octagonManager.UpdateCameraZPos(cameraTransform.position.z);
    }

    /// <summary>
    /// Hides or shows only the body object. The shadow and hull are not toggled here.
    /// </summary>
    public void HideGameplayObjects()
    {
        playerBody.SetActive(false);
    }

    public void ShowGameplayObjects()
    {
        playerBody.SetActive(true);
    }

    /// <summary>
    /// Stops the end-of-level particle effect and disables its object, as ResetPlayer does.
    /// </summary>
    public void HideFountainLensParticleSystem()
    {
        fountainLensParticleSystem.Stop();
        fountainLensParticleSystem.gameObject.SetActive(false);
    }
}
