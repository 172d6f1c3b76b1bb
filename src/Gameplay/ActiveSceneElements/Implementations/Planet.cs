/*
 * Drives a globe that collapses under zucko once the ball lands in its zone. ExecuteControl frames
 * the scene and walks zucko to the ball. On arrival, PlayerReachPosition parents zucko to the
 * earth and plays the Spine transition, resuming the ball's motion when that transition completes.
 * It also slows the transition while zucko balances before zucko jetpacks away. ResetState stops
 * the sequence and undoes the parenting and the animation.
 */
using System.Collections;
using UnityEngine;

namespace Gameplay.ActiveSceneElements.Implementations
{
    public class Planet : ControlObjectResume
    {
        private const string PLANET_COLLAPSES = "event:/Props/Globe_Collapses";

        private static readonly WaitForSeconds _BALANCE_DELAY = new WaitForSeconds(0.7f);
        private static readonly WaitForSeconds _ANIMATION_DELAY = new WaitForSeconds(0.2f);

        [SerializeField]
        private TheBall ball;
        [SerializeField]
        private BoxCollider2D zoneToActivate;
        [SerializeField]
        private CameraController cameraController;
        [SerializeField]
        private Transform earth;

        [Header("Animations")]
        [SerializeField]
        private Spine.Unity.SkeletonAnimation skeletonAnimation;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string beforeLoop;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string transition;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string afterLoop;

        private Spine.AnimationState spineAnimationState;
        private Transform parent;

        void Start()
        {
            spineAnimationState = skeletonAnimation.AnimationState;
            spineAnimationState.SetAnimation(0, beforeLoop, loop : true);
        }

        public override void ResetState()
        {
            StopAllCoroutines();
            // A parent of earth means the sequence was cut short. The parent was saved in
            // PlayerReachPosition, and any rotation picked up while under the globe is cleared.
            if (zucko.transform.parent == earth)
            {
                zucko.transform.SetParent(parent);
                zucko.transform.rotation = Quaternion.identity;
            }
            spineAnimationState.SetAnimation(0, beforeLoop, loop : true);
            zoneToActivate.enabled = true;
        }

        public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition)
        {
            return zoneToActivate.enabled && zoneToActivate.OverlapPoint(ballPosition);
        }

        public override void ExecuteControl(TheBall ball)
        {
            ball.ActiveWaiting(true);
            zoneToActivate.enabled = false;
            cameraController.SetStateCancelable();
            // The view centers 2.5 units above the planet, and the camera z is clamped into [-50,
            // -30]: -20 becomes -30 and -60 becomes -50.
            Vector3 cameraPosition = transform.position + Vector3.up * 2.5f;
            cameraController.GoToCenterCinematicView(
                cameraPosition, 
                Mathf.Clamp(cameraController.transform.position.z, -50f, -30f),
                2.5f);
            zucko.MoveZuckoTo(ball.transform.position, () => StartCoroutine(PlayerReachPosition()), null, false);
        }

        private IEnumerator PlayerReachPosition()
        {
            PlaySoundEvent(PLANET_COLLAPSES);

            // Parenting makes zucko follow the earth's transform while it collapses.
            parent = zucko.transform.parent;
            zucko.transform.parent = earth;

            yield return _ANIMATION_DELAY;

            Spine.TrackEntry transitionEntry = spineAnimationState.SetAnimation(0, transition, loop:false);
            spineAnimationState.AddAnimation(0, afterLoop, loop : true, 0f);
            // The ball resumes its motion only when the transition finishes, not when this
            // coroutine ends.
            transitionEntry.Complete += (Spine.TrackEntry entry) => ball.ContinueMotion();

            yield return _BALANCE_DELAY;

            // The transition plays at half speed until zucko's Balance callback sets it back to 1
            // and releases zucko with a level rotation.
            transitionEntry.TimeScale = 0.5f;
            zucko.Balance(() =>
            {
                transitionEntry.TimeScale = 1f;
                zucko.transform.SetParent(parent);
                zucko.transform.rotation = Quaternion.identity;
                zucko.StartJetPack();
            }, 2f);

            // ControlFinished runs in the same frame that Balance is called, without waiting for
            // its callback or for the transition.
            ControlFinished();
        }

        /// <summary>
        /// Plays a one-shot FMOD event at this object's 3D position and releases it so it frees
        /// itself when done.
        /// </summary>
        private void PlaySoundEvent(string eventName)
        {
            var instance = FMODUnity.RuntimeManager.CreateInstance(eventName);
            instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
            instance.start();
            instance.release();
        }
    }
}
