/*
 * Plays a kid's Spine animations on track 0 and keeps an FMOD running sound in step with them.
 * Each transition starts with SetAnimation, queues the follow-up loop with AddAnimation, and can
 * run a callback when the transition entry completes. StandToRun starts the running sound. Every
 * other transition except StartStandingLoop, StartCrouchLoop and StandToCrouch stops it. The kid
 * also subscribes to the menu event so the sound pauses while the menu is open. Start must run
 * first because it caches the AnimationState.
 */
using FMOD.Studio;
using FMODUnity;
using Spine;
using Spine.Unity;
using System;
using UnityEngine;

[SelectionBase]
public abstract class KidAnimationController : ResetableGameObject
{
    private const string KID_RUNNING = "event:/Boy/Running";

    [Header("Graphics")]
    public SkeletonAnimation skeletonAnimation;

    [Space(20)]
    [Header("ANIMATION NAMES")]
    [SerializeField, SpineAnimation] private string standingLoopAnimationName;
    [SerializeField, SpineAnimation] private string runLoopAnimationName;
    [SerializeField, SpineAnimation] private string standingToCrouchAnimationName;
    [SerializeField, SpineAnimation] private string crouchToStandAnimationName;
    [SerializeField, SpineAnimation] private string crouchIdleAnimationName;
    [SerializeField, SpineAnimation] private string standToRunAnimationName;
    [SerializeField, SpineAnimation] private string runToStandAnimationName;
    [SerializeField, SpineAnimation] private string lookAroundAnimationName;
    [SerializeField, SpineAnimation] private string standToWalkAnimationName;
    [SerializeField, SpineAnimation] private string walkLoopAnimationName;


    private Spine.AnimationState spineAnimationState;

    /// <summary>
    /// Handle to the last running sound created; it is a default handle until PlayRunningSound
    /// first runs. Stop and pause act on this handle.
    /// </summary>
    private EventInstance instance;

    protected virtual void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        // MenuSwitch is reached through the type name. OnDestroy unsubscribes so the event stops
        // calling into a destroyed kid.
        InGameGui.MenuSwitch += MenuSwitch;
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
    }

    private void MenuSwitch(bool opened)
    {
        instance.setPaused(opened);
    }


    protected void StartStandingLoop()
    {
        spineAnimationState.SetAnimation(0, standingLoopAnimationName, true);
    }

    protected void StartCrouchLoop()
    {
        spineAnimationState.SetAnimation(0, crouchIdleAnimationName, true);
    }

    protected void StandToCrouch(Action transitionFinished = null)
    {
        TrackEntry t = spineAnimationState.SetAnimation(0, standingToCrouchAnimationName, false);
        spineAnimationState.AddAnimation(0, crouchIdleAnimationName, true, 0);
        t.Complete += (entry) => transitionFinished?.Invoke();
    }

    protected void StandToRun(Action transitionFinished = null)
    {
        // The stand-to-run transition plays at 10x and the run loop at 1.5x. The sound starts
        // straight away, not when the transition ends.
        TrackEntry t = spineAnimationState.SetAnimation(0, standToRunAnimationName, false);
        TrackEntry runLoop = spineAnimationState.AddAnimation(0, runLoopAnimationName, true, 0);
        t.TimeScale = 10;
        runLoop.TimeScale = 1.5f;
        PlayRunningSound();
        t.Complete += (entry) => transitionFinished?.Invoke();
    }

    protected void RunToStand(Action transitionFinished = null)
    {
        TrackEntry t = spineAnimationState.SetAnimation(0, runToStandAnimationName, false);
        spineAnimationState.AddAnimation(0, standingLoopAnimationName, true, 0);
        t.TimeScale = 2;
        StopRunningSound();
        t.Complete += (entry) => transitionFinished?.Invoke();
    }

    protected void CrouchToStand(Action transitionFinished = null)
    {
        TrackEntry t = spineAnimationState.SetAnimation(0, crouchToStandAnimationName, false);
        spineAnimationState.AddAnimation(0, standingLoopAnimationName, true, 0);
        // Stopping here, as in LookAround and the walking helpers, means any move out of running
        // cuts the running sound immediately.
        StopRunningSound();
        t.Complete += (entry) => transitionFinished?.Invoke();
    }

    protected void LookAround(Action finished = null)
    {
        TrackEntry t = spineAnimationState.SetAnimation(0, lookAroundAnimationName, false);
        spineAnimationState.AddAnimation(0, standingLoopAnimationName, true, 0);
        StopRunningSound();
        t.Complete += (entry) => finished?.Invoke();
    }

    protected void StartWalking(Action finished = null)
    {
        TrackEntry t = spineAnimationState.SetAnimation(0, standToWalkAnimationName, false);
        spineAnimationState.AddAnimation(0, walkLoopAnimationName, true, 0);
        StopRunningSound();
        t.Complete += (entry) => finished?.Invoke();
    }

    protected void StopWalking(Action finished = null)
    {
        // The standing loop is set directly and loops, so its Complete fires at the end of every
        // cycle.
        TrackEntry t = spineAnimationState.SetAnimation(0, standingLoopAnimationName, true);
        StopRunningSound();
        // Clearing the captured finished after the first call makes the callback run at most once
        // despite the repeating Complete.
        t.Complete += (entry) => { finished?.Invoke(); finished = null; };
    }

    private void PlayRunningSound()
    {
        // Each call creates a new instance and overwrites the handle.
        instance = RuntimeManager.CreateInstance(KID_RUNNING);
        RuntimeManager.AttachInstanceToGameObject(instance, transform);
        instance.start();
        // release only marks the instance to be freed when it stops. It keeps playing and can
        // still be stopped through the handle.
        instance.release();
    }

    private void StopRunningSound()
    {
        instance.stop(STOP_MODE.IMMEDIATE);
    }
}
