/*
 * Drives a Unity camera for a side-on level, and holds a small set of colour constants. Every
 * runtime position write goes through a clamp that keeps the view inside the rectangle between two
 * corner transforms and the z (zoom) band worked out in Awake. The only exceptions are the menu
 * moves, which place the camera above the level. After each shot, FixedUpdate follows the ball
 * with a two-zone dead band while the state is LOCKED. Pan, zoom and swipe input move the camera
 * directly or start inertia coroutines that input can cancel in the CANCELABLE state. Smooth moves
 * go to a framing position taken from the walking zones and the turn-left colliders. The menu
 * switch animates the camera to a view above the level and back, fading the ambient audio and
 * reporting a menu offset.
 */
using Commons;
using System;
using System.Collections;
using UnityEngine;
using com.veldefen.input;

public class CameraController : MonoBehaviour, ICameraInput {

    private const float STEP = 15.0f;
    private const float JUMP_FIX_HEIGHT = 0.05f;
    /// <summary>
    /// Resting value of firstBottomRatio. Each shot raises the ratio by 0.05 from here, and
    /// following the ball lowers it back in 0.05 steps.
    /// </summary>
    private const float FIRST_BOTTOM_RATIO_CONSTANT = 0.25f;

    /// <summary>
    /// Hard frame, as fractions of the screen size. A ball outside it is pulled back exactly onto
    /// the edge in one step. IsPlayerAndBallVisible uses the same rectangle.
    /// </summary>
    public const float LEFT_BORDER_RATIO = 0.05f;
    public const float RIGHT_BORDER_RATIO = 0.95f;
    public const float BOTTOM_BORDER_RATIO = 0.2f;
    public const float TOP_BORDER_RATIO = 0.9f;

    /// <summary>
    /// Inner soft frame. Between these ratios and the hard borders, the camera push grows with the
    /// square of the ball's distance past the soft edge.
    /// </summary>
    public const float FIRST_LEFT_RATIO = 0.2f;
    public const float FIRST_RIGHT_RATIO = 0.8f;
    public const float FIRST_TOP_RATIO = 0.8f;

    /// <summary>
    /// FREE accepts input with nothing running. LOCKED makes FixedUpdate follow the ball.
    /// CANCELABLE marks a coroutine that CancelAnyFreeMovement may stop. RETURNING is set while
    /// ShowBallForShot moves back to framing.
    /// </summary>
    private enum State {
        FREE,
        LOCKED,
        CANCELABLE,
        RETURNING
    }

    private State currentState;

    [Header("Scene limits")]
    [SerializeField]
    private Transform lowerLeftCornerLimit;
    [SerializeField]
    private Transform upperRightCornerLimit;

    [SerializeField]
    private float zoomOutLimit = -70;

    [Header("Menu Camera")]
    [SerializeField]
    private float verticalCameraSpeed = 8f;

    [SerializeField]
    private Transform topBottomMenuPosition;

    [Header("Scene sounds")]
    [SerializeField]
    private AudioSource atmospericAudioSource;

    private TheBall ball;

    private float tanHalfFov;
    private float aspectRatio;

    /// <summary>
    /// Camera z is negative, and a larger magnitude means further out. Every clamped position keeps
    /// z between farthestZPosition and closestZPosition.
    /// </summary>
    private float closestZPosition;
    private float farthestZPosition;

