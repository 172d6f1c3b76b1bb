/*
 * Elevator that carries the golfer and ball from a bottom to a top position and sends the empty
 * cabin back. It triggers only when the cabin is at the bottom and the ball lies on its floor; the
 * golfer walks to the drive position, then a coroutine lerps the cabin up while pinning golfer and
 * ball to it and moving the camera. At the top the golfer walks to the ball and control finishes;
 * MoveLiftDown, hooked as the golfer's extra finished-moving action, returns the cabin once the
 * ball is off the floor. A looping sound follows menu pause and stops on reset and destroy.
 */
using System.Collections;
using UnityEngine;

public class LiftController : ControlObjectFinished
{
    private const string ELEVATOR_SOUND = "event:/Props/Elevator_Noise_Loop";

    [SerializeField] private float LiftMoveTime = 3f;

    [SerializeField] private Transform firstPosition;
    [SerializeField] private Transform secondPosition;
    [SerializeField] private Transform cabine;
    [SerializeField] private Collider2D floorCollider;
    [SerializeField] private Transform drivePosition;

    private bool shouldGoBack;

    private CameraController camController;
    private TheBall ball;

    private enum State
    {
        BotPosition,
        TopPosition,
        Moving
    };

    /// <summary>
    /// Any state but BotPosition blocks triggering, so the lift cannot be started while moving or
    /// at the top.
    /// </summary>
    State currentState;
    private FMOD.Studio.EventInstance instance;

    protected void Start()
    {
        ball = FindObjectOfType<TheBall>();
        InitialState();
        camController = Camera.main.GetComponent<CameraController>();

        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void MenuSwitch(bool paused)
    {
        instance.setPaused(paused);
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
        StopSoundLoop();
    }

    void InitialState()
    {
        cabine.position = firstPosition.position;
        currentState = State.BotPosition;

        shouldGoBack = false;
    }

    public override void ResetState()
    {
        // Sound and coroutines stop before the cabin snaps to the bottom, so an interrupted trip
        // cannot keep moving it.
        StopSoundLoop();

        StopAllCoroutines();
        InitialState();
    }

    private IEnumerator MoveElevator(Vector3 position, float moveTime, bool isFull)
    {
        currentState = State.Moving;

        float StartTime = Time.time;
        Vector3 startPos = cabine.position;

        // Offset captured once so the ball rides at the same spot relative to the cabin; a ball
        // 0.5 above it stays 0.5 above all the way.
        Vector3 offset = ball.transform.position - startPos;

        if (isFull)
        {
            // The camera aims where the ball will be when the cabin arrives.
            camController.GoToCinematicView(position + offset, camController.transform.position.z, moveTime);
        }
        PlaySoundLoop();

        while (Time.time - StartTime < moveTime)
        {
            // Fraction of moveTime elapsed; with moveTime 3, after 1.5 seconds the cabin is
            // halfway. The loop ends on the first frame at or past moveTime.
            cabine.position = Vector3.Lerp(startPos, position, (Time.time - StartTime) / moveTime);

            if (isFull)
            {
                // Set every frame, so the golfer stays on the drive spot and the ball follows the
                // cabin by its offset.
                zucko.transform.position = drivePosition.position;
                ball.transform.position = cabine.position + offset;
            }

            yield return null;
        }

        if (isFull)
        {
            zucko.SeFinishTransportation();
            // Each time the golfer finishes moving after this, MoveLiftDown checks whether to send
            // the cabin back.
            zucko.finishedMovingExtra = MoveLiftDown;
            zucko.MoveToBall(ball.transform.position, ControlFinished, null, false, false, false);
            currentState = State.TopPosition;
        }
        else
        {
            currentState = State.BotPosition;
        }

        StopSoundLoop();
        // True only after an upward trip, which enables the return in MoveLiftDown; a downward
        // trip clears it.
        shouldGoBack = isFull;
    }

    public override bool IsControlObjectTriggered(Collider2D col)
    {
        bool isTouching = floorCollider.OverlapPoint(ball.transform.position);
        return currentState == State.BotPosition && isTouching;
    }

    private void MoveLiftDown()
    {
        bool isTouching = floorCollider.OverlapPoint(ball.transform.position);
        // The cabin returns only once the ball is off the floor, so a ball still inside keeps it
        // at the top; unhooking stops further checks.
        if (shouldGoBack && !isTouching)
        {
            StartCoroutine(MoveElevator(firstPosition.position, LiftMoveTime, false));
            shouldGoBack = false;
            zucko.finishedMovingExtra = null;
        }
    }

    public override void ExecuteControl()
    {
        // With no return pending, this starts a ride; otherwise the golfer just walks to the ball.
        if (!shouldGoBack)
        {
            zucko.MoveZuckoTo(drivePosition.position, () =>
            {
                zucko.SetStartTransportation();
                StartCoroutine(MoveElevator(secondPosition.position, LiftMoveTime, true));
            }
            );
        }
        else
        {
            zucko.MoveToBall(ball.transform.position, ControlFinished, null, false, false, false);
        }
    }

    private void PlaySoundLoop()
    {
        // Any earlier loop fades out first so repeated trips do not stack sounds.
        instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        instance = FMODUnity.RuntimeManager.CreateInstance(ELEVATOR_SOUND);
        instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
        instance.start();
        // The handle stays in the field after release so pause and stop can still reach the
        // playing loop.
        instance.release();
    }

    private void StopSoundLoop()
    {
        instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
