/*
 * Lets a bird carry the ball off once the ball touches a trigger collider: the bird flies over to
 * the ball, walks past it, picks it up and flies away with it. ExecuteControl starts one coroutine
 * that moves the bird by hand along a smoothing curve in two legs, with Spine animations and FMOD
 * sounds following each stage. It then hands the bird's movement to an Animator trigger for the
 * final exit, and the Animator is kept disabled during the hand-driven legs. DropBall releases the
 * ball at the bird's position with a set velocity and is the only place here that calls
 * ControlFinished. ResetState restores the bird, the ball's parent and the animator from values
 * cached in Start.
 */
using System.Collections;
using UnityEngine;

namespace Gameplay.ActiveSceneElements.Implementations
{
    public class BirdBallPickup : ControlObjectResume
    {
        private const string FLY_OFF = "event:/Animals/Gulls_Fly_Away";
        private const string SCREAM = "event:/Animals/Seagull_Grabs_Ball_Cry";

        /// <summary>
        /// Cached waits are static and reused by every run and instance, so no WaitForSeconds is
        /// allocated per pickup.
        /// </summary>
        private static readonly WaitForSeconds _FLIGHT_DELAY = new WaitForSeconds(1.75f);
        private static readonly WaitForSeconds _WALK_DELAY = new WaitForSeconds(1.5f);
        /// <summary>
        /// The Animator parameter is hashed once and must match the trigger name in the controller
        /// that drives the exit flight.
        /// </summary>
        private static readonly int _FLY_OFF_WITH_BALL = Animator.StringToHash("FlyOffWithBall");

        /// <summary>
        /// Walking speed in world units per second; the walk leg's duration is its distance divided
        /// by this.
        /// </summary>
        private const float SPEED = 0.35f;

        [SerializeField] private TheBall ball;
        [SerializeField] private Collider2D colliderToActivate;

        [SerializeField] private Transform bird;
        [SerializeField] private Animator animator;
        [SerializeField] private CameraController cameraController;
        [SerializeField] private Transform dropDownPosition;

        [SerializeField] private Transform animationStartPosition;
        [SerializeField] private Transform secondCameraPosition;
        [SerializeField] private Transform rightLimit;

        [SerializeField] private float cameraPositionZ;
        [SerializeField] private float cameraMoveDuration;
        [SerializeField] private float cameraMoveDelay;

        [SerializeField] private Vector2 dropVelocity;
        [SerializeField] private bool shouldHideBall;

        [Header("Animations")]
        [SerializeField]
        private Spine.Unity.SkeletonAnimation skeletonAnimation;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string idle1;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string idle2;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string idle3;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string flightLoopWithBall;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string startFlight;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string flightLoop;
        [SerializeField, Spine.Unity.SpineAnimation(dataField: "skeletonAnimation")]
        private string walkLoop;

        private Spine.AnimationState spineAnimationState;
        /// <summary>
        /// Filled in Start and used by ResetState and DropBall to undo the pickup.
        /// </summary>
        private Transform ballParent;
        private Vector3 initialBirdPosition;

        void Start()
        {
            spineAnimationState = skeletonAnimation.AnimationState;

            ballParent = ball.transform.parent;
            initialBirdPosition = bird.transform.position;

            spineAnimationState.SetAnimation(0, idle1, loop: true);
            SetBirdOrientation(true);
        }

        public override void ResetState()
        {
            spineAnimationState.SetAnimation(0, idle1, loop: true);
            SetBirdOrientation(true);

            ball.transform.parent = ballParent;
            bird.transform.position = initialBirdPosition;
            // Rebind returns the Animator to its default state, clearing the exit trigger set
            // during the flight.
            animator.Rebind();
        }

        public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition)
        {
            return colliderToActivate.IsTouching(ballCollider);
        }

        public override void ExecuteControl(TheBall ball)
        {
            StartCoroutine(PickupBallAndFlyOff());
        }

