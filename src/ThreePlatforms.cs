/*
 * Lowers a first platform carrying the ball and zucko while raising a second, once per trigger
 * until ResetState. ExecuteControl walks zucko to the ball, makes the camera cancelable and pans
 * ahead to where the ball will land after the drop. Once zucko arrives, the riders are reparented
 * to the first platform and both platforms move together for movePlatformTime seconds. The parents
 * are then restored and ControlFinished runs. A moving sound plays during the motion and pauses
 * with the menu through InGameGui.MenuSwitch.
 */
using System.Collections;
using UnityEngine;
using VeldeFen.Debug;
using FMODUnity;

public class ThreePlatforms : ControlObjectFinished
{
    private const string PLATFORMS_MOVING_EVENT = "event:/Props/Moving_Platforms";

    [SerializeField] private GameObject FirstPlatform;
    [SerializeField] private GameObject SecondPlatform;
    [SerializeField] private Transform FirstPlatformBotPos;
    [SerializeField] private Transform SecondPlatformTopPos;
    [SerializeField] private GameObject ThirdPlatform;

    [SerializeField] private Collider2D triggerCollider;

    private readonly float movePlatformTime = 2f;

    private bool platformTriggered;
    private TheBall ball;
    private Transform originalParentZucko;
    private Transform originalParentBall;
    private CameraController cameraController;

    private Vector3 initialPositionFirst;
    private Vector3 initialPositionSecond;

    FMOD.Studio.EventInstance instance;

    protected void Start()
    {
        ball = FindObjectOfType<TheBall>();
        cameraController = FindObjectOfType<CameraController>();
        // These positions are captured once so ResetState can put both moving platforms back.
        initialPositionFirst = FirstPlatform.transform.position;
        initialPositionSecond = SecondPlatform.transform.position;

        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void MenuSwitch(bool paused)
    {
        instance.setPaused(paused);
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
        instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public override void ResetState()
    {
        // Clearing the latch lets IsControlObjectTriggered fire again after a reset.
        platformTriggered = false;
        FirstPlatform.transform.position = initialPositionFirst;
        SecondPlatform.transform.position = initialPositionSecond;
    }

    public override bool IsControlObjectTriggered(Collider2D col)
    {
        if (triggerCollider.IsTouching(col) && !platformTriggered)
        {
            platformTriggered = true;
            return true;
        }
        return false;
    }

    public override void ExecuteControl()
    {
        zucko.MoveToBall(ball.transform.position, null, () =>
        {
            StartCoroutine(_executeControl());

        });

        cameraController.SetStateCancelable();

        // The camera target is the ball's position shifted down by the first platform's vertical
        // travel, so the camera looks where the ball ends up.
        StartCoroutine(cameraController.
            MoveCameraSmooth(cameraController.GetBestCameraPositionNextBallPos(ball.transform.position - Vector3.up * (FirstPlatform.transform.position - FirstPlatformBotPos.position).y), 5f, null, 0.2f));
    }

    private IEnumerator _executeControl()
    {
        originalParentBall = ball.transform.parent;
        originalParentZucko = zucko.transform.parent;
        ball.transform.SetParent(FirstPlatform.transform, true);
        zucko.transform.SetParent(FirstPlatform.transform, true);

        PlayMoving();
        // The first platform's move is not awaited; both moves take movePlatformTime, so waiting
        // on the second covers both.
        StartCoroutine(movePlatform(FirstPlatform, FirstPlatformBotPos.position, movePlatformTime));
        yield return StartCoroutine(movePlatform(SecondPlatform, SecondPlatformTopPos.position, movePlatformTime));

        // Restoring parents with worldPositionStays true leaves the riders where the platform
        // dropped them.
        ball.transform.SetParent(originalParentBall, true);
        zucko.transform.SetParent(originalParentZucko, true);
        
        ControlFinished();
    }

    private IEnumerator movePlatform(GameObject platform, Vector3 position, float time)
    {
        Log.D("WTF");

        float startTime = Time.time;
        var t = (Time.time - startTime) / time;

        var startingPos = platform.transform.position;

        while (t < 1)
        {
            // t goes from 0 to 1 over the given time; for example, with a time of 2, t is 0.25
            // after 0.5 s, a quarter of the way.
            platform.transform.position = Vector3.Lerp(startingPos, position, t);

            yield return null;
            t = (Time.time - startTime) / time;
        }

        platform.transform.position = position;
    }

    private void PlayMoving()
    {
        instance = RuntimeManager.CreateInstance(PLATFORMS_MOVING_EVENT);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        instance.start();
        instance.release();
    }
}
