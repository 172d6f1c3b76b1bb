/*
 * Makes a forest kid keep fleeing ahead of the player along a path. Update is a state machine.
 * NOT_SET places the kid one unit past the right camera edge. CROUCH and WAITING wait until the
 * player gets within boyRunDistance, then play transitions that end in ESCAPING. ESCAPING moves
 * right along the path until the player falls 15 units behind or the kid passes finalPosition.
 * CHANGING holds the kid while an animation callback is pending. GoBackToPlayer starts a short
 * walk back and then calls the caller's callback. Each flight shortens the trigger distance.
 */
using UnityEngine;

public class KidInForest : KidAnimationController
{
    private const float SPEED = 3f;
    private const float BACK_SPEED = 4f;
    private const int NUMBER_OF_RUNS = 5;

    [SerializeField]
    private Transform finalPosition;

    private EndSceneController endSceneController;
    private CameraController cameraController;
    private ZuckoController player;
    private BoyState state;
    private float timeToSwitch;
    private float boyRunDistance;
    private float distanceReduceStep = 1;
    /// <summary>
    /// Callback from GoBackToPlayer, run when the walk back ends.
    /// </summary>
    private System.Action goingBackFinished;

    protected override void Start()
    {
        base.Start();
        endSceneController = FindObjectOfType<EndSceneController>();
        player = FindObjectOfType<ZuckoController>();
        Camera.main.TryGetComponent(out cameraController);
        StartCrouchLoop();
        state = BoyState.NOT_SET;
        boyRunDistance = cameraController.GetHorizontalCameraWidth();
        // For example, a camera width of 14 gives a step of 14 / 7 = 2. The distance then goes 12,
        // 10, 8, 6, 4 over five flights and stays at the floor of 4 after that.
        distanceReduceStep = boyRunDistance / (NUMBER_OF_RUNS + 2);
        // Facing left means facing the player; the kid turns right only once he starts escaping.
        this.transform.right = Vector3.left;
    }

    

    public override void ResetState()
    {
        state = BoyState.NOT_SET;
        StartCrouchLoop();
        transform.right = Vector3.left;
        // The step from Start is kept. The position is set again by the NOT_SET branch on the next
        // Update.
        boyRunDistance = cameraController.GetHorizontalCameraWidth();
    }

    private void SetInitialPosition()
    {
        transform.position = endSceneController.GetPathPosition(new Vector2(cameraController.GetRightCameraLimitX() + 1, 0));
    }

    private void Update()
    {
        switch (state)
        {
            case BoyState.NOT_SET:
                SetInitialPosition();
                state = BoyState.CROUCH;
                break;

            case BoyState.CROUCH:
                // True once the player's x is less than boyRunDistance to the left of the kid, or
                // past him.
                if (player.GetPosition().x > transform.position.x - boyRunDistance)
                {
                    state = BoyState.CHANGING;
                    // The callbacks are nested, so StandToRun begins only after CrouchToStand
                    // completes. ESCAPING and turning right wait until the run transition
                    // completes.
                    CrouchToStand(() => StandToRun(() =>
                    {
                        state = BoyState.ESCAPING;
                        transform.right = Vector3.right;
                    }));
                    // The distance shrinks when the flight is triggered, so the next trigger
                    // already uses the shorter distance.
                    ReduceBoyRunDistance();
                }
                break;

            case BoyState.WAITING:
                if (player.GetPosition().x > transform.position.x - boyRunDistance)
                {
                    state = BoyState.CHANGING;
                    StandToRun(() =>
                    {
                        state = BoyState.ESCAPING;
                        transform.right = Vector3.right;
                    });
                    ReduceBoyRunDistance();
                }
                break;

            case BoyState.ESCAPING:
                // The kid moves 3 units per second to the right, and each step is projected back
                // onto the path.
                transform.position = endSceneController.GetPathPosition(transform.position + SPEED * Time.deltaTime * Vector3.right);
                // Leaving the player 15 units behind makes the kid stop and wait, except when
                // IsFinal reports the final stretch.
                if (player.GetPosition().x < transform.position.x - 15 && !endSceneController.IsFinal())
                {
                    state = BoyState.CHANGING;
                    RunToStand(() =>
                    {
                        state = BoyState.WAITING;
                        transform.right = Vector3.left;
                    });
                }
                // This check runs after the first, so if both hold in one frame, this RunToStand
                // takes over track 0. Its callback leads to WAITING_FOR_PLAYER, a state Update
                // leaves alone.
                if (transform.position.x > finalPosition.position.x)
                {
                    state = BoyState.CHANGING;
                    RunToStand(() =>
                    {
                        state = BoyState.WAITING_FOR_PLAYER;
                        transform.right = Vector3.left;
                    });
                }
                break;

            case BoyState.GOING_BACK:
                timeToSwitch -= Time.deltaTime;
                // timeToSwitch starts at 1.9, so the kid moves only after the first 0.4 s. For 1.5
                // s he moves at 4 / 10 = 0.4 units per second, about 0.6 units in total.
                if (timeToSwitch > 0 && timeToSwitch < 1.5f)
                {
                    transform.position = endSceneController.GetPathPosition(transform.position - Vector3.right * BACK_SPEED * Time.deltaTime / 10f);
                }
                if (timeToSwitch <= 0)
                {
                    state = BoyState.FINISHED;
                    // The callback runs in the same frame, without waiting for any animation.
                    StopWalking();
                    goingBackFinished?.Invoke();
                }
                break;

            default:
                break;
        }
    }

    private void ReduceBoyRunDistance()
    {
        boyRunDistance -= distanceReduceStep;
        if (boyRunDistance < distanceReduceStep * 2)
        {
            boyRunDistance = distanceReduceStep * 2;
        }
    }

    internal void GoBackToPlayer(System.Action finished)
    {
        // The state is overwritten whatever it was, even in the middle of a transition.
        state = BoyState.GOING_BACK;
        timeToSwitch = 1.9f;
        StartWalking();
        goingBackFinished = finished;
    }

    private enum BoyState
    {
        NOT_SET, WAITING, ESCAPING, CROUCH, CHANGING, FINISHED, WAITING_FOR_PLAYER, GOING_BACK
    };
}
