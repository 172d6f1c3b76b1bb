/*
 * Makes an instant hazard that snaps at the golf ball. When the ball is shot within 8 units to her
 * left, a coroutine waits 0.07 s. If the ball's predicted x passes her, she plays the eating
 * animation at 3x. LateUpdate follows that entry's AnimationTime through START_EAT, OPENING, OPEN
 * and CLOSING. It enables the trigger collider and grows it along offsetAnimationCurve while the
 * mouth opens. ExecuteHazard marks the ball eaten and closes the mouth; during CLOSING the ball is
 * drawn to eatPosition and hidden. When the animation completes, EatingFinished shows the ball,
 * restarts the ambient sound and returns to IDLE.
 */
using VeldeFen.GolfClubWasteland.Gameplay;
using VeldeFen.GolfClubWasteland.Gameplay.AchievementImplementation;
using FMOD.Studio;
using FMODUnity;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class UrsulaController : InstantHazard
{
    private const string URSULA_EVENT = "event:/Animals/Ursula_Ambient_Loop";
    /// <summary>
    /// This FMOD parameter is set to 0 for the ambient loop and 1 by PlayEat when she bites.
    /// </summary>
    private const string PARAM = "Ursula Sleeps and Slurps";

    /// <summary>
    /// A single static WaitForSeconds is reused for every shot.
    /// </summary>
    private static readonly WaitForSeconds _REACT_DELAY = new WaitForSeconds(0.07f);

    [SerializeField]
    public SkeletonAnimation skeletonAnimation;

    [SerializeField, SpineAnimation] public string idleAnimationName;
    [SerializeField, SpineAnimation] public string eatingAnimationName;

    [SerializeField]
    private AnimationCurve offsetAnimationCurve;

    [SerializeField]
    private BoxCollider2D eatenTriggerCollider;

    [SerializeField]
    private Vector2 endOffset;
    [SerializeField]
    private Vector2 endSize;

    [SerializeField]
    private Transform eatPosition;

    private Spine.AnimationState spineAnimationState;
    /// <summary>
    /// Non-null only from the start of an eat until its Complete, so LateUpdate returns early in
    /// IDLE.
    /// </summary>
    private TrackEntry eatTrackEntry;

    private UrsulaState state;
    private Vector2 initialSize;
    private Vector2 initialOffset;

    private TheBall ball;
    private bool ballEaten;
    private float eatStartTime;
    private Vector3 eatStartPosition;

    private EventInstance instance;

    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        spineAnimationState.SetAnimation(0, idleAnimationName, true);
        ball = FindObjectOfType<TheBall>();
        ball.onShotCallback += BallShot;
        eatenTriggerCollider.enabled = false;
        PlayLoop();
        state = UrsulaState.IDLE;
        initialSize = eatenTriggerCollider.size;
        initialOffset = eatenTriggerCollider.offset;
        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void MenuSwitch(bool paused)
    {
        instance.setPaused(paused);
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
        instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    private void LateUpdate()
    {
        if (eatTrackEntry == null) return;
        switch (state)
        {
            case UrsulaState.START_EAT:
                // Times are in animation seconds. Past 0.3 the trigger is enabled at its initial
                // offset and size.
                if (eatTrackEntry.AnimationTime > 0.3f)
                {
                    state = UrsulaState.OPENING;
                    eatenTriggerCollider.enabled = true;
                    eatenTriggerCollider.offset = initialOffset;
                    eatenTriggerCollider.size = initialSize;
                }
                break;
            case UrsulaState.OPENING:
                if (eatTrackEntry.AnimationTime > 0.8f)
                {
                    // Slowing the animation to 0.2x holds the mouth open longer.
                    eatTrackEntry.TimeScale = 0.2f;
                    state = UrsulaState.OPEN;
                }
                // Maps AnimationTime 0.3–0.95 onto 0–1 for the curve; for example, 0.625 gives
                // 0.5. The curve value blends the offset and size from their initial values toward
                // the end values.
                float offsetPercentage = (eatTrackEntry.AnimationTime - 0.3f) / 0.65f;
                eatenTriggerCollider.offset = initialOffset + offsetAnimationCurve.Evaluate(offsetPercentage) * (endOffset - initialOffset);
                eatenTriggerCollider.size = initialSize + offsetAnimationCurve.Evaluate(offsetPercentage) * (endSize - initialSize);
                break;
            case UrsulaState.OPEN:
                // The mouth closes early if the animation passes 0.95, the ball is past her x, the
                // ball is falling lower than 0.75 above her, or the ball is moving left.
                if (eatTrackEntry.AnimationTime > 0.95f || ball.transform.position.x > transform.position.x
                    || (ball.GetVelocity().y < 0 && ball.transform.position.y < transform.position.y + 0.75f)
                    || ball.GetVelocity().x < 0)
                {
                    FastCloseMouth();
                }
                // The same mapping keeps the collider following the animation while the mouth is
                // open.
                float percentage = (eatTrackEntry.AnimationTime - 0.3f) / 0.65f;
                eatenTriggerCollider.offset = initialOffset + offsetAnimationCurve.Evaluate(percentage) * (endOffset - initialOffset);
                eatenTriggerCollider.size = initialSize + offsetAnimationCurve.Evaluate(percentage) * (endSize - initialSize);
                break;
            case UrsulaState.CLOSING:
                if (ballEaten && eatTrackEntry.AnimationTime > 1f)
                {
                    ball.HideBall();
                    ball.StopMoving();
                }
                else if (ballEaten)
                {
                    // The ball moves in a straight line from where it was caught to eatPosition.
                    // For example, if it was caught at time 0.6, then at 0.8 it is (0.8 − 0.6) /
                    // (1 − 0.6) = half way.
                    ball.transform.position = eatStartPosition + (eatPosition.position - eatStartPosition) * (eatTrackEntry.AnimationTime - eatStartTime) / (1f - eatStartTime);
                }
                if (ballEaten && eatTrackEntry.AnimationTime > 1.05f)
                {
                    // Sets the rest of the animation to 2.5x, half the speed set by
                    // FastCloseMouth.
                    eatTrackEntry.TimeScale = 2.5f;
                }
                break;
            case UrsulaState.IDLE:
                break;
            default:
                break;
        }
    }

    private void BallShot()
    {
        if (IsInReachOfUrsula())
        {
            StartCoroutine(CheckIfUrsulaShouldReact());
        }
    }

    private IEnumerator CheckIfUrsulaShouldReact()
    {
        yield return _REACT_DELAY;
        if (ShouldUrsulaReactOnShot())
        {
            state = UrsulaState.START_EAT;
            eatTrackEntry = spineAnimationState.SetAnimation(0, eatingAnimationName, false);
            spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
            eatTrackEntry.Complete += EatingFinished;
            eatTrackEntry.TimeScale = 3f;
            VeldeFen.Debug.Log.D(transform.position.x - ball.transform.position.x);
        }
    }

    private bool IsInReachOfUrsula()
    {
        Vector3 ballPosition = ball.transform.position;
        Vector3 ursulaPosition = transform.position;
        // Both bounds are strict: the ball's x must lie between 8 units left of her and her own x.
        return ballPosition.x < ursulaPosition.x && ballPosition.x > ursulaPosition.x - 8;
    }

    private bool ShouldUrsulaReactOnShot()
    {
        Vector2 velocity = ball.GetVelocity();
        if (velocity.x < 0) 
            return false;
        Vector3 ballPosition = ball.transform.position;
        Vector3 ursulaPosition = transform.position;
        // Predicted x = ball x + vx·vy/5. For a ball 6 units left with velocity (4, 5), the shift
        // is 4, which stops short of x − 0.5, so she does not react. With (5, 6) the shift is 6
        // and she does.
        Vector3 predictedBallPosition = ballPosition + Vector3.right * (velocity.x * (velocity.y) / 5f);
        return predictedBallPosition.x > ursulaPosition.x - 0.5f;
    }

    /// <summary>
    /// Raised when the non-looping eat entry completes, and also after a bite that missed.
    /// </summary>
    private void EatingFinished(TrackEntry trackEntry)
    {
        eatTrackEntry = null;
        if (ballEaten)
        {
            HazardFinished();
            ballEaten = false;
            ball.ShowBall();
        }
        // Creates a new ambient instance with the parameter back at 0, replacing the handle.
        PlayLoop();
        state = UrsulaState.IDLE;
    }

    public override void ExecuteHazard()
    {
        ballEaten = true;
        ball.EnableTrail(false);
        // Reads eatTrackEntry, which is set whenever the trigger is enabled, because the trigger
        // turns on only in START_EAT and off in FastCloseMouth.
        eatStartTime = eatTrackEntry.AnimationTime;
        eatStartPosition = ball.transform.position;
        AnimalLover.Feed(AnimalLover.Animal.URSULA);
        FastCloseMouth();
    }

    private void FastCloseMouth()
    {
        PlayEat();
        // Disabling the trigger means the ball cannot be caught again during this close.
        eatTrackEntry.TimeScale = 5f;
        state = UrsulaState.CLOSING;
        eatenTriggerCollider.enabled = false;
    }

    private void PlayLoop()
    {
        instance = RuntimeManager.CreateInstance(URSULA_EVENT);
        instance.setParameterByName(PARAM, 0);
        // The 3D position is set only once, when the sound is created.
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        instance.start();
        instance.release();
    }

    private void PlayEat()
    {
        instance.setParameterByName(PARAM, 1);
    }

    public void SetSoundVolume(float volume)
    {
        // This applies only to the current instance; one created later by PlayLoop does not keep
        // this volume.
        instance.setVolume(volume);
    }

    private enum UrsulaState
    {
        IDLE,
        START_EAT,
        OPENING,
        CLOSING,
        OPEN
    }
}
