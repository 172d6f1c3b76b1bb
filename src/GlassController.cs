/*
 * Drives a breakable window. It breaks when the player's position enters a break zone, or when the
 * ball crosses its trigger fast enough sideways; slower balls bounce off a solid collider instead.
 * Start caches the Spine animation state, the ball and the player, so Update and the trigger
 * handlers depend on Start having run. The broken flag stops further checks until ResetState
 * restores the whole animation. The glassBroken action is raised on each break, after the
 * animation and sound start.
 */
using Spine.Unity;
using UnityEngine;
using Spine;
using VeldeFen.Debug;

public class GlassController : ResetableGameObject
{

    public SkeletonAnimation skeletonAnimation;

    [SpineAnimation] public string wholeAnimationName;

    [SpineAnimation] public string breakLeftToRightAnimationName;

    [SpineAnimation] public string breakRightToLeftAnimationName;

    [SerializeField] private Collider2D glassCollider;

    [SerializeField] private Collider2D breakZone;

    public bool broken { get; private set; }

    private Spine.AnimationState spineAnimationState;
    private TheBall ball;
    private ZuckoController player;
    private const string WINDOW_SHATTER = "event:/AdditionalSounds/Golfer_Ball_Hit_Window_Breaks_02";
    private const string WINDOW_HIT_BOUNCE = "event:/AdditionalSounds/Golfer_Ball_Hit_Window_No_Break";

    /// <summary>
    /// Invoked from BreakGlass after broken is set, so listeners that read broken see true.
    /// </summary>
    public System.Action glassBroken;

    // Start is called before the first frame update
    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        ball = FindObjectOfType<TheBall>();
        // The solid collider stays off so the ball passes through the trigger unless it arrives
        // too slowly to break the glass.
        glassCollider.enabled = false;
        player = FindObjectOfType<ZuckoController>();
    }

    private void Update()
    {
        if (broken)
        {
            return;
        }

        if (breakZone.OverlapPoint(player.GetPosition()))
        {
            // The break direction comes from the player's side of the glass: a player left of the
            // glass's x breaks it left to right.
            BreakGlass(player.GetPosition().x < transform.position.x);
        }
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

        Log.D(ball.GetVelocity());
        // Only horizontal speed counts. At x = 6 the glass breaks left to right and at x = -6
        // right to left. Anything from -5 to 5 inclusive makes the glass solid so the ball
        // bounces.
        if (ball.GetVelocity().x > 5.0f)
        {
            BreakGlass(true);
        }
        else if (ball.GetVelocity().x < -5.0f)
        {
            BreakGlass(false);
        }
        else
        {
            glassCollider.enabled = true;
            PlayWindowNoBreak();
        }
    }


    private void BreakGlass(bool leftToRight)
    {
        spineAnimationState.SetAnimation(0, leftToRight ? breakLeftToRightAnimationName : breakRightToLeftAnimationName, false);
        glassCollider.enabled = false;
        broken = true;
        PlayWindowBreak();

        if (glassBroken != null)
        {
            glassBroken();
        }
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
            // Turning the solid collider off when the ball leaves means its next entry is judged
            // by speed again.
            glassCollider.enabled = false;
        }
    }

    public override void ResetState()
    {
        spineAnimationState.SetAnimation(0, wholeAnimationName, true);
        broken = false;
        glassCollider.enabled = false;
    }
}
