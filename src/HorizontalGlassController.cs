/*
 * Drives a horizontal breakable window. The ball breaks it by moving up or down through it, and
 * the player breaks it by standing in the zone or rising into it from below. It also acts as a
 * control object: when the ball touches the solid glass collider, ExecuteControl walks the player
 * to the ball. The walk's callback then breaks the glass downward, starts the jet pack drop and
 * resumes the ball. ContinueBallMotion clamps the ball between the two limit transforms before
 * resuming it and calling ControlFinished; ResetState clears both flags.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;

public class HorizontalGlassController : ControlObjectResume
{

    public SkeletonAnimation skeletonAnimation;

    [SpineAnimation] public string wholeAnimationName;
    [SpineAnimation] public string breakUpAnimationName;
    [SpineAnimation] public string breakDownAnimationName;

    [SerializeField] private Collider2D glassCollider;

    [SerializeField] private Collider2D topZuckoBreakZone;

    [SerializeField] private Transform leftLimitPosition;
    [SerializeField] private Transform rightLimitPosition;

    private Spine.AnimationState spineAnimationState;
    private TheBall ball;
    private ZuckoController player;
    private bool broken;

    /// <summary>
    /// Set while ExecuteControl sends the player to the ball; it stops the standing check in Update
    /// from breaking the glass early.
    /// </summary>
    private bool zuckoComing;

    private const string WINDOW_SHATTER = "event:/AdditionalSounds/Golfer_Ball_Hit_Window_Breaks_02";
    private const string WINDOW_HIT_BOUNCE = "event:/AdditionalSounds/Golfer_Ball_Hit_Window_No_Break";

    // Start is called before the first frame update
    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        spineAnimationState.SetAnimation(0, wholeAnimationName, true);
        ball = FindObjectOfType<TheBall>();
        player = FindObjectOfType<ZuckoController>();
        glassCollider.enabled = false;
    }

    private void Update()
    {

        if (broken)
        {
            return;
        }

        // A player whose position is in the zone breaks the glass downward; this is skipped while
        // zuckoComing so the walk-over sequence is not cut short.
        if (!zuckoComing && topZuckoBreakZone.OverlapPoint(player.GetPosition()))
        {
            BreakGLass(true);
            return;
        }

        // The head check covers the player rising from below, which breaks the glass upward. If
        // that happens during the walk-over, the flight is stopped and the ball resumes here.
        if (topZuckoBreakZone.OverlapPoint(player.getHeadPosition()))
        {
            BreakGLass(false);

            if (zuckoComing)
            {
                player.StopInFlihgt();
                ContinueBallMotion();
            }
        }
    }

    public override void ResetState()
    {
        spineAnimationState.SetAnimation(0, wholeAnimationName, true);
        broken = false;
        zuckoComing = false;
        glassCollider.enabled = false;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (broken)
        {
            return;
        }

        if (!other.tag.Equals("Ball"))
        {
            return;
        }

        VeldeFen.Debug.Log.D(ball.GetVelocity());
        // Vertical speed decides the outcome. Rising faster than 5 breaks the glass upward and
        // passes 0.9 to SlowDownBallWithRandom. Falling faster than -5 breaks it downward with
        // 0.15. Slower hits make the glass solid.
        if (ball.GetVelocity().y > 5.0f)
        {
            ball.SlowDownBallWithRandom(0.9f);
            BreakGLass(false);
        }
        else if (ball.GetVelocity().y < -5.0f)
        {
            ball.SlowDownBallWithRandom(0.15f);
            BreakGLass(true);
        }
        else
        {
            glassCollider.enabled = true;
            PlayWindowNoBreak();
        }
    }


    private void BreakGLass(bool down)
    {
        glassCollider.enabled = false;
        spineAnimationState.SetAnimation(0, down ? breakDownAnimationName : breakUpAnimationName, false);
        broken = true;
        PlayWindowBreak();
    }

    private void PlayWindowBreak()
    {
        var evt = FMODUnity.RuntimeManager.CreateInstance(WINDOW_SHATTER);
        evt.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
        evt.start();
        evt.release();
    }

    private void PlayWindowNoBreak()
    {
        var evt = FMODUnity.RuntimeManager.CreateInstance(WINDOW_HIT_BOUNCE);
        evt.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
        evt.start();
        evt.release();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag.Equals("Ball"))
        {
            glassCollider.enabled = false;
        }
    }


    public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition)
    {
        // The solid collider is enabled only after a slow hit, so this triggers only when the ball
        // touches intact glass it could not break.
        return ballCollider.IsTouching(glassCollider);
    }

    public override void ExecuteControl(TheBall ball)
    {
        zuckoComing = true;
        player.MoveZuckoTo(ball.transform.position, null, () =>
        {
            BreakGLass(true);
            player.StartJetPackWithDrop();
            ContinueBallMotion();
        }, false);
    }

    private void ContinueBallMotion()
    {
        var newBallPosition = ball.transform.position;
        // With limits at x = -3 and 4, a ball at x = 6 is moved to the right limit's full
        // position, including its y, not just its x.
        if (newBallPosition.x > rightLimitPosition.position.x)
        {
            newBallPosition = rightLimitPosition.position;
        }
        else if (newBallPosition.x < leftLimitPosition.position.x)
        {
            newBallPosition = leftLimitPosition.position;
        }

        ball.ContinueMotionFrom(newBallPosition);
        ControlFinished();
    }

}
