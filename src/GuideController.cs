/*
 * Runs the per-level tutorial panels. ShouldLoadGuide picks the panel for the current level index,
 * and ShowGuide hides every panel and shows that one. InitializeGuide subscribes to the ball's
 * shot callback and the camera's move event so the matching task steps complete. Input System add
 * and disconnect changes are forwarded through two static actions, together with GameManager's
 * controller-in-use flag. ShouldLoadGuide must run before ShowGuide, CancelTouch or the task
 * callbacks, since it is what sets currentLevel.
 */
using System;
using System.Collections.Generic;
using com.veldefen.input;
using UnityEngine;
using UnityEngine.InputSystem;
using VeldeFen.GolfClubWasteland;

public class GuideController : MonoBehaviour, IGuide
{
    [SerializeField] private List<InstructionsPanel> instructions;

    /// <summary>
    /// Static, so listeners subscribe without a reference to this object; both actions are raised
    /// from Start when a gamepad is present and from device add or disconnect changes.
    /// </summary>
    public static Action<InputDevice, InputDeviceChange> onDeviceChanged;
    public static Action<bool> onDeviceConnected;

    private TheBall ball;
    private int currentLevel = 0;
    private CameraController camera;

    private void Start()
    {
        Gamepad gamepad = Gamepad.current;
        bool controllerInUse = GameManager.IsControllerInUse;

        if (gamepad != null) //If we have controller, the initial action would be changing tex to controller
        {
            onDeviceChanged?.Invoke(gamepad, InputDeviceChange.Reconnected);
            onDeviceConnected?.Invoke(controllerInUse);
        }
    }

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed guide stops receiving
        // device changes.
        InputSystem.onDeviceChange += InputSystem_onDeviceChange;
    }

    private void InputSystem_onDeviceChange(InputDevice device, InputDeviceChange change)
    {
        bool controllerInUse = GameManager.IsControllerInUse;

        switch (change)
        {
            case InputDeviceChange.Added:
                // New Device.
                onDeviceChanged?.Invoke(device, change);
                onDeviceConnected?.Invoke(controllerInUse);
                break;
            case InputDeviceChange.Disconnected:
                // Device got unplugged.
                onDeviceChanged?.Invoke(device, change);
                onDeviceConnected?.Invoke(controllerInUse);
                break;
            default:
                break;
        }
    }

    public bool ShouldLoadGuide()
    {
        currentLevel = GameManager.instance.GetCurrentLevelIndex();

        // The tutorial setting is checked first, and the count check keeps the index in range:
        // with three panels, level index 3 returns false without indexing the list.
        return GamePrefManager.ShowTutorial() && currentLevel < instructions.Count && !instructions[currentLevel].tutorialFinished;
    }

    public void CompletePressDown()
    {
    }

    public void ShowGuide()
    {
        gameObject.SetActive(true);

        instructions.ForEach(p => { p.gameObject.SetActive(false); });

        // The completion callback deactivates the whole guide once the panel reports its tasks
        // done.
        instructions[currentLevel].ShowTasks(() =>
        {
            gameObject.SetActive(false);
        }, GameManager.IsControllerInUse);

        InitializeGuide();
    }
    
    public void InitializeGuide()
    {
        ball = FindObjectOfType<TheBall>();
        ball.onShotCallback += CompleteAim;

        camera = FindObjectOfType<CameraController>();
        camera.OnCameraInputMooved += CameraMoved;
    }

    private void CompleteAim()
    {
        if (gameObject.activeInHierarchy && !instructions[currentLevel].tutorialFinished)
        {
            if (instructions[currentLevel].GetCurrentTaskID() == InstructionStep.SHOOT_BALL)
            {
                if (!instructions[currentLevel].tutorialFinished)
                {
                    instructions[currentLevel].CompleteCurrentTask();
                }
                // The handler unsubscribes only after the shoot step has been handled, so shots
                // made during earlier steps keep it listening.
                ball.onShotCallback -= CompleteAim;
            }
        }
    }

    private void CameraMoved()
    {
        if (gameObject.activeInHierarchy && !instructions[currentLevel].tutorialFinished)
        {
            if (instructions[currentLevel].GetCurrentTaskID() == InstructionStep.MOVE_CAMERA)
            {
                if (!instructions[currentLevel].tutorialFinished)
                {
                    instructions[currentLevel].CompleteCurrentTask();
                }
                camera.OnCameraInputMooved -= CameraMoved;
            }
        }
    }

    public void CancelTouch()
    {
        instructions[currentLevel].ResetCurrentTask();
    }

    void OnDestroy()
    {
        InputSystem.onDeviceChange -= InputSystem_onDeviceChange;
        // Guards against an empty list, an out-of-range level or a destroyed panel before hiding
        // the current panel.
        if(instructions.Count > 0 && currentLevel < instructions.Count && instructions[currentLevel]!=null)
        {
            instructions[currentLevel].HideTasks();
        }

        if (ball)
        {
            ball.onShotCallback -= CompleteAim;
        }
    }

    public bool IsShotBlocked()
    {
        return false;
    }

    public void HideGuide()
    {
        gameObject.SetActive(false);
    }

    public void ResumeGuide()
    {
        gameObject.SetActive(true);
    }

    public enum InstructionStep
    {
        NONE = 0,
        SHOOT_BALL = 1,
        MOVE_CAMERA = 2,
        ZOOM_CAMERA = 3,
        HAZARD = 4
    }
}
