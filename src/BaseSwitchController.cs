/*
 * Base for ball-triggered Spine switches. Start shows the off animation. When a collider tagged
 * "Ball" enters moving fast enough in the direction the switch faces, the turning animation plays
 * once, a one-shot FMOD sound plays at the switch and the subclass's SwitchPressed runs.
 * Subclasses set later visual states through the protected animation helpers.
 */
using VeldeFen;
using VeldeFen.Debug;
using FMOD.Studio;
using FMODUnity;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

public abstract class BaseSwitchController : ResetableGameObject
{
    private const string BUTTON_PRESSED = "event:/Golfer/Ball_Hits_Secret_Button";
    public SkeletonAnimation skeletonAnimation;
    [SpineAnimation] public string offAnimationName;
    [SpineAnimation] public string onAnimationName;
    [SpineAnimation] public string turningAnimationName;

    public AnimationState spineAnimationState;

    protected abstract void SwitchPressed();

    protected virtual void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        spineAnimationState.SetAnimation(0, offAnimationName, false);
    }

    protected virtual void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Ball"))
        {
            Log.D("Velocity of the ball " + other.attachedRigidbody.velocity.ToString());
            // Facing comes from the sign of localScale.x: a positive scale needs velocity.x above
            // 2, anything else needs it below -2. Example: scale 1 with velocity (3, 0) presses,
            // with (1.5, 0) it does not.
            if (transform.localScale.x > 0)
            {
                if (other.attachedRigidbody.velocity.x > 2f)
                {
                    spineAnimationState.SetAnimation(0, turningAnimationName, false);
                    this.PlaySoundEvent(BUTTON_PRESSED);
                    SwitchPressed();
                }
            }
            else if (other.attachedRigidbody.velocity.x < -2f)
            {
                spineAnimationState.SetAnimation(0, turningAnimationName, false);
                this.PlaySoundEvent(BUTTON_PRESSED);
                SwitchPressed();
            }
        }
    }

    protected void PlayOnAnimation()
    {
        spineAnimationState.SetAnimation(0, onAnimationName, false);
    }

    protected void PlayOffAnimation()
    {
        spineAnimationState.SetAnimation(0, offAnimationName, false);
    }

    protected void PlaySwitchingAnimation()
    {
        // Unlike the one-shot turning animation on a hit, this one loops until another animation
        // replaces it.
        spineAnimationState.SetAnimation(0, turningAnimationName, true);
    }

    protected EventInstance PlaySoundEvent(string eventName)
    {
        EventInstance instance = RuntimeManager.CreateInstance(eventName);
        // The sound is placed at this transform; release lets FMOD free the instance on its own
        // once playback ends.
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        instance.start();
        instance.release();
        return instance;
    }
}