        private IEnumerator PickupBallAndFlyOff()
        {
            cameraController.SetStateCancelable();
            Vector3 cameraPosition = transform.position;
            // Takes the smaller of the current camera z and cameraPositionZ: a camera at -20 with
            // cameraPositionZ -30 gives -30, while a camera at -40 keeps -40.
            cameraPosition.z = cameraController.transform.position.z > cameraPositionZ ? cameraPositionZ : cameraController.transform.position.z;
            StartCoroutine(cameraController.MoveCameraSmooth(cameraPosition, 2.25f, delay: 0.25f));

            // The Animator stays off while the code below sets the bird's position each frame; it
            // is enabled again only for the exit.
            animator.enabled = false;

            spineAnimationState.SetAnimation(0, startFlight, false);
            spineAnimationState.AddAnimation(0, flightLoop, loop: true, 0.0f);

            // The handle is kept so that this fly sound can be faded out when the first leg ends.
            FMOD.Studio.EventInstance flyInInstance = PlayBirdSound(FLY_OFF);

            var startTime = Time.time;
            var startPosition = bird.transform.position;
            // The landing point is whichever of dropDownPosition and the ball lies further left,
            // so the walk toward animationStartPosition can then pass the ball.
            var targetPosition = dropDownPosition.position.x < ball.transform.position.x 
                ? dropDownPosition.position : ball.transform.position;

            var deltaPosition = targetPosition - startPosition;

            // The first leg lasts 2.5 s. The ratio grows from 0 to 1 over time, and the curve maps
            // it to the fraction of deltaPosition covered; the bird is placed only while the ratio
            // is at most 1.
            for (var elapsedRatio = (Time.time - startTime) / 2.5f; elapsedRatio <= 1f; elapsedRatio = (Time.time - startTime) / 2.5f)
            {
                var smoothAnimationMultiplicator = Commons.CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(elapsedRatio);
                bird.transform.position = startPosition + deltaPosition * smoothAnimationMultiplicator;
                yield return null;
            }

            flyInInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

            spineAnimationState.SetAnimation(0, idle2, loop: true);

            yield return _WALK_DELAY;

            spineAnimationState.SetAnimation(0, walkLoop, loop: true);
            startTime = Time.time;
            startPosition = bird.transform.position;
            deltaPosition = animationStartPosition.transform.position - startPosition;
            // A distance of 0.7 units gives 2 s. At zero distance the first ratio is 0/0, which is
            // NaN, so the loop body never runs and no pickup happens.
            var duration = deltaPosition.magnitude / SPEED;

            var pickedUp = false;

            for (var elapsedRatio = (Time.time - startTime) / duration; elapsedRatio <= 1f; elapsedRatio = (Time.time - startTime) / duration)
            {
                // Pickup fires once, on the first frame the bird's x passes the ball's. Parenting
                // the ball to the bird makes it ride along for the rest of the walk and the
                // flight.
                if (pickedUp == false && bird.transform.position.x > ball.transform.position.x)
                {
                    pickedUp = true;
                    ball.transform.parent = bird.transform;
                    if (shouldHideBall)
                    {
                        ball.HideBall();
                    }
                    PlayBirdSound(SCREAM);
                }
                var smoothAnimationMultiplicator = Commons.CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(elapsedRatio);
                bird.transform.position = startPosition + deltaPosition * smoothAnimationMultiplicator;
                yield return null;
            }

            spineAnimationState.SetAnimation(0, idle3, loop: true);
            yield return _FLIGHT_DELAY;

            // The second camera move keeps the current z and uses the serialized duration and
            // delay.
            cameraPosition = secondCameraPosition.position;
            cameraPosition.z = cameraController.transform.position.z;
            StartCoroutine(cameraController.MoveCameraSmooth(cameraPosition, cameraMoveDuration, delay: cameraMoveDelay));
            spineAnimationState.SetAnimation(0, flightLoopWithBall, loop: true);
            PlayBirdSound(FLY_OFF);
            PlayBirdSound(SCREAM);

            // From here on the Animator trigger moves the bird.
            animator.enabled = true;
            animator.SetTrigger(_FLY_OFF_WITH_BALL);

            // Waits until the animated bird is more than one unit right of rightLimit, then turns
            // the Animator off again.
            while (bird.position.x < rightLimit.position.x + 1f)
            {
                yield return null;
            }

            animator.enabled = false;
        }

        /// <summary>
        /// Puts the ball back under its scene parent and restarts its motion from the bird's
        /// current position with dropVelocity, then reports the control finished.
        /// </summary>
        private void DropBall()
        {
            ball.ShowBall();
            ball.transform.parent = ballParent;
            ball.ContinueMotionFrom(bird.transform.position);
            ball.SetVelocity(dropVelocity);
            ControlFinished();
        }

        private void SetBirdOrientation(bool forward)
        {
            // Orientation is set through localScale, using the shared forward or backward scale
            // vectors.
            bird.localScale = forward
                ? Commons.CommonConstants.HORIZONTAL_FORWARD_ORIENTATION
                : Commons.CommonConstants.HORIZONTAL_BACKWARD_ORIENTATION;
        }

        private FMOD.Studio.EventInstance PlayBirdSound(string eventName)
        {
            // Plays a one-shot FMOD event attached to the bird, so its 3D position follows the
            // bird. Release lets FMOD free the instance once it stops, and the returned handle
            // stays usable until then; the first leg relies on this to stop the fly sound.
            var instance = FMODUnity.RuntimeManager.CreateInstance(eventName);
            FMODUnity.RuntimeManager.AttachInstanceToGameObject(instance, bird.transform);
            instance.start();
            instance.release();
            return instance;
        }
    }
}
