/*
 * Drives one Spine skeleton's animations on track 0 and tracks a small state machine (animState)
 * that decides when idle and pre-shot filler animations may play. Public methods start a one-shot
 * clip with SetAnimation, which replaces whatever track 0 was playing or had queued. Most then
 * queue a looping idle with AddAnimation and hook the entry's Complete or Event callbacks to reset
 * the state and notify the caller. LateUpdate counts down a random timer only while the state is
 * IDLE or PREPARE. When the timer runs out, a random roll picks a filler clip, or the timer is
 * rolled again. Every other state pauses those timers until some path calls BackToIdle or
 * _preprareForShot.
 */
using System;
using VeldeFen.Debug;
using VeldeFen.GolfClubWasteland.Gameplay.Zucko;
using Spine;
using Spine.Unity;
using UnityEngine;
using Event = Spine.Event;

public class ZuckoAnimationController : MonoBehaviour
{
    /// <summary>
    /// Only IDLE and PREPARE make LateUpdate run a timer. SWING is read by ShotFinished and FLIGHT
    /// by StartFlight. Every other value just keeps the random filler animations from interrupting
    /// the clip that is playing.
    /// </summary>
    private enum ZuckoAnimationState
    {
        IDLE,
        PREPARE,
        FLIGHT,
        SWING,
        WALKING,
        TRANSISION,
        EXTRAPERPARE,
        EXTRAIDLE,
        FLIGHT_IDLE,
        EXTRA_ACTIVE,
        WAIT
    }

    
    [Header("Graphics")]
    public SkeletonAnimation skeletonAnimation;

