/*
 * Runs an ambient squirrel that crosses or peeks in from the screen edges at random, and steals
 * the ball when the hazard fires. RandomRun loops from Start. StealBall stops it, chases the
 * moving ball, hides it and runs off to a random limit; it then calls HazardFinished, shows the
 * ball again and restarts RandomRun. isStealingBall keeps a second steal from starting while one
 * runs.
 */
using System.Collections;
using UnityEngine;
namespace Gameplay.ActiveSceneElements.Implementations
{
    public class SquirrelHazard : InstantHazard
    {
        private static readonly WaitForSeconds _UPDATE_DELAY = new WaitForSeconds(DELAY_TIME);
        private static readonly WaitForSeconds _SHORT_WAIT = new WaitForSeconds(0.5f);
        private static readonly WaitForSeconds _LONG_WAIT = new WaitForSeconds(1f);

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
        private SquirrelBallAnimController ballEffect;

        private bool isStealingBall;

        private Vector3 leftLimitPosition;
        private Vector3 rightLimitPosition;

        /// <summary>
        /// Handle of the live RandomRun, so StealBall can stop that exact coroutine; it is replaced
        /// on each restart.
        /// </summary>
        private Coroutine randomRun;

        void Start()
        {
            leftLimitPosition = leftPosition.position;
            rightLimitPosition = rightPosition.position;
            randomRun = StartCoroutine(RandomRun());
        }

        private IEnumerator RandomRun()
        {
            // enabled is checked only at the start of each cycle.
            while (this.enabled)
            {
                // Idles 5 to 10 s in 0.1 s steps; 7.25 s becomes about 73 polls.
                for (float waitTime = Random.Range(5f, 10f); waitTime > 0; waitTime -= DELAY_TIME)
                {
                    yield return _UPDATE_DELAY;
                }

                // forward means starting at the left limit, and the squirrel is placed there
                // instantly.
                bool forward = Random.value > 0.5;
                squirrel.transform.position = GetGroundPosition(forward ? leftLimitPosition : rightLimitPosition);

                if (Random.value > 0.5f)
                {
                    // Peek: run 1 to 2 units inward from the start side, tease, wait 0.5 or 1 s
                    // and run back.
                    Vector3 forwardPosition = forward ? leftLimitPosition + Vector3.right * (Random.value + 1) : rightLimitPosition - Vector3.right * (Random.value + 1);
                    squirrel.PlayRunAudio();
                    squirrel.RunTo(forwardPosition);
                    while (squirrel.IsRunning)
                    {
                        yield return _UPDATE_DELAY;
                    }

                    squirrel.PlayTease();
                    yield return Random.value > 0.5 ? _SHORT_WAIT : _LONG_WAIT;

                    squirrel.PlayRunAudio();
                    squirrel.RunTo(GetGroundPosition(forward ? leftLimitPosition : rightLimitPosition));
                } 
                else
                {
                    // Otherwise the squirrel crosses to the opposite limit.
                    squirrel.PlayRunAudio();
                    squirrel.RunTo(GetGroundPosition(forward ? rightLimitPosition : leftLimitPosition));
                }

                while (squirrel.IsRunning)
                {
                    yield return _UPDATE_DELAY;
                }

                squirrel.StopSound();
            }
        }

        public override void ExecuteHazard()
        {
            if (!isStealingBall)
            {
                // StartCoroutine runs StealBall up to its first yield at once, so isStealingBall
                // is already true when this returns.
                StartCoroutine(StealBall());
            }
        }

        private IEnumerator StealBall()
        {
            StopCoroutine(randomRun);
            squirrel.PlayAngryRunAudio();
            isStealingBall = true;
            ball.SetMovingInHazard();

            // Each of these two rolls passes about 30% of the time, adding a pause and a decoy
            // run.
            if (Random.value > 0.7)
            {
                yield return _SHORT_WAIT;
            }

            if (Random.value > 0.7)
            {
                squirrel.PlayAngryRunAudio();
                squirrel.RunTo(GetGroundPosition((leftLimitPosition + rightLimitPosition)/2 + Vector3.right * (2 * (Random.value - 0.5f))));
                yield return _LONG_WAIT;
                squirrel.Stop();
                squirrel.PlayTease();
                yield return _SHORT_WAIT;
            }

            // Every 0.1 s the chase either starts a new run or retargets the current one to the
            // ball's latest ground position, until the squirrel is within about 0.32 units.
            while ((ball.transform.position - squirrel.transform.position).sqrMagnitude > 0.1f)
            {
                if (!squirrel.IsRunning)
                {
                    squirrel.PlayAngryRunAudio();
                    squirrel.RunTo(GetGroundPosition(ball.transform.position));
                } else
                {
                    squirrel.UpdateDestination(GetGroundPosition(ball.transform.position));
                }
                yield return _UPDATE_DELAY;
            }

            // The escape side is a 50/50 pick, and the effect's bool is true when the squirrel
            // will run right.
            Vector3 destinationPosition = GetGroundPosition(Random.value > 0.5f ? leftLimitPosition : rightLimitPosition);

            ball.HideBall();
            ball.StopMoving();

            ballEffect.PlayBallAnimation(squirrel.transform.position, destinationPosition.x > squirrel.transform.position.x);

            squirrel.PlayAngryRunAudio();
            squirrel.PlayEatBallSound();
            VeldeFen.GolfClubWasteland.Gameplay.AchievementImplementation.AnimalLover.Feed(VeldeFen.GolfClubWasteland.Gameplay.AchievementImplementation.AnimalLover.Animal.SQUIRREL);

            squirrel.RunTo(destinationPosition);
            while (squirrel.IsRunning)
            {
                yield return _UPDATE_DELAY;
            }

            squirrel.StopSound();

            // HazardFinished is reported before the ball is shown again and the idle loop
            // restarts.
            HazardFinished();

            ball.ShowBall();
            isStealingBall = false;
            randomRun = StartCoroutine(RandomRun());
        }

        private Vector3 GetGroundPosition(Vector3 positionToRunTo)
        {
            positionToRunTo.y = squirrel.transform.position.y;
            return positionToRunTo;
        }
    }
}
