/*
 * Lowers a start platform when the ball touches it. Zucko walks to the ball, and both ride the
 * platform down while the Spine transition plays; then the testing platform's PlayTest runs to
 * completion before the control finishes. isOn keeps the button from triggering again until
 * ResetState restores the animation, the parents and the testing platform.
 */
using System.Collections;
using UnityEngine;

namespace Gameplay.ActiveSceneElements.Implementations
{
    /// <summary>
    /// SelectionBase makes a scene-view click on a child select this object.
    /// </summary>
    [SelectionBase]
    public class PushDownButton : ControlObjectFinished
    {
        private const string BUTTON_PRESSED = "event:/Props/Start_Platform_Lowers";

        [SerializeField]
        private EdgeCollider2D platform;
        [SerializeField]
        private TheBall ball;
        [SerializeField]
        private CameraController cameraController;
        [SerializeField]
        private Transform cameraLookAt;
        [SerializeField]
        private VeldeFen.GolfClubWasteland.Gameplay.TestingPlatform testingPlatform;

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

        private Transform oldParent;

        private bool isOn;

        void Start()
        {
            spineAnimationState = skeletonAnimation.AnimationState;
            spineAnimationState.SetAnimation(0, beforeLoop, loop: true);
            // The parent zucko has at start is also used for the ball, both on reset and after the
            // ride.
            oldParent = zucko.transform.parent;

            isOn = false;
        }

        public override void ResetState()
        {
            StopAllCoroutines();
            spineAnimationState.SetAnimation(0, beforeLoop, loop: true);
            zucko.transform.parent = oldParent;
            ball.transform.parent = oldParent;
            testingPlatform.ResetState();
            isOn = false;
        }

        public override bool IsControlObjectTriggered(Collider2D col)
        {
            return !isOn && platform.IsTouching(col);
        }

        public override void ExecuteControl()
        {
            isOn = true;
            cameraController.SetStateCancelable();
            // The camera aims at cameraLookAt from a fixed z of -30, starting after a 1 s delay.
            Vector3 cameraLook = cameraLookAt.position; cameraLook.z = -30f;
            StartCoroutine(cameraController.MoveCameraSmooth(cameraLook, 2f, delay: 1f));
            zucko.MoveZuckoTo(ball.transform.position, null, () => StartCoroutine(PlayerReachPosition()), false);
        }
        
        private IEnumerator PlayerReachPosition()
        {
            PlaySoundEvent(BUTTON_PRESSED);

            // Parenting both to the platform's transform carries them down with it while it
            // lowers.
            zucko.transform.parent = platform.transform;
            ball.transform.parent = platform.transform;

            Spine.TrackEntry transitionEntry = spineAnimationState.SetAnimation(0, transition, loop: false);
            spineAnimationState.AddAnimation(0, afterLoop, loop: true, delay: 0f);
            // Polls the Spine entry each frame. afterLoop was queued, so the animation keeps
            // looping once the transition ends.
            while (!transitionEntry.IsComplete)
            {
                yield return null;
            }

            zucko.transform.parent = oldParent;
            ball.transform.parent = oldParent;

            // ControlFinished waits for the whole test sequence.
            yield return StartCoroutine(testingPlatform.PlayTest());
            ControlFinished();
            
        }

        private void PlaySoundEvent(string eventName)
        {
            var instance = FMODUnity.RuntimeManager.CreateInstance(eventName);
            instance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(transform));
            instance.start();
            instance.release();
        }
    }
}