    /// <summary>
    /// Soft bottom edge of the follow zone. It is public so other code can adjust it, and the shot
    /// callback and MoveCameraFollow nudge it by 0.05.
    /// </summary>
    [HideInInspector]
    public float firstBottomRatio = FIRST_BOTTOM_RATIO_CONSTANT;
    WalkingZones walkingZones;
    /// <summary>
    /// Shared ease-in-out curve from 0 to 1. The swipe and smooth-move coroutines evaluate it with
    /// normalised time.
    /// </summary>
    private readonly AnimationCurve smoothCameraMoveCurve = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);

    private TurnLeftColliders turnLeftCollider;
    private Coroutine cancelableCoroutine;

    /// <summary>
    /// Play-view position the menu switch returns to. The Initialize methods set it, and the
    /// animated switch stores it when the camera leaves for the menu.
    /// </summary>
    private Vector3 bottomPosition;
    /// <summary>
    /// Set once the ball has triggered an upward camera push (a positive vertical delta). Only
    /// after that may firstBottomRatio shrink back toward its constant.
    /// </summary>
    private bool shouldResetGoneUp;

    /// <summary>
    /// Stays false after a shot until the ball has been inside the inner zone on both axes. Until
    /// then the soft-zone pushes are ignored, so only the hard borders move the camera.
    /// </summary>
    private bool firstZoneActive;
    private Camera mainCamera;

    private float atmosphericVolume;

    private bool hasBottomMenuPosition;
    private bool hasAtmosphericsAudioSource;
    private bool hasTurnLeftCollider;

    /// <summary>
    /// Static events, so listeners need no reference to this instance. CameraUp reports the
    /// menu-switch direction, and MenuOffset reports the offset clamped to 0..1.
    /// </summary>
    public static event Action<bool> CameraUp;
    public static event Action<float> MenuOffset;

    public event Action OnCameraInputMooved;

    /// <summary>
    /// Camera positions use negative z, so a positive zoom-out limit can never be reached by the
    /// clamp.
    /// </summary>
    private void OnValidate() {
        if (zoomOutLimit > 0) {
            Debug.LogError("Invalid zoom position");
        }
    }

    private void Awake() {
        hasAtmosphericsAudioSource = atmospericAudioSource != null;
        hasBottomMenuPosition = topBottomMenuPosition != null;
        TryGetComponent(out mainCamera);

        // The field of view is fixed before farthestZPosition and tanHalfFov are computed, so both
        // use 18 degrees. tanHalfFov and aspectRatio are cached once, so later changes to the
        // camera are not reflected.
        mainCamera.fieldOfView = 18f;
        ball = FindObjectOfType<TheBall>();
        walkingZones = FindObjectOfType<WalkingZones>();
        turnLeftCollider = FindObjectOfType<TurnLeftColliders>();
        hasTurnLeftCollider = turnLeftCollider != null;

        float verticalDistance = upperRightCornerLimit.position.y - lowerLeftCornerLimit.position.y;
        float horizontalDistance = (upperRightCornerLimit.position.x - lowerLeftCornerLimit.position.x);

        closestZPosition = -18.0f;

        // Sets the z at which the view height equals the smaller scene extent. For example,
        // vertical 20, horizontal 40 and aspect 16/9 give min(20, 22.5) = 20, then -10 / tan(9°) ≈
        // -63.1. That is above -70, so the limit below does not apply.
        farthestZPosition = Mathf.Min(verticalDistance, horizontalDistance / mainCamera.aspect) * -1.0f * 0.5f /
                            Mathf.Tan((mainCamera.fieldOfView * 0.5f) * Mathf.Deg2Rad);

        if (farthestZPosition < zoomOutLimit) {
            farthestZPosition = zoomOutLimit;
        }

        // Half the view height per unit of distance from the camera. The clamp and menu code
        // multiply it by |z| to get half-height, and by aspectRatio as well to get half-width.
        tanHalfFov = Mathf.Tan((mainCamera.fieldOfView * 0.5f) * Mathf.Deg2Rad);
        aspectRatio = mainCamera.aspect;
        // The ambient source starts muted and keeps its configured volume. The menu switch fades
        // between 0 and that stored volume.
        if (hasAtmosphericsAudioSource) {
            atmosphericVolume = atmospericAudioSource.volume;
            atmospericAudioSource.volume = 0;
        }
    }

    /// <summary>
    /// Clamps the play view onto the hole position, then parks the camera at the menu-up height
    /// directly above it, ready for the menu switch to bring it down.
    /// </summary>
    public void InitializeStartingPositions(Vector3 holePosition) {
        bottomPosition = GetSafeCameraPosition(new Vector3(holePosition.x, holePosition.y, transform.position.z));
        var y = GetCameraMenuUpYPosition();

        transform.position = new Vector3(bottomPosition.x, y, transform.position.z);
    }

    /// <summary>
    /// Same as InitializeStartingPositions, but the play view is the framing position for the
    /// ball's current position.
    /// </summary>
    public void InitializeStartingPositionsAlreadyFinished(Vector3 holePosition) {
        bottomPosition = GetSafeCameraPosition(GetBestCameraPosition());
        var y = GetCameraMenuUpYPosition();

        transform.position = new Vector3(bottomPosition.x, y, transform.position.z);
    }

    public void InitializeStartingPositionEnd(Vector3 position, float cameraZ) {
        // Uses the framing for the given position at cameraZ. This result is stored unclamped, and
        // the menu switch later moves straight to it.
        bottomPosition = GetBestCameraPositionForPosition(new Vector3(position.x, position.y, transform.position.z), cameraZ);
        var y = GetCameraMenuUpYPosition();

        transform.position = new Vector3(bottomPosition.x, y, transform.position.z);
    }

    private void Start() {
        // Each shot starts following: the inner-zone gate is reset, the bottom soft edge is raised
        // by 0.05 if it is at or below its constant, and the state becomes LOCKED.
        ball.onShotCallback += () => {
            firstZoneActive = false;
            shouldResetGoneUp = false;

            if (firstBottomRatio <= FIRST_BOTTOM_RATIO_CONSTANT) {
                firstBottomRatio += 0.05f;
            }
            SwitchCurrentState(State.LOCKED);
        };
    }

    /// <summary>
    /// Stops every coroutine on this behaviour, including menu and cinematic moves, so their finish
    /// callbacks never run. Then it snaps to the framing position.
    /// </summary>
    public void ResetCameraState() {
        SwitchCurrentState(State.FREE);
        StopAllCoroutines();

        SetCameraPosition(GetBestCameraPosition());
    }

    public void SetCameraToInitialPositionDebug() {
        VeldeFen.Debug.Log.W("!!!You shouldn't be using this in production, onlly for debug!!!");
        SetCameraPosition(GetBestCameraPosition());
    }

    /// <summary>
    /// Follows only while LOCKED. Other states leave the camera to input and coroutines.
    /// </summary>
    void FixedUpdate() {
        if (currentState == State.LOCKED) {
            MoveCameraFollow(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Works in screen pixels. It finds how far the ball's screen point should shift on each axis,
    /// then converts the shifted point back into a camera position.
    /// </summary>
    void MoveCameraFollow(float dt) {
        Vector2 ballScreenPosition = mainCamera.WorldToScreenPoint(ball.transform.position);

        bool horizontalExtended = false;
        bool topExtended = false;

        float horizontalDelta = 0f;
        // Past a hard border the delta puts the ball exactly on the border. For example, at 0.97
        // of the width the delta is 0.95W - 0.97W = -0.02W.
        if (ballScreenPosition.x > RIGHT_BORDER_RATIO * Screen.width) {
            horizontalDelta = RIGHT_BORDER_RATIO * Screen.width - ballScreenPosition.x;
        } else if (ballScreenPosition.x < LEFT_BORDER_RATIO * Screen.width) {
            horizontalDelta = LEFT_BORDER_RATIO * Screen.width - ballScreenPosition.x;
        } else if (ballScreenPosition.x > FIRST_RIGHT_RATIO * Screen.width) {
            // The denominator is 0.8 - 0.95 = -0.15, so the delta is negative. A ball at 0.9W
            // gives (0.1)² × W / -0.15 ≈ -0.067W, so the desired point is about 0.833W. The left
            // branch uses +0.15, which equals 0.2 - 0.05.
            horizontalDelta = Mathf.Pow((ballScreenPosition.x / Screen.width) - FIRST_RIGHT_RATIO, 2) * Screen.width / (FIRST_RIGHT_RATIO - RIGHT_BORDER_RATIO);
            horizontalExtended = true;
        } else if (ballScreenPosition.x < FIRST_LEFT_RATIO * Screen.width) {
            horizontalDelta = Mathf.Pow(FIRST_LEFT_RATIO - (ballScreenPosition.x / Screen.width), 2) * Screen.width / (0.15f);
            horizontalExtended = true;
        }

        float verticalDelta = 0f;

        if (ballScreenPosition.y > TOP_BORDER_RATIO * Screen.height) {
            verticalDelta = TOP_BORDER_RATIO * Screen.height - ballScreenPosition.y;
        } else if (ballScreenPosition.y < BOTTOM_BORDER_RATIO * Screen.height) {
            verticalDelta = BOTTOM_BORDER_RATIO * Screen.height - ballScreenPosition.y;
        } else if (ballScreenPosition.y > FIRST_TOP_RATIO * Screen.height) {
            // The denominator is 0.8 - 0.9 = -0.1, so a ball in the top soft band is pushed down
            // the screen by the squared overshoot.
            verticalDelta = Mathf.Pow((ballScreenPosition.y / Screen.height) - FIRST_TOP_RATIO, 2) * Screen.height / (FIRST_TOP_RATIO - TOP_BORDER_RATIO);
            topExtended = true;
        } else if (ballScreenPosition.y < firstBottomRatio * Screen.height) {
            // The denominator is firstBottomRatio - 0.2, for example 0.05 at the default 0.25, so
            // the push is positive. After a shot raises the ratio to 0.3, the band is wider and
            // the denominator becomes 0.1.
            verticalDelta = Mathf.Pow(firstBottomRatio - (ballScreenPosition.y / Screen.height), 2) * Screen.height / (firstBottomRatio - BOTTOM_BORDER_RATIO);
            topExtended = true;
        }

        // Checked before any zeroing, so only a ball truly inside both soft edges opens the gate.
        if (horizontalDelta == 0 && verticalDelta == 0) {
            firstZoneActive = true;
        }

        // Before the gate opens, soft-band pushes are dropped. A ball launched from near an edge
        // then does not drag the camera until it has crossed the inner zone.
        if (!firstZoneActive) {
            if (horizontalExtended) {
                horizontalDelta = 0;
            }

            if (topExtended) {
                verticalDelta = 0;
            }
        }

        // Once an upward push has happened and vertical motion has stopped, the bottom soft edge
        // steps back down by 0.05 per fixed step toward its constant.
        if (verticalDelta == 0f && shouldResetGoneUp && firstBottomRatio > FIRST_BOTTOM_RATIO_CONSTANT) {
            firstBottomRatio -= 0.05f;
        }
        if (verticalDelta > 0) {
            shouldResetGoneUp = true;
        }

        Vector2 desiredScreenLocation = ballScreenPosition + new Vector2(horizontalDelta, verticalDelta);

        // Projects the desired screen point at a depth equal to the camera's distance from z = 0.
        // Shifting the camera by the ball-minus-point offset makes the ball land on that screen
        // point. Only x and y are kept.
        Vector2 desireCameraPosition = (Vector2)(ball.transform.position + transform.position - (mainCamera.ScreenToWorldPoint(
            new Vector3(desiredScreenLocation.x, desiredScreenLocation.y, -mainCamera.transform.position.z))));

        Vector3 intendedCameraPosition = new Vector3(desireCameraPosition.x, desireCameraPosition.y, transform.position.z);

        SetCameraPosition(intendedCameraPosition);

    }

    /// <summary>
    /// Direct drag. It first stops any inertia coroutine, then moves by the world offset of the
    /// drag, clamped, and raises OnCameraInputMooved.
    /// </summary>
    public void Move(Vector2 screenDelta) {
        CancelAnyFreeMovement();

        SetCameraPosition(GetCameraPositionFromScreenDelta(screenDelta));
        OnCameraInputMooved?.Invoke();
    }

    public void Zoom(float delta) {
        CancelAnyFreeMovement();

        // Positive delta moves the camera toward +z, which is closer because z is negative. Each
        // input unit is 0.02 world units, so 100 gives 2, clamped to the z band.
        Vector3 zoomedPosition = transform.position + Vector3.forward * (delta * 0.02f);
        SetCameraPosition(zoomedPosition);
    }

    public void MoveAndZoom(Vector2 screenDelta, float deltaMagnitude) {
        CancelAnyFreeMovement();
        Vector3 cameraPosition = GetCameraPositionFromScreenDelta(screenDelta);
        var zoomedPosition = cameraPosition + Vector3.forward * (deltaMagnitude * 0.02f);
        SetCameraPosition(zoomedPosition);
    }

    /// <summary>
    /// Acts only in CANCELABLE. It returns true only when a stored coroutine was stopped, and
    /// always returns the state to FREE in that case.
    /// </summary>
    public bool CancelAnyFreeMovement() {
        var currentCoroutineCanceled = false;
        if (currentState == State.CANCELABLE) {
            if (cancelableCoroutine != null) {
                StopCoroutine(cancelableCoroutine);
                currentCoroutineCanceled = true;
            }
            SwitchCurrentState(State.FREE);
        }
        return currentCoroutineCanceled;
    }

    public void SwipeZoom(float deltaMagnitude, float deltaTime) {
        VeldeFen.Debug.Log.W("deltaMagnitude = " + deltaMagnitude + "; deltaTime = " + deltaTime);

        // Converts the pinch delta into a speed, for example 5 / (50 × 0.02) = 5. Speeds within ±2
        // start nothing and leave the state unchanged.
        float finalZoomSpeed = deltaMagnitude / (50f * deltaTime);

        if (finalZoomSpeed > 2f) {
            SwitchCurrentState(State.CANCELABLE);

            cancelableCoroutine = StartCoroutine(SwipeCameraWithSpeedZoom(Vector3.forward * finalZoomSpeed, 1f));
        } else if (finalZoomSpeed < -2f) {
            SwitchCurrentState(State.CANCELABLE);

            cancelableCoroutine = StartCoroutine(SwipeCameraWithSpeedZoom(Vector3.forward * finalZoomSpeed, 1f));
        }
    }

    public void SwipeMove(Vector2 screenDelta, float deltaTime) {
        // Reads the world offset between the screen origin and the drag end, so the camera moves
        // opposite to the finger. Dividing by deltaTime gives a world velocity in units per
        // second.
        Vector2 deltaReal = (Vector2)(mainCamera.ScreenToWorldPoint(new Vector3(0, 0, -mainCamera.transform.position.z)) -
                                               mainCamera.ScreenToWorldPoint(new Vector3(screenDelta.x, screenDelta.y, -mainCamera.transform.position.z)));

        Vector2 cameraVelocity = deltaReal / deltaTime;

        VeldeFen.Debug.Log.W("deltaReal = " + deltaReal + "; deltaReal.magnitude = " + deltaReal.magnitude);
        VeldeFen.Debug.Log.W("deltaTime = " + deltaTime);
        VeldeFen.Debug.Log.W("cameraVelocity = " + (deltaReal / deltaTime) + "; cameraVelocity.magnitude = " + (deltaReal / deltaTime).magnitude);

        SwitchCurrentState(State.CANCELABLE);

        cancelableCoroutine = StartCoroutine(SwipeCameraWithSpeed(cameraVelocity, 1f));
    }

    /// <summary>
    /// Inertia over moveTime seconds of scaled time. Each frame the speed is capped at the initial
    /// speed × (1 - eased t), so it decays to zero by the end. It reaches FREE only if it is not
    /// cancelled first.
    /// </summary>
    IEnumerator SwipeCameraWithSpeed(Vector2 cameraVelocity, float moveTime) {
        var startTime = Time.time;

        var currentCameraVelocity = cameraVelocity;
        float t;
        while ((t = (Time.time - startTime) / moveTime) <= 1f) {
            float percentage = smoothCameraMoveCurve.Evaluate(t);
            // Only the magnitude is capped. The direction stays that of the swipe.
            currentCameraVelocity = Vector2.ClampMagnitude(currentCameraVelocity, cameraVelocity.magnitude * (1.0f - percentage));
            Vector2 positionDelta = currentCameraVelocity * Time.deltaTime;
            SetCameraPosition(transform.position + new Vector3(positionDelta.x, positionDelta.y, 0));

            yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
        }

        SwitchCurrentState(State.FREE);
    }

    IEnumerator SwipeCameraWithSpeedZoom(Vector3 cameraVelocity, float moveTime) {
        var startTime = Time.time;

        var currentCameraVelocity = cameraVelocity;
        float t;
        while ((t = (Time.time - startTime) / moveTime) <= 1f) {
            float percentage = smoothCameraMoveCurve.Evaluate(t);
            currentCameraVelocity = Vector3.ClampMagnitude(currentCameraVelocity, cameraVelocity.magnitude * (1.0f - percentage));
            Vector3 positionDelta = currentCameraVelocity * Time.deltaTime;
            // The same decay applied to a zoom velocity. Only the z component moves the camera,
            // and the clamp stops it at the z band.
            SetCameraPosition(transform.position + new Vector3(0, 0, positionDelta.z));

            yield return CommonConstants.WAIT_FOR_END_OF_FRAME;
        }

        SwitchCurrentState(State.FREE);
    }

    private Vector3 GetCameraPositionFromScreenDelta(Vector2 screenDelta) {
        // The screen-origin-minus-drag world offset is added to the current x and y, and z stays
        // as it is. The result is not clamped here.
        Vector3 desiredDelta = (Vector2)(mainCamera.ScreenToWorldPoint(new Vector3(0, 0, -mainCamera.transform.position.z)) +
                                         transform.position - (mainCamera.ScreenToWorldPoint(
            new Vector3(screenDelta.x, screenDelta.y, -mainCamera.transform.position.z))));

        Vector3 intendedCameraPosition = new Vector3(desiredDelta.x, desiredDelta.y, transform.position.z);

        return intendedCameraPosition;
    }

    // ------- UseCases ---------

    internal void PanCamOnScene(Action panEndCallback) {
        Vector2 currentPosition = transform.position;
        Vector3 newPosition = GetBestCameraPosition();
        // Duration grows with distance, at 5 world units per second: a 10-unit pan takes 2
        // seconds, after a 0.5-second delay.
        float moveTime = (new Vector2(newPosition.x, newPosition.y) - currentPosition).magnitude / 5; // 5 is a magic number for pacing control for all levels from the level1

        StartCoroutine(MoveCameraSmooth(newPosition, moveTime, panEndCallback, .5f));
    }

    /// <summary>
    /// If the ball is already inside the hard frame, the callback runs at once. Otherwise the
    /// camera returns over 1 second in RETURNING, then goes to FREE and calls back.
    /// </summary>
    public void ShowBallForShot(Action playerVisible) {
        CancelAnyFreeMovement();

        if (IsPlayerAndBallVisible()) {
            if (playerVisible != null) {
                playerVisible();
            }
        } else {
            SwitchCurrentState(State.RETURNING);
            ReturnToGoodLocation(playerVisible);
        }
    }

    public void ReturnToBestPosition(Action callback = null) {
        SwitchCurrentState(State.FREE);
        StartCoroutine(MoveCameraSmooth(GetBestCameraPosition(), 1f, callback));
    }

    public void StopFollowing() {
        SwitchCurrentState(State.CANCELABLE);
        // Eases back to framing over 2 seconds in CANCELABLE, so any user input can interrupt it
        // through CancelAnyFreeMovement.
        cancelableCoroutine = StartCoroutine(MoveCameraSmooth(GetBestCameraPosition(), 2f, () => {
            SwitchCurrentState(State.FREE);
        }));
    }

    /// <summary>
    /// Tests only the ball's screen point, strictly inside the hard border rectangle.
    /// </summary>
    private bool IsPlayerAndBallVisible() {
        Vector2 ballScreenPosition = mainCamera.WorldToScreenPoint(ball.transform.position);
        return ballScreenPosition.x > LEFT_BORDER_RATIO * Screen.width && ballScreenPosition.x < RIGHT_BORDER_RATIO * Screen.width &&
               ballScreenPosition.y > BOTTOM_BORDER_RATIO * Screen.height && ballScreenPosition.y < TOP_BORDER_RATIO * Screen.height;
    }

    private void ReturnToGoodLocation(Action finished = null) {
        StartCoroutine(MoveCameraSmooth(GetBestCameraPosition(), 1f, () => {
            SwitchCurrentState(State.FREE);
            if (finished != null) {
                finished();
            }
        }));
    }

    // -------------------------- EnemyCam -----------------
    internal void GoToCenterCinematicView(Vector3 position, float cameraZ = -25, float transitionTime = 2.0f, Action atPosition = null, float delay = 0f) {
        Vector3 desiredPosition = new Vector3(position.x, position.y, cameraZ);
        // The target keeps the given x and y with z set to cameraZ, and is clamped inside
        // MoveCameraSmooth. The state becomes FREE right after the move starts, not when it ends.
        StartCoroutine(MoveCameraSmooth(desiredPosition, transitionTime,() => {
                atPosition?.Invoke();
            },delay));
            SwitchCurrentState(State.FREE);
    }

    internal void GoToCinematicView(Vector3 position, float cameraZ = -25, float transitionTime = 2.0f, Action atPosition = null) {
        // Frames the position with the same screen ratios as the ball framing, at cameraZ. The
        // state is set to FREE immediately, as in the centred variant.
        Vector3 desiredPosition = GetBestCameraPositionForPosition(position, cameraZ);
        StartCoroutine(MoveCameraSmooth(desiredPosition, transitionTime, () => {
            atPosition?.Invoke();
        }));
        SwitchCurrentState(State.FREE);
    }

    public void CinematicShowAt(Vector3 position, float cameraZ = -25) {
        SetCameraPosition(GetBestCameraPositionForPosition(position, cameraZ));
    }

    /// <summary>
    /// Places the ball at a screen point whose height comes from the walking zones and whose width
    /// is one third or two thirds, using the same projection and offset as MoveCameraFollow. It
    /// keeps the current z.
    /// </summary>
    private Vector3 GetBestCameraPosition() {
        Vector3 ballPosition = ball.transform.position;

        float horizontalRatio;

        float verticalRatio = walkingZones.VerticalCameraPositionRatio(ballPosition);

        horizontalRatio = CalculateHorizontalCameraRatio(ballPosition);

        Vector2 desireCameraPosition = (Vector2)(ballPosition + transform.position - (mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * horizontalRatio,
            Screen.height * verticalRatio, -mainCamera.transform.position.z))));
        return new Vector3(desireCameraPosition.x, desireCameraPosition.y, transform.position.z);
    }

    private Vector3 GetBestCameraPositionForPosition(Vector3 position, float cameraZ) {
        float horizontalRatio;

        float verticalRatio = walkingZones.VerticalCameraPositionRatio(position);

        horizontalRatio = CalculateHorizontalCameraRatio(position);

        // Projects the ratio point from the camera's current position at depth -cameraZ, and
        // returns a position with z set to cameraZ. The result is not clamped.
        Vector2 desireCameraPosition = (Vector2)(position + transform.position - (mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * horizontalRatio,
           Screen.height * verticalRatio, -cameraZ))));
        return new Vector3(desireCameraPosition.x, desireCameraPosition.y, cameraZ);
    }

    /// <summary>
    /// Same calculation as GetBestCameraPosition, for a given ball position instead of the ball's
    /// current one. The result is not clamped.
    /// </summary>
    public Vector3 GetBestCameraPositionNextBallPos(Vector3 ballPos) {

        float horizontalRatio;

        float verticalRatio = walkingZones.VerticalCameraPositionRatio(ballPos);

        horizontalRatio = CalculateHorizontalCameraRatio(ballPos);

        Vector2 desireCameraPosition = (Vector2)(ballPos + transform.position - (mainCamera.ScreenToWorldPoint(new Vector3(Screen.width * horizontalRatio,
            Screen.height * verticalRatio, -mainCamera.transform.position.z))));

        return new Vector3(desireCameraPosition.x, desireCameraPosition.y, transform.position.z);
    }


    public Vector3 GetCameraLookAt(Vector3 lookAtPos) 
    {
        return new Vector3(lookAtPos.x, lookAtPos.y, transform.position.z);

    }

    /// <summary>
    /// Puts the ball at 0.66 of the screen width when a turn-left collider reports the position,
    /// otherwise at 0.33. It falls back to 0.33 when no collider exists in the scene.
    /// </summary>
    private float CalculateHorizontalCameraRatio(Vector3 position) {
        if (hasTurnLeftCollider && turnLeftCollider.ShouldTurnLeft(position)) {
            return 0.66f;
        } else {
            return 0.33f;
        }
    }

    /// <summary>
    /// Eases from the current position to the clamped target over moveTime seconds of scaled time,
    /// then snaps to the exact target and calls finished. With a moveTime of 0, the loop test is
    /// false at once and it just snaps.
    /// </summary>
    public IEnumerator MoveCameraSmooth(Vector3 newPosition, float moveTime, System.Action finished = null, float delay = 0f) {

        // The clamp is applied once, before the delay, so it uses the camera limits as they are at
        // call time.
        newPosition = GetSafeCameraPosition(newPosition);
        if (delay != 0f) {
            yield return new WaitForSeconds(delay);
        }

        float startTime = Time.time;
        Vector3 startPosition = transform.position;
        Vector3 deltaPosition = newPosition - startPosition;

        float t;
        while ((t = (Time.time - startTime) / moveTime) <= 1f) 
        {
            // Position is not touched while the game is paused. Scaled time also stops then, so
            // the move resumes where it left off.
            if (Time.timeScale > 0f) 
            {
                float copmutedT = smoothCameraMoveCurve.Evaluate(t);
                transform.position = startPosition + deltaPosition * copmutedT;
            }

            yield return null;
        }

        transform.position = newPosition;

        if (finished != null) {
            finished();
        }
    }

    private void SetCameraPosition(Vector3 position) {
        transform.position = GetSafeCameraPosition(position);
    }

    /// <summary>
    /// Clamps z into the band first, because the visible half-size depends on it. For example, at z
    /// = -18: half-height = 0.158 × 18 ≈ 2.85 and half-width ≈ 5.07 at 16/9. The centre is then
    /// kept that far inside each corner limit.
    /// </summary>
    private Vector3 GetSafeCameraPosition(Vector3 desiredPosition) {
        if (desiredPosition.z > closestZPosition) {
            desiredPosition.z = closestZPosition;
        }else if (desiredPosition.z < farthestZPosition) {
            desiredPosition.z = farthestZPosition;
        }
        float dinstanceToScreenFromCamera = tanHalfFov * Mathf.Abs(desiredPosition.z);

        float horizontalDistanceFromCenter = dinstanceToScreenFromCamera * aspectRatio;

        // When the scene is narrower than the view, the left (and below, the lower) bound wins,
        // because it is checked first.
        if (desiredPosition.x < lowerLeftCornerLimit.position.x + horizontalDistanceFromCenter) {
            desiredPosition.x = lowerLeftCornerLimit.position.x + horizontalDistanceFromCenter;
        } else if (desiredPosition.x > upperRightCornerLimit.position.x - horizontalDistanceFromCenter) {
            desiredPosition.x = upperRightCornerLimit.position.x - horizontalDistanceFromCenter;
        }

        if (desiredPosition.y < lowerLeftCornerLimit.position.y + dinstanceToScreenFromCamera) {
            desiredPosition.y = lowerLeftCornerLimit.position.y + dinstanceToScreenFromCamera;
        } else if (desiredPosition.y > upperRightCornerLimit.position.y - dinstanceToScreenFromCamera) {
            desiredPosition.y = upperRightCornerLimit.position.y - dinstanceToScreenFromCamera;
        }

        return desiredPosition;
    }

    /// <summary>
    /// The right edge of the view on the z = 0 plane for the current zoom.
    /// </summary>
    public float GetRightCameraLimitX() {
        float horizontalDistanceFromCenter = tanHalfFov * Mathf.Abs(transform.position.z) * aspectRatio;
        return transform.position.x + horizontalDistanceFromCenter;
    }

    /// <summary>
    /// Returns the distance from the view centre to its side edge, which is half the visible width
    /// at the current zoom.
    /// </summary>
    public float GetHorizontalCameraWidth() {
        return (tanHalfFov * Mathf.Abs(transform.position.z) * aspectRatio);
    }

    private void SwitchCurrentState(State newState) {
        currentState = newState;
    }

    public void SetStateCancelable() {
        SwitchCurrentState(State.CANCELABLE);
    }

    /// <summary>
    /// Animated menu switch. The direction is chosen from the camera height at the start.
    /// </summary>
    public void MenuSwitchCamera(Action<float> menuCameraOffset, Action finished) {
        StartCoroutine(MenuCameraSwitchEnumerator(menuCameraOffset, finished));
    }

    /// <summary>
    /// Performs the menu switch in one step. It fires CameraUp, reports the offset at the end
    /// point, sets the final volume and moves the camera.
    /// </summary>
    public void MenuSwitchCameraInstant(Action<float> menuCameraOffset, Action finished, bool directionUp) {
        Vector3 newPosition;
        float topPosition;
        float deltaVolume;
        float startVolume;

        if (directionUp) {
            var y = GetCameraMenuUpYPosition();

            newPosition = new Vector3(transform.position.x, y, transform.position.z);
            topPosition = y;

            startVolume = atmosphericVolume;
            deltaVolume = -atmosphericVolume;
        } else {
            newPosition = bottomPosition;
            topPosition = transform.position.y;

            startVolume = 0;
            deltaVolume = atmosphericVolume;
        }
        CameraUp?.Invoke(directionUp);
        var dinstanceToScreenFromCamera = tanHalfFov * Mathf.Abs(newPosition.z);
        // The offset is how far the camera sits below the top position, in whole view heights.
        // Going up it is 0, and going down from the top by one view height gives 1.
        float menuOffset = (topPosition - newPosition.y) / (dinstanceToScreenFromCamera * 2);
        menuCameraOffset(menuOffset);
        MenuOffset?.Invoke(Mathf.Clamp01(menuOffset));
        if (hasAtmosphericsAudioSource) {
            atmospericAudioSource.volume = startVolume + deltaVolume;
        }
        transform.position = newPosition;

        if (hasAtmosphericsAudioSource) {
            atmospericAudioSource.volume = startVolume + deltaVolume;
        }

        finished();
    }

    private IEnumerator MenuCameraSwitchEnumerator(Action<float> menuCameraOffset, Action finished) {
        // Below the upper scene limit counts as play view, so the switch goes up to the menu.
        // Otherwise it returns to bottomPosition.
        var goToZoomedOut = transform.position.y < upperRightCornerLimit.position.y;
        Vector3 newPosition;
        float topPosition;
        float deltaVolume;
        float startVolume;

        if (goToZoomedOut) {
            var y = GetCameraMenuUpYPosition();

            newPosition = new Vector3(transform.position.x, y, transform.position.z);

            topPosition = y;

            // Stores the current play view so the return trip comes back to exactly here.
            bottomPosition = transform.position;
            startVolume = atmosphericVolume;
            deltaVolume = -atmosphericVolume;
        } else {
            newPosition = bottomPosition;
            topPosition = transform.position.y;

            startVolume = 0;
            deltaVolume = atmosphericVolume;
        }

        Vector3 startPosition = transform.position;
        Vector3 deltaPosition = newPosition - startPosition;

        float pathLength = deltaPosition.magnitude;
        // Constant-speed duration, for example 16 units at 8 per second gives 2 seconds. For a
        // zero-length path, 0/0 is NaN, so the loop is skipped and the camera snaps.
        float moveTime = pathLength / verticalCameraSpeed;

        float elapsedTime = 0f;

        CameraUp?.Invoke(goToZoomedOut);

        while (elapsedTime / moveTime <= 1f) {
            // Uses unscaled time, so the switch runs while the game is paused. Frames of half a
            // second or more add no time, so a hitch cannot jump the animation.
            if (Time.unscaledDeltaTime < 0.5f) {
                elapsedTime += Time.unscaledDeltaTime;
            }

            float t = CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(elapsedTime / moveTime);

            transform.position = startPosition + (deltaPosition * t);

            var dinstanceToScreenFromCamera = tanHalfFov * Mathf.Abs(transform.position.z);
            float menuOffset = (topPosition - transform.position.y) / (dinstanceToScreenFromCamera * 2);
            menuCameraOffset(menuOffset);
            // The callback gets the raw offset, while the static event gets it limited to 0..1.
            MenuOffset?.Invoke(Mathf.Clamp01(menuOffset));
            if (hasAtmosphericsAudioSource) {
                atmospericAudioSource.volume = startVolume + (deltaVolume * t);
            }

            yield return null;
        }
        transform.position = newPosition;
        if (hasAtmosphericsAudioSource) {
            atmospericAudioSource.volume = startVolume + deltaVolume;
        }

        finished();
    }

    /// <summary>
    /// Height at which the bottom edge of the view sits on the marker's height, measured at the
    /// marker's z-plane (|camera z| + marker z away). Without a marker, the bottom edge sits on the
    /// upper scene limit at z = 0.
    /// </summary>
    private float GetCameraMenuUpYPosition() {
        if (hasBottomMenuPosition) {
            return topBottomMenuPosition.position.y + ((Mathf.Abs(transform.position.z) + topBottomMenuPosition.position.z) * tanHalfFov);
        } else {
            return upperRightCornerLimit.position.y + (Mathf.Abs(transform.position.z) * tanHalfFov);
        }
    }
}

/// <summary>
/// Colour values written as 0–255 channels divided by 255, giving Unity's 0–1 range, with alpha
/// left at its default.
/// </summary>
public class ColorConsts {

    public enum MenuColor {
        light,
        medium,
        dark,
        bluish
    }

    public static readonly Color darkBlue = new Color(11.0f / 255.0f, 21.0f / 255.0f, 35.0f / 255.0f);
    public static readonly Color lightBlue = new Color(106.0f / 255.0f, 169.0f / 255.0f, 189.0f / 255.0f);
    public static readonly Color darkOrange = new Color(206.0f / 255.0f, 124.0f / 255.0f, 55.0f / 255.0f);

    public static readonly Color darkWhite = new Color(244.0f / 255.0f, 244.0f / 255.0f, 244.0f / 255.0f);

    public static readonly Color lightGray = new Color(91.0f / 255.0f, 91.0f / 255.0f, 91.0f / 255.0f);
}
