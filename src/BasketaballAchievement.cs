/*
 * Reacts when the ball leaves this hoop's trigger while moving downward. It marks the ball as a
 * lucky shot, plays the fireball animation with a positioned one-shot sound, and asks the
 * achievement manager for the basketball achievement. The Spine animation state is cached in Start
 * for PlayFireball to use.
 */
using FMODUnity;
using Spine.Unity;
using UnityEngine;

public class BasketaballAchievement : MonoBehaviour
{
    private const string FIRE_EVENT = "event:/Props/Hoop_Fire";

    [SerializeField] private TheBall ball;

    public SkeletonAnimation skeletonAnimation;
    [Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")] public string fireball;

    private Spine.AnimationState spineAnimationState;
    private FMOD.Studio.EventInstance instance;

    // Start is called before the first frame update
    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
    }

    private void OnTriggerExit2D(Collider2D collider)
    {
        if (!collider.tag.Equals("Ball"))
        {
            return;
        }
        
        // A negative vertical velocity at exit means the ball fell through the hoop, so a ball
        // passing upward from below does not count.
        if (ball.GetVelocity().y < 0f)
        {
            ball.SetLuckyShot();
            PlayFireball();
            AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.BasketBall);
        }
    }

    private void PlayFireball()
    {
        PlaySoundEvent();
        // Plays once on track 0, replacing whatever was playing there; nothing is queued after it.
        spineAnimationState.SetAnimation(0, fireball, false);
    }

    private void PlaySoundEvent()
    {
        instance = RuntimeManager.CreateInstance(FIRE_EVENT);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
        instance.start();
        // Releasing right after start lets FMOD free the instance when the sound ends, so each
        // shot fires and forgets its sound.
        instance.release();
    }
}
