/*
 * When the ball touches the activation collider, the machine plays a rumble sound and switches its
 * Spine skeleton to a one-shot shoot animation, with the idle loop queued behind it. The ball is
 * only relaunched when that animation raises its "Blast" event: it is placed at the shoot point,
 * given a fixed velocity, and the control is reported finished. Start must have cached the
 * animation state before ExecuteControl runs.
 */
using Commons;
using FMODUnity;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Gameplay.ActiveSceneElements.Implementations
{
    [SelectionBase]
    public class TennisMachine : ControlObjectResume
    {
        private const string SHOOT_BALL_EVENT = "event:/Props/Tennis_Machine_Rumbles";

        [SerializeField] private Collider2D colliderToActivate;
        [SerializeField] private Transform shootPosition;
        [SerializeField] private Vector2 shootVector;

        [Header("Animations")]
        [SerializeField] private SkeletonAnimation skeletonAnimation;
        [SerializeField, SpineAnimation(dataField: "skeletonAnimation")] private string idleLoop;
        [SerializeField, SpineAnimation(dataField: "skeletonAnimation")] private string shoot;
        
        private Spine.AnimationState spineAnimationState;

        private void Start()
        {
            spineAnimationState = skeletonAnimation.AnimationState;
            // Track 0 loops the idle animation until a shot replaces it.
            spineAnimationState.SetAnimation(0, idleLoop, true);
        }

        public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition)
        {
            return colliderToActivate.IsTouching(ballCollider);
        }

        public override void ExecuteControl(TheBall ball)
        {
            ShootBall(ball);
        }

        private void ShootBall(TheBall ball)
        {
            PlaySoundEvent(SHOOT_BALL_EVENT);
            // SetAnimation replaces whatever plays on track 0; the queued idle entry with delay 0
            // starts as soon as the shoot animation ends.
            var trackEntry = spineAnimationState.SetAnimation(0, shoot, false);
            spineAnimationState.AddAnimation(0, idleLoop, true, 0);
            // The handler is attached to this shot's track entry only, so events from other
            // animations never move the ball.
            trackEntry.Event += delegate(TrackEntry entry, Spine.Event e)
            {
                if (e.String.Equals("Blast"))
                {
                    ball.ContinueMotionFrom(shootPosition.position);
                    ball.SetVelocity(shootVector);
                    ControlFinished();
                }
            };
        }

        private void PlaySoundEvent(string eventName)
        {
            var instance = RuntimeManager.CreateInstance(eventName);
            // The sound is positioned at the machine; releasing right after start lets FMOD free
            // the instance once playback ends.
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
            instance.start();
            instance.release();
        }
    }
}
