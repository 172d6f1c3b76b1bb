/*
 * Cow whose tail swats the ball when its position lands in the tail area. ExecuteControl speeds
 * the current animation up fourfold and sets a flag; the next Complete event clears the flag and
 * starts the tail-hit animation at triple speed with idle queued after. When that animation raises
 * its "hit" event, speed drops to normal, the ball is launched randomly from the start position
 * and the resume callback runs. A separate handler plays an ear-flick sound on "EAR" events.
 */
using FMODUnity;
using Spine;
using Spine.Unity;
using UnityEngine;

public class CowTail : ControlObjectResume
{
    private const string HIT_BALL = "event:/Animals/Cow_Flicks_Ball";
    private const string EAR_FLICK = "event:/Animals/Cow_Ear_Flick";

    [SerializeField] private BoxCollider2D tailHitArea;
    [SerializeField] private Transform startBallHitPosition;

    private TheBall ball;


    public SkeletonAnimation skeletonAnimation;
    [SpineAnimation(dataField: "skeletonAnimation")] public string idleAnimationName;
    [SpineAnimation(dataField: "skeletonAnimation")] public string tailHitAnimationName;

    private Spine.AnimationState spineAnimationState;

    private bool shouldHitBall;

    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        spineAnimationState.SetAnimation(0, idleAnimationName, true);

        // Both handlers are on the whole animation state, so they fire for every entry, idle loops
        // included; the flag and the event string decide what reacts.
        spineAnimationState.Complete += AnimationEndEvent;
        spineAnimationState.Event += CowEvent;

        ball = FindObjectOfType<TheBall>();
    }

    private void CowEvent(TrackEntry trackentry, Spine.Event e)
    {
        if (e.String.Equals("EAR"))
        {
            PlaySoundEvent(EAR_FLICK);
        }
    }

    private void AnimationEndEvent(TrackEntry trackEntry)
    {
        if (shouldHitBall)
        {
            // Cleared before the swing starts, so the swing's own Complete and later idle
            // completions do not start another swing.
            shouldHitBall = false;
            HitBallInternal();
        }
    }

    private void HitBallInternal()
    {
        TrackEntry hitBallTrack = spineAnimationState.SetAnimation(0, tailHitAnimationName, false);
        hitBallTrack.TimeScale = 3f;

        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0f);

        PlaySoundEvent(HIT_BALL);

        // This handler belongs to the single hit entry; dropping to 1 at the hit plays the rest of
        // the swing at normal speed.
        hitBallTrack.Event += (trackEntry, e) =>
        {
            if (e.String.Equals("hit"))
            {
                hitBallTrack.TimeScale = 1f;
                // The cached ball from Start is launched, not a passed-in one.
                ball.HitBallRandom(startBallHitPosition.position);
                ControlFinished();
            }
        };
    }

    private void HitBallWithTail(TheBall ball)
    {
        // Speeds up whatever is on track 0 so it reaches Complete sooner; the swing waits for that
        // Complete.
        spineAnimationState.GetCurrent(0).TimeScale = 4f;
        shouldHitBall = true;
    }

    public override void ExecuteControl(TheBall ball)
    {
        HitBallWithTail(ball);
        // The achievement is requested when control starts, before the swing lands.
        AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.CowsBack);
    }

    public override bool IsControlObjectTriggered(Collider2D col, Vector2 ballPosition)
    {
        return tailHitArea.OverlapPoint(ballPosition);
    }

    private void PlaySoundEvent(string eventName)
    {
        FMOD.Studio.EventInstance instance = RuntimeManager.CreateInstance(eventName);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        instance.start();
        instance.release();
    }
}
