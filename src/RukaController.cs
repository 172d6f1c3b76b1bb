/*
 * Swings a hand that carries the ball, zucko and the flag-and-hole together. It triggers only when
 * the ball is inside the floor collider and zucko is not. ExecuteControl then moves the camera,
 * walks zucko to the ball, and starts SwingHand only after zucko arrives. SwingHand reparents all
 * three to the hand, plays four eased rotations of shrinking amplitude, restores the original
 * parents and calls ControlFinished. IsControlObjectTriggered must run first because it captures
 * the ball transform that ExecuteControl uses.
 */
using Commons;
using FMODUnity;
using System.Collections;
using UnityEngine;

public class RukaController : ControlObjectFinished
{
    private const string SWAYS_SOUND = "event:/Props/Hand_Sways_Creaks";

    [SerializeField] private Transform hand;
    [SerializeField] private Transform flagAndHole;
    [SerializeField] private Collider2D floorCollider;

    private TheBall ball;
    private CameraController cameraController;
    private float rotateAngle = 1.3f;
    private const float ANIMATION_TIME = 1;
    // ANIMATION PARAMETERS
    private Transform originalParentBall;
    private Transform originalZuckoParent;
    private Transform originalHoleParent;
    private Transform ballTransform;

    private void Start()
    {
        ball = FindObjectOfType<TheBall>();
        cameraController = FindObjectOfType<CameraController>();
    }

    public override bool IsControlObjectTriggered(Collider2D col)
    {
        // This is cached on every check, even a failing one, because ExecuteControl and SwingHand
        // read it.
        ballTransform = col.transform;
        return floorCollider.OverlapPoint(col.transform.position) && !floorCollider.OverlapPoint(zucko.transform.position);
    }

    public override void ExecuteControl()
    {
        StartCoroutine(cameraController.MoveCameraSmooth(cameraController.GetBestCameraPositionNextBallPos(ball.transform.position), 3f));

        zucko.MoveToBall(ballTransform.position, null, () =>
        {
            StartCoroutine(SwingHand());
        });
    }

    private IEnumerator SwingHand()
    {
        // The angle is reset on each swing because the previous run may have negated it.
        rotateAngle = 1.3f;
        originalParentBall = ballTransform.parent;
        originalZuckoParent = zucko.transform.parent;
        originalHoleParent = flagAndHole.parent;

        zucko.transform.SetParent(hand.transform);
        ball.transform.SetParent(hand.transform);
        flagAndHole.SetParent(hand.transform);

        // The sign sets the swing direction, so the hand swings the other way when the ball lies
        // right of the hole.
        if (ballTransform.position.x > flagAndHole.position.x) rotateAngle *= -1;

        zucko.Balance(null, ANIMATION_TIME);
        PlaySoundEvent(SWAYS_SOUND);
        // Damping takes rotateAngle's sign so each swing shrinks toward zero: with 1.3 and 0.3 the
        // angle goes 0 to 1.3, then to -1.0, then to 0.7, then back to 0.
        float damping = 0.3f * Mathf.Sign(rotateAngle);
        yield return StartCoroutine(RotateHand(0, rotateAngle, 0.6666667f));
        yield return StartCoroutine(RotateHand(rotateAngle, -(rotateAngle - damping), 1));
        yield return StartCoroutine(RotateHand(-(rotateAngle - damping), (rotateAngle - 2 * damping), 1.5f));
        yield return StartCoroutine(RotateHand((rotateAngle - 2 * damping), 0, 1.5f));

        // Parents are restored only after all four rotations finish; stopping the coroutine
        // earlier would leave the riders attached to the hand.
        zucko.transform.SetParent(originalZuckoParent);
        ball.transform.SetParent(originalParentBall);
        flagAndHole.SetParent(originalHoleParent);

        ControlFinished();
    }

    private IEnumerator RotateHand(float startAngle, float angle, float animationTime)
    {
        float startRotation = startAngle;
        float endRotation = angle;
        float zRotation = 0;

        float startTime = Time.time;
        float t = (Time.time - startTime) / animationTime;

        while (t < 1)
        {

            // Eases t through the shared curve; the result is written as local Euler z, so angles
            // are in degrees relative to the hand's parent.
            zRotation = Mathf.Lerp(startRotation, endRotation, CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(t));
            hand.transform.localEulerAngles = new Vector3(0, 0, zRotation);

            yield return null;
            t = (Time.time - startTime) / animationTime;
        }
        yield return null;
    }

    private void PlaySoundEvent(string eventName)
    {
        FMOD.Studio.EventInstance soundEvent = RuntimeManager.CreateInstance(eventName);
        soundEvent.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        soundEvent.start();
        soundEvent.release();
    }
}
