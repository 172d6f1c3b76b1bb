/*
 * Runs the last walking section: mouse presses or a direction axis send the player along a path
 * given by an edge collider, while the camera follows and zooms out. A state machine gates input:
 * BLOCKED until StartLevel finishes, IDLE and MOVING while the player steers, LEVEL_FINAL once
 * past zoomOutStartPosition, LEVEL_FINAL_IDLE when that walk stops, and LEVEL_ENDED once past
 * levelEndPosition, which hands over to the end scroll. Opening the menu or a splash screen swaps
 * the input action map and stops walking.
 */
using System;
using System.Collections.Generic;
using VeldeFen;
using VeldeFen.GolfClubWasteland;

using FMOD.Studio;
using FMODUnity;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.InputSystem;
using Debug = UnityEngine.Debug;
using Input = UnityEngine.Input;
using com.veldefen.input;

public class EndSceneController : MonoBehaviour, InputInterface {
    private const string ENDING_MUSIC = "event:/Ending/Sara";

    private const float CAMERA_Z = -25f;

    [SerializeField] private Transform lowerLeftCornerLimit;
    [SerializeField] private GameObject initialBallPosition;
    [SerializeField] private GameObject levelEndPosition;
    [SerializeField] private GameObject zoomOutStartPosition;
    [SerializeField] private WalkingZone walkingZone;
    [SerializeField] private EdgeCollider2D colliderPath;
    [SerializeField] private List<BoxCollider2D> forbidenZones;
    [SerializeField] private bool forceTouchControls;

    private CameraController cameraController;
    ZuckoEndGameController player;
    Camera mainCamera;
    KidInForest boy;
    RabbitController rabbit;

    private EndScrollController endScrollController;
    
    enum GameState {
        IDLE,
        MOVING,
        LEVEL_ENDED,
        BLOCKED,
        LEVEL_FINAL,
        LEVEL_FINAL_IDLE
    }

    private GameState state;
    private bool ignoreClicks;
    IMenuInput menu;
    private PlayerInput playerInput;
    private float directionInput;
    
    
    private EventInstance instance;
    
    /// <summary>
    /// Each lookup takes the first object found of its type. The player is snapped onto the path at
    /// once, and state starts BLOCKED so input is ignored until StartLevel completes.
    /// </summary>
    void Awake() {
        cameraController = FindObjectOfType<CameraController>();
        player = FindObjectOfType<ZuckoEndGameController>();
        mainCamera = cameraController.GetComponent<Camera>();
        boy = FindObjectOfType<KidInForest>();
        rabbit = FindObjectOfType<RabbitController>();
        endScrollController = GetComponent<EndScrollController>();
        
        player.transform.position = GetPathPosition(initialBallPosition.transform.position);

        state = GameState.BLOCKED;
        menu = FindObjectOfType<InGameGui>();

        TryGetComponent<PlayerInput>(out playerInput);
        
        InGameGui.MenuSwitch += MenuSwitch;
        StorySplashScreen.SplashShown += SwitchInput;
    }

    private void Start() {
        cameraController.InitializeStartingPositionEnd(player.gameObject.transform.position, CAMERA_Z);
    }

