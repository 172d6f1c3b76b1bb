/*
 * Hides the parent of the Spine skeleton at Start. When a collider tagged "Ball" enters, it shows
 * that parent at the ball's x while keeping its own y, plays the g1 animation once and, if
 * enabled, plays a one-shot FMOD event whose volume follows ball speed.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using FMOD.Studio;
using System;
using FMODUnity;
using AnimationState = Spine.AnimationState;

public class HazardAnimController : MonoBehaviour
{
    public SkeletonAnimation skeletonAnimation;
    AnimationState spineAnimationState;
    [SpineAnimation] public string g1AnimationName;

    Transform animationOrigin;

    [Header("Sound")]
    [SerializeField] bool playSound;
    [SerializeField] EventReference soundEvent;

    void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        animationOrigin = skeletonAnimation.transform.parent;
        animationOrigin.gameObject.SetActive(false);
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Ball"))
        {
            animationOrigin.gameObject.SetActive(true);
            animationOrigin.position = new Vector2(other.transform.position.x, animationOrigin.position.y);
            spineAnimationState.SetAnimation(0, g1AnimationName, false);
            if (playSound)
            {
                EventInstance sound = RuntimeManager.CreateInstance(soundEvent);
                // Volume is speed over 10, clamped to 0..1: 4 units per second gives 0.4, and 12
                // or more gives 1.
                sound.setVolume(Mathf.Clamp01(other.attachedRigidbody.velocity.magnitude / 10f));
                sound.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
                sound.start();
                sound.release();
            }

        }
    }
}
