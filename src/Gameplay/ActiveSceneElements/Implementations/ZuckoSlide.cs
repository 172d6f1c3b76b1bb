/*
 * Runs a cutscene when both the ball and the inherited zucko stand inside their trigger boxes. The
 * camera is framed, and zucko walks to the tube entrance. On arrival, a coroutine plays the slide
 * sound, makes zucko look down, moves him into the tube, and teleports him to the exit. It then
 * slides him out over half a second and grants an achievement. A callback from SlideAndUp sends
 * zucko to the ball, and ControlFinished fires only when he reaches it.
 */
using FMODUnity;
using System.Collections;
using UnityEngine;

namespace Gameplay.ActiveSceneElements.Implementations
{
    public class ZuckoSlide : ControlObjectFinished
    {
        private const string SLIDE_SOUND_EVENT = "event:/Golfer/Golfer_Slides_Down_Tube";
        /// <summary>
        /// Cached waits are reused on every run instead of allocating new ones.
        /// </summary>
        private static readonly WaitForSeconds _LOOK_DELAY = new WaitForSeconds(0.3f);
        private static readonly WaitForSeconds _STANDARD_WAIT = new WaitForSeconds(3.0f);
        [SerializeField] private TheBall ball;
        [SerializeField] private BoxCollider2D ballZoneToActivate;
        [SerializeField] private BoxCollider2D zuckoZoneToActivate;
        [SerializeField] private CameraController cameraController;

        [Header("Positions")]
        [SerializeField] private Transform cameraPosition;

        [SerializeField] private Transform walkStart;

        [SerializeField] private Transform slideStart;

        [SerializeField] private Transform slideExitStart;

        [SerializeField] private Transform slideExitEnd;

        /// <summary>
        /// The passed collider is not consulted; the result depends only on both positions lying
        /// inside their boxes.
        /// </summary>
        public override bool IsControlObjectTriggered(Collider2D col)
        {
            return ballZoneToActivate.OverlapPoint(ball.transform.position) &&
                   zuckoZoneToActivate.OverlapPoint(zucko.transform.position);
        }

        public override void ExecuteControl()
        {
            // Camera depth is clamped to -60..-32: a current z of -80 becomes -60, -20 becomes
            // -32, and -45 is kept.
            cameraController.GoToCenterCinematicView(cameraPosition.position,
                Mathf.Clamp(cameraController.transform.position.z, -60f, -32f));

            // Slide starts only from the arrival callback, so the sequence waits for the walk to
            // finish.
            zucko.MoveToBall(walkStart.position, () => { StartCoroutine(Slide()); }, null,
                false, false, false);
        }

        private IEnumerator Slide()
        {
            PlaySoundEvent(SLIDE_SOUND_EVENT);
            yield return _LOOK_DELAY;
            zucko.LookDown();
            yield return _STANDARD_WAIT;
            zucko.MoveZuckoTo(slideStart.position);
            yield return _STANDARD_WAIT;
            zucko.transform.position = slideExitStart.position;
            // SlideAndUp runs alongside the manual position lerp below; when GoToBallAndFinish
            // fires depends on SlideAndUp.
            zucko.SlideAndUp(1f, GoToBallAndFinish);

            var startTime = Time.time;
            Vector3 startPosition = slideExitStart.position;
            Vector3 deltaPosition = slideExitEnd.position - startPosition;

            float percent = 0;
            // Progress is elapsed time over 0.5 s; after 0.25 s percent is 0.5, putting zucko
            // halfway along the exit.
            while ((percent = (Time.time - startTime) / 0.5f) <= 1)
            {
                zucko.transform.position = startPosition + (deltaPosition * percent);
                yield return null;
            }

            // The loop stops once percent exceeds 1, so the position is snapped exactly to the
            // end.
            zucko.transform.position = slideExitEnd.position;
            AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.Slide);
        }

        private void GoToBallAndFinish()
        {
            zucko.MoveToBall(ball.transform.position, ControlFinished, null, false, false, false);
        }

        private void PlaySoundEvent(string eventName)
        {
            var instance = RuntimeManager.CreateInstance(eventName);
            instance.set3DAttributes(RuntimeUtils.To3DAttributes(transform));
            instance.start();
            instance.release();
        }
    }
}