    /// <summary>
    /// Static events are unsubscribed so they stop reaching this destroyed object.
    /// </summary>
    void OnDestroy() {
        InGameGui.MenuSwitch -= MenuSwitch;
        StorySplashScreen.SplashShown -= SwitchInput;
        instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
    
    /// <summary>
    /// Opening the menu freezes scaled time, which also halts LateUpdate's following.
    /// </summary>
    void MenuSwitch(bool opened) {
        Time.timeScale = opened ? 0 : 1;
        SwitchInput(opened);
    }

    /// <summary>
    /// UI input selects the "UI" map and disables HUD input; otherwise "EndLevel" is selected and
    /// input is re-enabled.
    /// </summary>
    void SwitchInput(bool uiInput) {
        playerInput.currentActionMap = playerInput.actions.FindActionMap(uiInput ? "UI" : "EndLevel");
        PlatformInputManager.SetCorrectControlSchemeForPlayer();
        InputEnabledHUD(!uiInput);
    }

    void Update() {
        HandleStandaloneInput();
    }

    private void HandleTouchInput() {
        if (UnityEngine.Input.touchCount > 0) {
            Touch tfirst = UnityEngine.Input.GetTouch(0);
            if (tfirst.phase == UnityEngine.TouchPhase.Began) {
                HandleClickOnPosition(UnityEngine.Input.GetTouch(0).position);
            }
        }
    }

    /// <summary>
    /// While the axis is held, the goal is set every frame one axis value ahead of the player. For
    /// example, -1 puts it one unit left, so walking continues until release.
    /// </summary>
    private void HandleStandaloneInput() {
        if (Mouse.current?.leftButton.wasPressedThisFrame ?? false) {
            HandleClickOnPosition(Mouse.current.position.ReadValue());
        }

        if (state == GameState.MOVING || state == GameState.IDLE) {
            if (Mathf.Abs(directionInput) > 0) {
                MoveToPosition(player.GetPosition() + new Vector3(directionInput, 0));
            }
        }
    }
    
    void HandleClickOnPosition(Vector2 position) {
        // Depth is the camera's distance to z = 0, so the click lands on that plane; with the
        // camera at z -25 it is 25.
        Vector2 worldNearest = mainCamera.ScreenToWorldPoint(new Vector3(position.x, position.y, -mainCamera.transform.position.z));
        MoveToPosition(worldNearest);
    }

    /// <summary>
    /// Release stops a walk in progress and zeroes the axis, so HandleStandaloneInput stops pushing
    /// the goal.
    /// </summary>
    [UsedImplicitly]
    public void MoveCharacter(InputAction.CallbackContext context) {
        if (context.performed) {
            directionInput = context.ReadValue<float>();
        } else if (context.canceled) {
            if (state == GameState.MOVING) {
                player.FinishedEndWalking();
            }

            directionInput = 0f;
        }
    }
    
    [UsedImplicitly]
    public void Pause(InputAction.CallbackContext context) {
        if (context.ReadValueAsButton() && context.performed && !menu.IsInMenu && menu.IsPauseAvailable) {
            menu?.ShowMenu();
        }
    }

    [UsedImplicitly]
    public void Confirm(InputAction.CallbackContext context) {
        // Exceptions from the menu are logged rather than thrown back into the input system.
        try {
            if (context.ReadValueAsButton() && context.performed) {
                menu?.Confirm();
            }
        } catch (Exception e) {
            Debug.LogError(e.StackTrace);
        }
    }

    [UsedImplicitly]
    public void Select(InputAction.CallbackContext context) {
        if (context.performed) {
            menu?.Select(context.ReadValue<Vector2>());
        } else if (context.phase == InputActionPhase.Canceled) {
            menu?.SelectCancel();
        }
    }

    [UsedImplicitly]
    public void SecondarySelect(InputAction.CallbackContext context) {
        if (context.performed) {
            menu?.SecondarySelect(Mathf.FloorToInt(context.ReadValue<float>()));
        }
    }

    [UsedImplicitly]
    public void Cancel(InputAction.CallbackContext context) {
        if (context.ReadValueAsButton() && context.performed) {
            menu?.Cancel();
        }
    }

    internal void ResetLevel(bool isShort) {
        player.transform.position = initialBallPosition.transform.position;
        player.ResetState();
        cameraController.ResetCameraState();
        cameraController.CinematicShowAt(player.GetPosition(), GetCameraOffset());
        boy.ResetState();
        rabbit.ResetState();
    }

    private void LateUpdate() {
        if (Time.timeScale < 1f) {
            return;
        }
        if (state == GameState.MOVING || state == GameState.LEVEL_FINAL) {
            // While walking, the player is re-snapped to path height each frame with forbidden
            // zones ignored, so it can walk through them; only targets are pushed out of zones.
            player.transform.position = GetPathPosition(player.GetPosition(), true);
            cameraController.CinematicShowAt(player.GetPosition(), GetCameraOffset());
        }

        // Crossing zoomOutStartPosition commits to the ending: clicks lock and the goal moves one
        // unit past levelEndPosition. Music, the finish report, pause removal and score writing
        // happen once, since state leaves MOVING.
        if (state == GameState.MOVING && player.GetPosition().x > zoomOutStartPosition.transform.position.x) {
            ignoreClicks = true;
            player.UpdateGoalPosition(GetPathPosition(levelEndPosition.transform.position + Vector3.right));
            state = GameState.LEVEL_FINAL;

            PlayEndingSound();
            AnayliticManager.ReportGameFinished((int) Time.time);
            InGameGui.instance.DisablePause();
            GameManager.instance.TryToWriteScore(1, true);
        }

        // Only after the final walk has stopped beyond levelEndPosition does the boy return, and
        // the end scroll starts when he has.
        if (state== GameState.LEVEL_FINAL_IDLE && player.GetPosition().x > levelEndPosition.transform.position.x) {
            state = GameState.LEVEL_ENDED;
            boy.GoBackToPlayer(() => endScrollController.StartEndGameSequence());
        }
    }

    /// <summary>
    /// Left of zoomOutStartPosition the depth is fixed at -25. Beyond it, t is the fraction of the
    /// way to levelEndPosition, depth becomes -25 - 12t and the vertical ratio 1/3 - 0.15t, with t
    /// unclamped. Example: start x 100, end x 140, player x 120: t 0.5, depth -31, ratio about
    /// 0.258.
    /// </summary>
    private float GetCameraOffset() {
        if (player.GetPosition().x < zoomOutStartPosition.transform.position.x) {
            return CAMERA_Z;
        }

        float distance = levelEndPosition.transform.position.x - zoomOutStartPosition.transform.position.x;
        float currentDistance = player.GetPosition().x - zoomOutStartPosition.transform.position.x;
        walkingZone.SetVerticalCameraRatio((1f / 3f) - 0.15f * (currentDistance / distance));
        return CAMERA_Z - 12 * (currentDistance / distance);
    }

    /// <summary>
    /// Ignored while clicks are locked, outside IDLE and MOVING, or for targets left of
    /// lowerLeftCornerLimit. The first accepted target starts a walk with PlayerMovingFinished as
    /// callback; later ones only move the goal.
    /// </summary>
    void MoveToPosition(Vector2 worldNearest) {
        if (ignoreClicks || (state != GameState.IDLE && state != GameState.MOVING)) {
            return;
        }
        Vector2 worldClickPosition = GetPathPosition(worldNearest);
        if (worldClickPosition.x < lowerLeftCornerLimit.position.x) {
            return; //ignore
        }

        if (state != GameState.MOVING) {
            state = GameState.MOVING;
            player.MoveZuckoTo(worldClickPosition, PlayerMovingFinished);
        } else {
            player.UpdateGoalPosition(worldClickPosition);
        }
    }

    private void PlayerMovingFinished() {
        state = (state == GameState.LEVEL_FINAL) ? GameState.LEVEL_FINAL_IDLE : GameState.IDLE;
    }

    /// <summary>
    /// A target strictly inside a zone's horizontal span is pushed to the nearer edge, with ties
    /// going right, and only the first matching zone is used. Example: centre 10, width 4: x 9
    /// becomes 8, x 10 becomes 12. Height comes from the first segment with p1.x &lt;= x &lt; p2.x
    /// by linear interpolation, e.g. (0,0)-(10,5) at x 4 gives y 2. If no segment matches, (0,0) is
    /// returned.
    /// </summary>
    public Vector3 GetPathPosition(Vector2 worldClickPosition, bool ignoreForbidenZones = false) {
        Vector2 result = Vector2.zero;
        float clickedX = worldClickPosition.x;

        if (!ignoreForbidenZones) {
            foreach (var zone in forbidenZones) {
                float forbidenPosition = zone.transform.position.x + zone.offset.x;
                if (clickedX > forbidenPosition - zone.size.x / 2 && clickedX < forbidenPosition + zone.size.x / 2) {
                    if (clickedX < forbidenPosition) {
                        clickedX = forbidenPosition - zone.size.x / 2;
                    }
                    else {
                        clickedX = forbidenPosition + zone.size.x / 2;
                    }
                    break;
                }
            }
        }
        for (int i = 0; i < colliderPath.points.Length - 1; i++) {
            Vector2 p1 = colliderPath.transform.TransformPoint(colliderPath.points[i]);
            Vector2 p2 = colliderPath.transform.TransformPoint(colliderPath.points[i + 1]);
            if (p1.x <= clickedX && p2.x > clickedX) {
                float y = p1.y + (clickedX - p1.x) * (p2.y - p1.y) / (p2.x - p1.x);
                result = new Vector2(clickedX, y);
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Input stays BLOCKED until the camera's menu transition completes; menuSwitchFinished runs
    /// before state becomes IDLE and finished runs after. The radio call happens at once, not on
    /// completion.
    /// </summary>
    public void StartLevel(Action<float> menuCameraOffset, Action menuSwitchFinished, Action finished) {
        cameraController.MenuSwitchCamera(menuCameraOffset, () => {
            menuSwitchFinished.Invoke();
            state = GameState.IDLE;
            finished.Invoke();
        });
        Radio.instance.SignalLost();
    }
    
    /// <summary>
    /// Disabling stops any walk. Re-enabling resumes the final walk if it had stopped in
    /// LEVEL_FINAL_IDLE; clearing ignoreClicks in final states still lets no click through, since
    /// MoveToPosition also checks state.
    /// </summary>
    public void InputEnabledHUD(bool enabled) {
        ignoreClicks = !enabled;
        if (!enabled) {
            player.FinishedEndWalking();
        } else {
            if (state == GameState.LEVEL_FINAL_IDLE)
            {
                state = GameState.LEVEL_FINAL;
                player.MoveZuckoTo(GetPathPosition(levelEndPosition.transform.position + Vector3.right),
                    PlayerMovingFinished);
            }
        }
    }

    public bool IsFinal() {
        return state == GameState.LEVEL_FINAL || state == GameState.LEVEL_FINAL_IDLE;
    }
    
    private void PlayEndingSound() {
        instance = RuntimeManager.CreateInstance(ENDING_MUSIC);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));         
        instance.start();
        instance.release();
    }
}
