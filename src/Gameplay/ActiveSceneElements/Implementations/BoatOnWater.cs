/*
 * Makes a boat bob once the ball lands in a zone. Zucko walks to the ball, then zucko and the ball
 * are parented to the boat while it dips and rises through a fixed damped sequence, and the boat's
 * reflection moves the opposite way. The zone is disabled on trigger, so it fires only once until
 * ResetState re-enables it and restores the parents and the positions cached in Start.
 */
using System.Collections;
using UnityEngine;

namespace Gameplay.ActiveSceneElements.Implementations
{
    public class BoatOnWater : ControlObjectFinished
    {
        [SerializeField]
        private TheBall ball;
        [SerializeField]
        private BoxCollider2D zoneToActivate;
        [SerializeField]
        private CameraController cameraController;
        [SerializeField]
        private Transform boat;
        [SerializeField]
        private Transform boatReflection;

        private Vector3 boatPosition;
        private Vector3 boatReflectionPosition;
        private Transform zuckoParent;
        private Transform ballParent;

        void Start()
        {
            boatPosition = boat.transform.position;
            boatReflectionPosition = boatReflection.transform.position;
        }

        public override void ResetState()
        {
            StopAllCoroutines();
            // A parent of boat means the reset came mid-bob, so both are handed back to the
            // parents saved in BoatBuoyancy.
            if (zucko.transform.parent == boat)
            {
                zucko.transform.SetParent(zuckoParent);
                ball.transform.SetParent(ballParent);
            }
            zoneToActivate.enabled = true;
            boat.transform.position = boatPosition;
            boatReflection.transform.position = boatReflectionPosition;
        }

        public override bool IsControlObjectTriggered(Collider2D col)
        {
            // Only the collider's transform position is tested, not its bounds.
            return zoneToActivate.enabled && zoneToActivate.OverlapPoint(col.transform.position);
        }

        public override void ExecuteControl()
        {
            zoneToActivate.enabled = false;
            
            StartCoroutine(cameraController.MoveCameraSmooth(cameraController.GetBestCameraPositionNextBallPos(ball.transform.position), 3f));

            // The bobbing starts only in the completion callback, after zucko reaches the ball.
            zucko.MoveToBall(ball.transform.position, null, () => StartCoroutine(BoatBuoyancy()));
        }

        private IEnumerator BoatBuoyancy()
        {
            zuckoParent = zucko.transform.parent;
            ballParent = ball.transform.parent;

            zucko.transform.SetParent(boat);
            ball.transform.SetParent(boat);

            zucko.Balance();
            // Each move starts where the previous one ended. The offsets -0.1, +0.085, -0.04,
            // +0.035 and -0.01 sum to -0.03, so the boat settles 0.03 units lower after 3.4 s in
            // total.
            yield return StartCoroutine(BuoyancyMove(-0.1f, 0.7f));
            yield return StartCoroutine(BuoyancyMove(0.085f, 0.7f));
            yield return StartCoroutine(BuoyancyMove(-0.04f, 0.7f));
            yield return StartCoroutine(BuoyancyMove(0.035f, 0.9f));
            yield return StartCoroutine(BuoyancyMove(-0.01f, 0.4f));

            zucko.transform.SetParent(zuckoParent);
            ball.transform.SetParent(ballParent);
            ControlFinished();
        }

        /// <summary>
        /// Eases the boat by distance along world up over time seconds and mirrors the offset on
        /// the reflection.
        /// </summary>
        private IEnumerator BuoyancyMove(float distance, float time)
        {
            Vector3 startBoatPosition = boat.transform.position;
            Vector3 startReflectionPosition = boatReflection.transform.position;
            float startTime = Time.time;
            float ratio = (Time.time - startTime) / time;
            while (ratio < 1)
            {
                float multiplicator = distance * Commons.CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(ratio);
                boat.transform.position = startBoatPosition + multiplicator * Vector3.up;
                boatReflection.transform.position = startReflectionPosition - multiplicator * Vector3.up;
                yield return null;
                ratio = (Time.time - startTime) / time;
            }
            // The loop stops on the last frame with a ratio below 1, so the final offset is set
            // exactly here. A zero time makes the first ratio NaN and comes straight here.
            boat.transform.position = startBoatPosition + distance * Vector3.up;
            boatReflection.transform.position = startReflectionPosition - distance * Vector3.up;
            yield return null;
        }
    }
}
