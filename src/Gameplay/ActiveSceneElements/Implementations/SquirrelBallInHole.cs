/*
 * Makes a squirrel grab the ball in a pickup zone and carry it into a hole. ExecuteControl starts
 * TakeBallToHole, which runs the squirrel to the ball, hides the ball and runs to the right limit.
 * The squirrel then climbs toward the hole with an Animation clip while the camera follows, and
 * finally the nest cover fades out and the ball resumes from the hole. Most waits poll the
 * squirrel's position or IsRunning every 0.1 s. ResetState restores the cover alpha, the
 * squirrel's position and the shadow.
 */
using System.Collections;
using UnityEngine;
namespace Gameplay.ActiveSceneElements.Implementations
{
    public class SquirrelBallInHole : ControlObjectResume
    {
        /// <summary>
        /// Shared polling interval for the wait loops below.
        /// </summary>
        private static readonly WaitForSeconds _UPDATE_DELAY = new WaitForSeconds(DELAY_TIME);
        private static readonly WaitForSeconds _SHORT_WAIT = new WaitForSeconds(0.5f);
        private static readonly WaitForSeconds _LONG_WAIT = new WaitForSeconds(1f);
        private static readonly WaitForSeconds _EXTRA_LONG_WAIT = new WaitForSeconds(2f);

        private const string GO_UP_ANIMATION = "SquirrelGoUp";
        private const float DELAY_TIME = 0.1f;

        [SerializeField]
        private TheBall ball;
        [SerializeField]
        private VeldeFen.GolfClubWasteland.Gameplay.Squirrel squirrel;
        [SerializeField]
        private Transform leftPosition;
        [SerializeField]
        private Transform rightPosition;
        [SerializeField]
        private BoxCollider2D zoneForPickup;
        [SerializeField]
        private CameraController cameraController;
        [SerializeField]
        private Transform holePosition;
        [SerializeField]
        private SpriteRenderer squirrelNestCover;
        [SerializeField]
        private Animation goUpAnimation;
        [SerializeField]
        private Transform inNestPosition;
        [SerializeField]
        private SquirrelBallAnimController ballEffect;
        [SerializeField]
        private Transform shadow;

        private Vector3 leftLimitPosition;
        private Vector3 rightLimitPosition;
        private Vector3 initialSquirrelPosition;

        void Start()
        {
            leftLimitPosition = leftPosition.position;
            rightLimitPosition = rightPosition.position;
            initialSquirrelPosition = squirrel.transform.position;
        }

        public override void ResetState()
        {
            StopAllCoroutines();
            Color squirrelCoverColor = squirrelNestCover.color;
            squirrelCoverColor.a = 1f;
            squirrelNestCover.color = squirrelCoverColor;
            squirrel.transform.position = initialSquirrelPosition;
            squirrel.isSkipStopAnimation = true;
            shadow.gameObject.SetActive(true);
        }

        private IEnumerator TakeBallToHole()
        {
            // About 30% of the time the squirrel first makes a decoy run and teases before going
            // for the ball.
            if (Random.value > 0.7)
            {
                squirrel.PlayAngryRunAudio();
                // The target is the midpoint of the limits shifted by 2*(value-0.5), that is
                // between -1 and +1 units. Limits at x 0 and 4 give an x between 1 and 3.
                squirrel.RunTo(GetGroundPosition((leftLimitPosition + rightLimitPosition)/2 + Vector3.right * (2 * (Random.value - 0.5f))));
                yield return _LONG_WAIT;
                squirrel.PlayTease();
                squirrel.Stop();
                yield return _SHORT_WAIT;
            }

            squirrel.PlayAngryRunAudio();
            squirrel.RunTo(GetGroundPosition(ball.transform.position));
            // A squared distance of 0.1 is about 0.32 units, and the check uses full 3D positions.
            while ((ball.transform.position - squirrel.transform.position).sqrMagnitude > 0.1f)
            {
                yield return _UPDATE_DELAY;
            }

            ball.HideBall();
            ballEffect.PlayBallAnimation(squirrel.transform.position, true);
            squirrel.PlayEatBallSound();

            squirrel.isSkipStopAnimation = true;
            squirrel.RunTo(rightLimitPosition);
            Vector3 cameraPosition = holePosition.position;
            cameraPosition.z = -18f;
            cameraController.SetStateCancelable();
            StartCoroutine(cameraController.MoveCameraSmooth(cameraPosition, 2f));

            while (squirrel.IsRunning)
            {
                yield return _UPDATE_DELAY;
            }

            // Plays the clip by name, so the clip must exist on goUpAnimation.
            goUpAnimation.Play(GO_UP_ANIMATION);

            // A threshold of 0.8 squared is about 0.89 units from the hole.
            while ((holePosition.transform.position - squirrel.transform.position).sqrMagnitude > 0.8f)
            {
                yield return _UPDATE_DELAY;
            }

            shadow.gameObject.SetActive(false);
            squirrel.PlayGoInHole();
            yield return _EXTRA_LONG_WAIT;

            ball.PlayBallInHoleSound();

            // Lowers the camera 1.5 units from its hole view.
            cameraPosition -= 1.5f * Vector3.up;
            StartCoroutine(cameraController.MoveCameraSmooth(cameraPosition, 2f));
            yield return _EXTRA_LONG_WAIT;

            squirrel.PlayLaugh();
            squirrel.transform.position = inNestPosition.position;
            squirrel.StartIdle();

            Color nestColor = squirrelNestCover.color;
            // Alpha falls by 0.5 per second, so a fully opaque cover fades out in about 2 s;
            // ResetState sets it back to 1.
            while (nestColor.a > 0f)
            {
                nestColor.a -= 0.5f * Time.deltaTime;
                squirrelNestCover.color = nestColor;
                yield return null;
            }

            // The ball resumes from the hole with its sounds skipped, then the control and the
            // achievement are reported.
            ball.ContinueMotionFrom(holePosition.position);
            ball.SkipAllSounds();
            ball.ShowBall();

            ControlFinished();
            AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.SquirrelBallHole);
        }

        /// <summary>
        /// Keeps the squirrel at its own height, taking only x and z from the target: target (3, 5,
        /// 0) with a squirrel at y 1 gives (3, 1, 0).
        /// </summary>
        private Vector3 GetGroundPosition(Vector3 positionToRunTo)
        {
            positionToRunTo.y = squirrel.transform.position.y;
            return positionToRunTo;
        }

        public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition)
        {
            return zoneForPickup.OverlapPoint(ballPosition);
        }

        public override void ExecuteControl(TheBall ball)
        {
            StartCoroutine(TakeBallToHole());
        }
    }
}