    [Space(20)]
    [Header("ANIMATION NAMES")]
    [Header("Idle")]
    [SpineAnimation("", "skeletonAnimation")]
    public string idleAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string lookArroundAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string scratchingAnimationName;
    
    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField]
    private string stretchBack;
    
    [SpineAnimation("", "skeletonAnimation")]
    public string victoryAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string angryAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string slapAngry;

    [SpineAnimation("", "skeletonAnimation")]
    public string lookDownAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string ironEnd;

    [SpineAnimation("", "skeletonAnimation")]
    public string ironEndBackToIdle;
    
    [Space(10)]
    [Header("Idle Extras")]
    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string yellAndWave;

    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string balanceOnOneFoot;
    
    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string hazardDisappointed;
    
    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string slidePose;

    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string slideGetUp;
    
    [Space(10)]
    [Header("Achievement Idle")]
    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string dance;

    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string turnToMeditate;

    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string meditate;

    [SpineAnimation("", "skeletonAnimation")]
    [SerializeField] private string backFromMeditate;

    [Space(10)]
    [Header("Walk")]
    [SpineAnimation("", "skeletonAnimation")]
    public string idleToWalkAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string walkAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string walkToIdleAnimationName;

    [Space(10)]
    [Header("Flight")]
    [SpineAnimation("", "skeletonAnimation")]
    public string startFlightAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string flightAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string endFlightAnimationName;

    [Space(10)]
    [Header("Strikes")]
    [SpineAnimation("", "skeletonAnimation")]
    public string turnAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string turnBackAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string happyShotAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string stepShotAnimationName;

    [Space(5)]
    [SpineAnimation("", "skeletonAnimation")]
    public string strongSwingAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string mediumSwingAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string chipSwingAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string lowSwingAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string sandSwingAnimationName;

    [SpineAnimation("", "skeletonAnimation")]
    public string putSwingAnimationName;

    /// <summary>
    /// Assigned in Start from skeletonAnimation, and every animation method calls through it, so
    /// none of them can run before Start.
    /// </summary>
    public Spine.AnimationState spineAnimationState;


    private ZuckoAnimationState animState;

    /// <summary>
    /// Seconds left before the next idle filler roll; Start overwrites this starting value through
    /// StartIdle and BackToIdle.
    /// </summary>
    private float timeIdle = 15;
    /// <summary>
    /// Seconds left before the next pre-shot filler roll; _preprareForShot overwrites it each time
    /// the prepare state begins.
    /// </summary>
    private float timePrepare = 5;

    /// <summary>
    /// Lowest band of the idle roll in DecideAnimationIdle: a roll below 0.05 plays the scratching
    /// clip.
    /// </summary>
    private const float CHANCE_FOR_BALLS = 0.05f;
    private const float CHANCE_FOR_LOOK_AROUND = 0.15f;
    private const float CHANCE_STRETCH_BACK = 0.1f;

    /// <summary>
    /// Invoked by ShotFinished after the turn-back clip completes, before that call's own argument.
    /// </summary>
    public Action backToIdleFromShot { get; set; }
    public Action onShotCancel { get; set; }
    public float minTimeForIdleSwitch;
    /// <summary>
    /// Bounds for the random idle wait passed to Random.Range; with min 4 and max 10, BackToIdle
    /// waits between 4 and 10 seconds.
    /// </summary>
    public float maxTimeForIdleSwitch;
    [Range(0,1)]
    public float chanceForDancing;
    [Range(0,1)]
    public float chanceForStepping;

    public float minTimeForPrepareSwitch;
    public float maxTimeForPrepareSwitch;

    /// <summary>
    /// Stored by SetSoundController and called without a null check by both decision methods, so it
    /// must be set before the first timer expires.
    /// </summary>
    private IZuckoSound sound;
    private Vector3 ballStartPos;
    private Vector3 ballEndPos;
    private float lastShotPower;

    #region	Monobehaviour

    private void Start()
    {
        // Cache the Spine state before StartIdle uses it to set the first looping clip.
        spineAnimationState = skeletonAnimation.AnimationState;
        StartIdle();
    }

    #endregion

    #region Animation Titles

    public void StartFlight()
    {
        // Guards against replaying the takeoff clip while already flying; after StopInFlight sets
        // FLIGHT_IDLE, a new call plays the takeoff again.
        if (animState != ZuckoAnimationState.FLIGHT)
        {
            spineAnimationState.SetAnimation(0, startFlightAnimationName, false);
            // With delay 0 the flight loop is queued to start as the non-looping takeoff ends.
            spineAnimationState.AddAnimation(0, flightAnimationName, true, 0);
            animState = ZuckoAnimationState.FLIGHT;
        }
    }

    internal void StartIdle()
    {
        // Puts the looping idle on track 0 at once, then BackToIdle sets the state and rolls the
        // first idle timer.
        spineAnimationState.SetAnimation(0, idleAnimationName, true);
        BackToIdle();
    }

    public void StopInFlight()
    {
        animState = ZuckoAnimationState.FLIGHT_IDLE;
    }

    public void WaitInIdle()
    {
        animState = ZuckoAnimationState.WAIT;
    }

    /// <summary>
    /// The state is not changed until the landing clip completes, so any state held during flight
    /// keeps the idle timer paused until then.
    /// </summary>
    public void StopFlight(Action animationEnd, Action touchDown)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, endFlightAnimationName, false);
        entry.Complete += delegate(TrackEntry a)
        {
            BackToIdle();
            animationEnd?.Invoke();
        };
        entry.Event += delegate(TrackEntry trackEntry, Event e)
        {
            // A Spine event named BOOM inside the landing clip marks touchdown, so touchDown fires
            // mid-clip, before animationEnd.
            if (e.String.Equals("BOOM"))
            {
                touchDown?.Invoke();
            }
        };
        // Queued after the landing clip so the skeleton keeps looping idle once Complete has reset
        // the state.
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }

    public void StopWalking(Action callback)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, walkToIdleAnimationName, false);
        entry.Complete += delegate(TrackEntry a)
        {
            BackToIdle();
            callback?.Invoke();
        };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }

    public void StartWalking(Action animationLoopStart = null)
    {
        Log.D("StartWalking ");
        // WALKING pauses both filler timers; StopWalking's completion is what returns the state to
        // IDLE.
        animState = ZuckoAnimationState.WALKING;
            TrackEntry entry;
            entry = spineAnimationState.SetAnimation(0, idleToWalkAnimationName, false);
            // Only the transition clip plays at 1.3x; the walk loop queued next gets its own entry
            // and scale.
            entry.TimeScale = 1.3f;
            spineAnimationState.AddAnimation(0, walkAnimationName, true, 0);
            entry.Complete += delegate(TrackEntry a)
            {
                // This sets the whole AnimationState's scale, not the transition entry's, then
                // tells the caller the walk loop is starting.
                spineAnimationState.TimeScale = 1;
                animationLoopStart?.Invoke();
            };
    }

    public void HazardDisappointed(Action callback = null)
    {
        // EXTRA_ACTIVE keeps LateUpdate from rolling an idle filler over this clip until Complete
        // calls BackToIdle.
        animState = ZuckoAnimationState.EXTRA_ACTIVE;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, hazardDisappointed, false);
        entry.Complete += delegate(TrackEntry a)
        {
            BackToIdle();
            callback?.Invoke();
        };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }
    
    public void YellAndWave(Action callback)
    {
        animState = ZuckoAnimationState.EXTRA_ACTIVE;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, yellAndWave, false);
        entry.Complete += delegate(TrackEntry a)
        {
            BackToIdle();
            callback?.Invoke();
        };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }
    
    public void Balance(Action callback, float speed = 1)
    {
        animState = ZuckoAnimationState.EXTRA_ACTIVE;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, balanceOnOneFoot, false);
        // speed scales only the balance clip; with 2, it plays in half its authored length, and
        // Complete fires sooner.
        entry.TimeScale = speed;
        entry.Complete += delegate(TrackEntry a)
        {
            BackToIdle();
            callback?.Invoke();
        };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }

    /// <summary>
    /// Unlike the other extras, Complete here only runs the callback and never calls BackToIdle.
    /// The state stays EXTRA_ACTIVE and the idle timer stays paused until another method resets it.
    /// </summary>
    public void IronEnd(Action callback)
    {
        animState = ZuckoAnimationState.EXTRA_ACTIVE;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, ironEnd, false);
        entry.Complete += delegate(TrackEntry a) 
        {
            callback?.Invoke();
        };
        // The return-to-idle clip and then the idle loop are chained after ironEnd, so the pose
        // recovers visually even though the state does not.
        spineAnimationState.AddAnimation(0, ironEndBackToIdle, false, 0);
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }
    
    /// <summary>
    /// Same pattern as the other extras but with no caller callback; completion only restores the
    /// IDLE state and timer.
    /// </summary>
    public void LookDown()
    {
        animState = ZuckoAnimationState.EXTRA_ACTIVE;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, lookDownAnimationName, false);
        entry.Complete += delegate(TrackEntry a)
        {
            BackToIdle();
        };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }
    
    public void Slide(float getUpDelay, Action up)
    {
        animState = ZuckoAnimationState.EXTRA_ACTIVE;
        spineAnimationState.SetAnimation(0, slidePose, false);
        // A positive AddAnimation delay counts seconds from the start of the previous entry, so
        // getUpDelay sets how long the slide pose is held before getting up.
        var entry = spineAnimationState.AddAnimation(0, slideGetUp, false, getUpDelay);
        // No idle loop is queued after the get-up clip. Completion only restores the IDLE state
        // and then notifies the caller through up.
        entry.Complete += delegate(TrackEntry a)
        {
            BackToIdle();
            up?.Invoke();
        };
    }
    
    /// <summary>
    /// The meditation loop never completes, so the state stays EXTRA_ACTIVE and idle fillers stay
    /// paused until another animation call replaces it.
    /// </summary>
    public void PlayMeditation()
    {
        animState = ZuckoAnimationState.EXTRA_ACTIVE;
        spineAnimationState.SetAnimation(0, turnToMeditate, false);
        spineAnimationState.AddAnimation(0, meditate, true, 0);
    }
    
    public void Dance(Action danceFinished)
    {
        animState = ZuckoAnimationState.EXTRA_ACTIVE;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, dance, false);
        entry.Complete += delegate(TrackEntry a)
        {
            BackToIdle();
            danceFinished?.Invoke();
        };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }

    #region Shots

    /// <summary>
    /// Each shot method follows one pattern: play the swing, fire onHit when the swing's named
    /// Spine event arrives, and on completion chain into ShotFinished. The event name must match
    /// the one in the skeleton data exactly, and it differs between swings.
    /// </summary>
    public void ExecuteChipShot(Action onHit = null)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, chipSwingAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { ShotFinished(null); };
        entry.Event += delegate(TrackEntry trackEntry, Event e)
        {
            if (e.String.Equals("swing_med.Hit"))
            {
                onHit?.Invoke();
            }
        };
        // Setting SWING stops the prepare timer and marks the shot so that ShotFinished knows to
        // return to IDLE.
        animState = ZuckoAnimationState.SWING;
    }

    public void ExecuteMediumShot(Action onHit = null)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, mediumSwingAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { ShotFinished(null); };
        entry.Event += delegate(TrackEntry trackEntry, Event e)
        {
            if (e.String.Equals("HIt"))
            {
                onHit?.Invoke();
            }
        };
        animState = ZuckoAnimationState.SWING;
    }

    public void ExecuteStrongShot(Action onHit = null)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, strongSwingAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { ShotFinished(null); };
        entry.Event += delegate(TrackEntry trackEntry, Event e)
        {
            if (e.String.Equals("swing_strong.Hit"))
            {
                onHit?.Invoke();
            }
        };
        animState = ZuckoAnimationState.SWING;
    }

    public void ExecutePutShot(Action onHit = null)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, putSwingAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { ShotFinished(null); };
        entry.Event += delegate(TrackEntry trackEntry, Event e)
        {
            if (e.String.Equals("swing_med.Hit"))
            {
                onHit?.Invoke();
            }
        };
        animState = ZuckoAnimationState.SWING;
    }

    public void ExecuteSandShot(Action onHit = null)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, sandSwingAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { ShotFinished(null); };
        entry.Event += delegate(TrackEntry trackEntry, Event e)
        {
            if (e.String.Equals("swing_med.Hit"))
            {
                onHit?.Invoke();
            }
        };
        animState = ZuckoAnimationState.SWING;
    }

    public void ExecuteLowSwingShot(Action onHit = null)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, lowSwingAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { ShotFinished(null); };
        entry.Event += delegate(TrackEntry trackEntry, Event e)
        {
            if (e.String.Equals("HIt"))
            {
                onHit?.Invoke();
            }
        };
        animState = ZuckoAnimationState.SWING;
    }

    #endregion

    /// <summary>
    /// Plays the turn-back clip and queues idle. On completion the property callback runs first and
    /// then the argument. The state is reset only if it is still SWING, so a callback that started
    /// walking or flight keeps its new state.
    /// </summary>
    public void ShotFinished(Action shotFinished = null)
    {
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, turnBackAnimationName, false);
        entry.Complete += delegate(TrackEntry a)
        {
            backToIdleFromShot?.Invoke();
            shotFinished?.Invoke();
            if (animState == ZuckoAnimationState.SWING)
            {
                BackToIdle();
            }
        };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }

    public void ShotCancel(Action shotFinished = null)
    {
        // TRANSISION stops the prepare timer at once while the turn-back clip plays.
        animState = ZuckoAnimationState.TRANSISION;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, turnBackAnimationName, false);
        entry.Complete += delegate(TrackEntry a)
        {
            onShotCancel?.Invoke();
            shotFinished?.Invoke();
            // Unlike ShotFinished, this resets to IDLE after the callbacks regardless of the state
            // they leave behind.
            BackToIdle();
        };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }

    /// <summary>
    /// Plays the turn at 1.5x with no follow-up clip queued, then enters PREPARE so pre-shot
    /// fillers start rolling.
    /// </summary>
    public void PrepareForShot()
    {
        TrackEntry entry = spineAnimationState.SetAnimation(0, turnAnimationName, false);
        entry.TimeScale = 1.5f;

        _preprareForShot();
    }

    /// <summary>
    /// Shared by PrepareForShot and by completion of each pre-shot filler, so every return to
    /// PREPARE also gets a fresh random wait.
    /// </summary>
    private void _preprareForShot()
    {
        animState = ZuckoAnimationState.PREPARE;
        timePrepare = UnityEngine.Random.Range(minTimeForPrepareSwitch, maxTimeForPrepareSwitch);
    }

    /// <summary>
    /// Called on completion of most clips; rolling a new wait here keeps fillers from starting
    /// immediately after one another.
    /// </summary>
    private void BackToIdle()
    {
        animState = ZuckoAnimationState.IDLE;
        timeIdle = UnityEngine.Random.Range(minTimeForIdleSwitch, maxTimeForIdleSwitch);
    }

    /// <summary>
    /// Timers only count down in these two states; in all others they hold their remaining value
    /// until reset.
    /// </summary>
    private void LateUpdate()
    {
        switch (animState)
        {
            case ZuckoAnimationState.IDLE:
                // Time.deltaTime is subtracted each frame; with timeIdle 3 at 60 fps, about 180
                // frames pass before the roll.
                timeIdle -= Time.deltaTime;
                if (timeIdle < 0)
                {
                    DecideAnimationIdle();
                }

                break;
            case ZuckoAnimationState.PREPARE:
                timePrepare -= Time.deltaTime;
                if (timePrepare < 0)
                {
                    DecideAnimationPreparing();
                }

                break;
        }
    }


