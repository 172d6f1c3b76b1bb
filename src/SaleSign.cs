/*
 * Switches a sign from its off loop to its on loop when the ball collides with it. Each hit plays
 * a hit animation and a sound at the sign's position, then raises OnBallHit with the sign.
 * ResetState returns it to the off loop.
 */
using System;
using UnityEngine;
using Spine.Unity;
using Spine;

public class SaleSign : ResetableGameObject
{
    [Header("Animations")] [SerializeField]
    private SkeletonAnimation skeletonAnimation;

    [SpineAnimation] [SerializeField] private string offLoop;

    [SpineAnimation] [SerializeField] private string hit;
    [SpineAnimation] [SerializeField] private string hitBack;

    [SpineAnimation] [SerializeField] private string onLoop;

    public Action<SaleSign> OnBallHit;
    private Spine.AnimationState spineAnimationState;

    private const string TURN_ON_EVENT = "event:/Props/Sale Sign Lights Up";
    
    void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        spineAnimationState.SetAnimation(0, offLoop, true);
    }

    public override void ResetState()
    {
        spineAnimationState.SetAnimation(0, offLoop, true);
    }

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.CompareTag("Ball"))
        {
            // A ball right of the sign's origin counts as hitting from the back and picks the
            // hitBack animation.
            var ballHitFromTheBack = other.transform.position.x > this.transform.position.x;
            
            spineAnimationState.SetAnimation(0, ballHitFromTheBack ? hitBack : hit , false);
            // Queued, so the on loop starts after whichever hit animation finishes; a later hit
            // replays a hit animation first.
            spineAnimationState.AddAnimation(0, onLoop, true, 0);
            PlaySound();
            OnBallHit?.Invoke(this);
        }
    }

    private void PlaySound()
    {
        var evt = FMODUnity.RuntimeManager.CreateInstance(TURN_ON_EVENT);
        evt.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
        evt.start();
        evt.release();
    }
}
