/*
 * Drives a foreground kid's Spine animations on track 0. Each helper starts a transition with
 * SetAnimation, which replaces whatever is playing on that track, then queues the following
 * animations with AddAnimation so they chain on their own. Start must run before any helper
 * because it caches the AnimationState they all use. Most helpers take an optional callback that
 * runs when one chosen entry of the chain completes, so a caller can change its own state once the
 * move is done. The animation names are strings set in the inspector.
 */
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

public abstract class ForegroundKidAnimationController : ResetableGameObject
{
    [Header("Graphics")]
    [SerializeField]
    SkeletonAnimation skeletonAnimation;

    [Header("ANIMATION NAMES")]
    [SerializeField, SpineAnimation] private string crouchToIdle;
    [SerializeField, SpineAnimation] private string crouchLoop;
    [SerializeField, SpineAnimation] private string idleToCrouch;
    [SerializeField, SpineAnimation] private string idleLoop;
    [SerializeField, SpineAnimation] private string runLoop;
    [SerializeField, SpineAnimation] private string idleToRun;
    [SerializeField, SpineAnimation] private string runToIdle;
    [SerializeField, SpineAnimation] private string holdingFenceLoop;
    [SerializeField, SpineAnimation] private string fenceToIdle;

    /// <summary>
    /// Null until Start runs; every helper dereferences it.
    /// </summary>
    private Spine.AnimationState spineAnimationState;

    protected virtual void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
    }

    protected void StartStandingLoop()
    {
        spineAnimationState.SetAnimation(0, idleLoop, true);
    }

    protected void StartCrouchLoop()
    {
        spineAnimationState.SetAnimation(0, crouchLoop, true);
    }

    protected void StartFenceLoop()
    {
        spineAnimationState.SetAnimation(0, holdingFenceLoop, true);
    }

    protected void StandToCrouch(Action transitionFinished = null)
    {
        // SetAnimation replaces the current entry, so the crouch starts at once even from the
        // middle of a loop.
        TrackEntry t = spineAnimationState.SetAnimation(0, idleToCrouch, false);
        spineAnimationState.AddAnimation(0, crouchLoop, true, 0);
        // The entry is non-looping, so Complete fires once; with no callback the ?. call does
        // nothing.
        t.Complete += (entry) => transitionFinished?.Invoke();
    }

    /// <summary>
    /// Plays fenceToIdle, then the idle loop, then idleToCrouch with idleWait as its AddAnimation
    /// delay, so the kid idles before crouching. The callback is tied to the idleToCrouch entry,
    /// not the fence entry, so it runs only when the kid reaches the crouch.
    /// </summary>
    protected void FenceToCrouch(float idleWait = 0, Action transitionFinished = null)
    {
        spineAnimationState.SetAnimation(0, fenceToIdle, false);
        spineAnimationState.AddAnimation(0, idleLoop, true, 0);
        TrackEntry t = spineAnimationState.AddAnimation(0, idleToCrouch, false, idleWait);
        spineAnimationState.AddAnimation(0, crouchLoop, true, 0);
        t.Complete += (entry) => transitionFinished?.Invoke();
    }

    /// <summary>
    /// crouchToIdle plays at 5x and the run loop at 1.5x, while idleToRun keeps normal speed. The
    /// callback fires when idleToRun completes, which is when the kid enters the run loop.
    /// </summary>
    protected void CrouchToRun(Action transitionFinished = null)
    {
        TrackEntry closeEyes = spineAnimationState.SetAnimation(0, crouchToIdle, false);
        TrackEntry moveHands = spineAnimationState.AddAnimation(0, idleToRun, false, 0);
        TrackEntry pullPants = spineAnimationState.AddAnimation(0, runLoop, true, 0);
        closeEyes.TimeScale = 5;
        pullPants.TimeScale = 1.5f;
        moveHands.Complete += (entry) => transitionFinished?.Invoke();
    }

    protected void RunToStand(Action transitionFinished = null)
    {
        TrackEntry openEyes = spineAnimationState.SetAnimation(0, runToIdle, false);
        spineAnimationState.AddAnimation(0, idleLoop, true, 0);
        openEyes.Complete += (entry) => transitionFinished?.Invoke();
    }

    /// <summary>
    /// runToIdle plays at double speed. The callback fires when that entry completes, before the
    /// crouch transition queued after it has played.
    /// </summary>
    protected void RunToCrouch(Action transitionFinished = null)
    {
        TrackEntry t = spineAnimationState.SetAnimation(0, runToIdle, false);
        t.TimeScale = 2;
        spineAnimationState.AddAnimation(0, idleToCrouch, false, 0);
        spineAnimationState.AddAnimation(0, crouchLoop, true, 0);
        t.Complete += (entry) => transitionFinished?.Invoke();
    }

    protected void CrouchToStand(Action transitionFinished = null)
    {
        TrackEntry t = spineAnimationState.SetAnimation(0, crouchToIdle, false);
        spineAnimationState.AddAnimation(0, idleLoop, true, 0);
        t.Complete += (entry) => transitionFinished?.Invoke();
    }

    /// <summary>
    /// Only queues animations after whatever is already on track 0 and takes no callback. The delay
    /// is passed to AddAnimation for the crouch transition.
    /// </summary>
    protected void CrouchAfter(float delay)
    {
        spineAnimationState.AddAnimation(0, idleToCrouch, false, delay);
        spineAnimationState.AddAnimation(0, crouchLoop, true, 0);
    }
}