/// <summary>
/// EXTRAIDLE pauses the idle timer, and no idle clip or state reset follows. The caller's callback
/// is expected to start the next animation.
/// </summary>
public void SetAngryAnim(Action moveCallback, bool extraAngry)
    {
        animState = ZuckoAnimationState.EXTRAIDLE;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, extraAngry? slapAngry : angryAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { moveCallback?.Invoke(); };
    }
    
    /// <summary>
    /// Same shape as SetAngryAnim: the victory clip plays once, and the state stays EXTRAIDLE until
    /// the caller moves on.
    /// </summary>
    public void SetHappyAnim(Action animCallback)
    {
        animState = ZuckoAnimationState.EXTRAIDLE;
        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, victoryAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { animCallback?.Invoke(); };
    }

    #endregion

    public void SetStartBallPos(Vector3 pos)
    {
        ballStartPos = pos;
    }

    public void SetEndBallPos(Vector3 pos)
    {
        ballEndPos = pos;
    }

    public void SetLastShotPower(float power)
    {
        lastShotPower = power;
    }





    /// <summary>
    /// One roll in [0,1] selects a band: below 0.05 scratching, 0.05 to 0.2 look-around, 0.2 to 0.3
    /// stretch, otherwise no filler. A roll of 0.12 plays the look-around; 0.7 just rolls a new
    /// idle wait.
    /// </summary>
    private void DecideAnimationIdle()
    {
        var chance = UnityEngine.Random.value;

        if (chance < CHANCE_FOR_BALLS)
        {
            PlayExtraIdleAnimation(scratchingAnimationName);
            sound.PlayScratching();
        }
        else if (chance < 0.2f)
        {
            PlayExtraIdleAnimation(lookArroundAnimationName);
            sound.PlayLookAround();
        }else if (chance  < 0.3f)
        {
            PlayExtraIdleAnimation(stretchBack);
            sound.PlayStretching();
        }
        else
        {
            //back to idle
            BackToIdle();
        }
    }

    /// <summary>
    /// EXTRAIDLE stops further rolls while the filler plays. Its completion calls BackToIdle, and
    /// the idle loop is queued behind it so the pose returns seamlessly.
    /// </summary>
    private void PlayExtraIdleAnimation(string extraIdleAnimationName)
    {
        animState = ZuckoAnimationState.EXTRAIDLE;

        TrackEntry entry;
        entry = spineAnimationState.SetAnimation(0, extraIdleAnimationName, false);
        entry.Complete += delegate(TrackEntry a) { BackToIdle(); };
        spineAnimationState.AddAnimation(0, idleAnimationName, true, 0);
    }

    /// <summary>
    /// Stacks the two bands from zero. With dancing 0.2 and stepping 0.3, a roll of 0.1 dances,
    /// 0.35 steps, and 0.6 just rerolls the wait. A roll exactly equal to chanceForDancing matches
    /// neither filler branch and falls to the reroll.
    /// </summary>
    private void DecideAnimationPreparing()
    {
        var chance = UnityEngine.Random.value;
        if (chance < chanceForDancing)
        {
            // EXTRAPERPARE pauses the prepare timer; completion of the clip goes back through
            // _preprareForShot to PREPARE with a new wait.
            animState = ZuckoAnimationState.EXTRAPERPARE;
            sound.PlayDancing();
            TrackEntry entry;
            entry = spineAnimationState.SetAnimation(0, happyShotAnimationName, false);
            entry.Complete += delegate(TrackEntry a) { _preprareForShot(); };
        }else if (chanceForDancing < chance && chance <  chanceForStepping + chanceForDancing)
        {
            animState = ZuckoAnimationState.EXTRAPERPARE;
            sound.PaySteps();
            TrackEntry entry;
            entry = spineAnimationState.SetAnimation(0, stepShotAnimationName, false);
            entry.Complete += delegate(TrackEntry a) { _preprareForShot(); };
        }
        else
        {
            // No filler: stay in PREPARE and wait another random interval.
            timePrepare = UnityEngine.Random.Range(minTimeForPrepareSwitch, maxTimeForPrepareSwitch);
        }
    }

    /// <summary>
    /// Stored through the IZuckoSound interface that the idle and prepare decisions call.
    /// </summary>
    public void SetSoundController(ZuckoSoundController zuckoSoundController)
    {
        this.sound = zuckoSoundController;
    }
}
