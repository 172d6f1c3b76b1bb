/*
 * Pipe that swallows the ball and releases it at an exit point. On trigger, ExecuteControl hides
 * the ball, turns off its trail, starts the entry and rolling sounds and pans the camera to the
 * exit over transferTime. The camera's completion callback calls ExitPipe, which restarts the ball
 * from the exit with an optional exit velocity, shows it and runs the resume callback. If enabled,
 * the ball's speed on entering the trigger scales the exit velocity.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class PipeControlPair : ControlObjectResume
{
    [SerializeField]
    private float transferTime = 0.4f * 6;
    [SerializeField]
    private Transform exitPoint;
    [SerializeField]
    private Collider2D triggerCollider;
    [SerializeField]
    private Vector2 exitVeclocity;
    [SerializeField]
    private bool useEntryVelocity;
    [SerializeField]
    private TheBall ball;
    private CameraController cameraController;
    private Coroutine soundCoroutine;
    private float entryVelocity;

    private FMOD.Studio.EventInstance loopInstance;
    private const string ENTER_PIPE = "event:/AdditionalSounds/Golfer_Ball_Enters_Pipe";
    private const string ROLL_IN_PIPE = "event:/AdditionalSounds/Golfer_Ball_Rolls_Through_Pipe";

    private void OnValidate()
    {
        // Editor-only warning; it does not block play.
        if (ball == null && useEntryVelocity)
        {
            Debug.LogWarning("Missing ball reference, which is required when entryVelocity is used");
        }
    }

    void Start()
    {
        cameraController = FindObjectOfType<CameraController>();

        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void MenuSwitch(bool paused)
    {
        loopInstance.setPaused(paused);
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
        loopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (useEntryVelocity && other.tag.Equals("Ball"))
        {
            // Sampled as the ball enters the trigger, before ExecuteControl hides it.
            entryVelocity = ball.GetVelocityMagnitude();
        }
    }

    public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition)
    {
        return triggerCollider.IsTouching(ballCollider);
    }

    public override void ExecuteControl(TheBall ball)
    {
        // The passed ball replaces the serialized reference for the rest of the transfer.
        this.ball = ball;
        ball.HideBall();
        ball.EnableTrail(false);

        soundCoroutine = StartCoroutine(PlayBallInPipe());

        // ExitPipe runs when the camera pan completes, so the pan's duration is the transfer time.
        cameraController.GoToCenterCinematicView(exitPoint.position, cameraController.transform.position.z, transferTime, ExitPipe, 0.5f);
    }

    void ExitPipe()
    {
        ball.ClearTrail();
        ball.EnableTrail(true);

        // The ball is placed at the exit before its velocity is set.
        ball.ContinueMotionFrom(exitPoint.position);

        SetBallExitVelocity();

        ball.ShowBall();
        ControlFinished();

        loopInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        // If the exit comes within 1.2 seconds, stopping the coroutine keeps the rolling loop from
        // starting after the ball is out.
        StopCoroutine(soundCoroutine);
    }

    private void SetBallExitVelocity()
    {
        Debug.Log($"Entry Velocity = {entryVelocity}");

        // A zero exit velocity leaves the ball with whatever motion ContinueMotionFrom gave it.
        if (exitVeclocity != Vector2.zero)
        {
            if (useEntryVelocity)
            {
                // Entry speed is clamped to 1..12 as a multiplier: exitVeclocity (0, 2) with entry
                // speed 20 gives (0, 24), with 0.3 gives (0, 2).
                ball.SetVelocity(exitVeclocity * Mathf.Clamp(entryVelocity, 1f, 12f));
            }
            else
            {
                ball.SetVelocity(exitVeclocity);
            }
        }
    }

    private IEnumerator PlayBallInPipe()
    {
        PlaySound(ENTER_PIPE);
        yield return new WaitForSeconds(1.2f);
        loopInstance = PlaySound(ROLL_IN_PIPE);
    }

    private FMOD.Studio.EventInstance PlaySound(string eventName)
    {
        FMOD.Studio.EventInstance instance = RuntimeManager.CreateInstance(eventName);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        instance.start();
        instance.release();
        // The returned handle stays usable after release, so the loop can be paused and stopped
        // while it plays.
        return instance;
    }
}
