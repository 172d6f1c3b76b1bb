/*
 * Cow that eats the ball when the ball's position falls inside its eat area. The hazard plays the
 * eat animation with idle queued behind it and a one-shot sound. When that animation raises its
 * "eat" event, the ball is hidden, the cow is passed to Feed, and after one second the ball
 * reappears and the hazard-finished callback runs.
 */
using System.Collections;
using VeldeFen.GolfClubWasteland.Gameplay.AchievementImplementation;
using FMODUnity;
using Spine;
using Spine.Unity;
using UnityEngine;
using static VeldeFen.GolfClubWasteland.Gameplay.AchievementImplementation.AnimalLover;

public class CowHazard : DelayedHazard
{
    private const string EAT_BALL = "event:/Animals/Cow_Eats_Ball";

    [SerializeField] private BoxCollider2D eatBallArea;

    public SkeletonAnimation skeletonAnimation;
    [SpineAnimation(dataField: "skeletonAnimation")] public string idleAnimationName;
    [SpineAnimation(dataField: "skeletonAnimation")] public string eatBallAnimationName;

    private Spine.AnimationState spineAnimationState;


    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        // Looping idle from the start, on the same track 0 that the eat animation later replaces.
        spineAnimationState.SetAnimation(0, idleAnimationName, true);
    }

    public override bool IsHazardTriggered(Collider2D ballCollider, Vector2 ballPosition)
    {
        return eatBallArea.OverlapPoint(ballPosition);
    }

    public override void ExecuteHazard(ZuckoController player, TheBall ball)
    {
        EatBall(ball);
    }

    private void EatBall(TheBall ball)
    {
        TrackEntry eatTrack = spineAnimationState.SetAnimation(0, eatBallAnimationName, false);
        // A zero delay queues idle to begin when the eat animation ends, so the cow returns to
        // idle on its own.
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0f);
        PlaySoundEvent(EAT_BALL);

        // The handler is attached to this one track entry, so it reacts only to events of this eat
        // playback, not to later idle loops.
        eatTrack.Event += (trackEntry, e) =>
        {
            if (e.String.Equals("eat"))
            {
                ball.HideBall();
                StartCoroutine(CowHazardFinished(ball));
            }
        };
    }

    private IEnumerator CowHazardFinished(TheBall ball)
    {
        // Feed comes from the static AnimalLover import and is called with the cow before the
        // one-second wait.
        Feed(Animal.COW);

        yield return new WaitForSeconds(1f);
        ball.ShowBall();
        // The callback runs only after the ball is visible again.
        HazardFinished();
    }

    private void PlaySoundEvent(string eventName)
    {
        FMOD.Studio.EventInstance instance = RuntimeManager.CreateInstance(eventName);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        instance.start();
        instance.release();
    }
}
