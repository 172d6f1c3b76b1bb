/*
 * Drives a seagull that idles or paces until the player or a ball comes close, then takes off and
 * flies away. Start and ResetState both go through InitStartState, which queues one idle clip;
 * when that clip completes, DecideNextLoop runs and chains itself onto each new clip, picking the
 * next one at random and setting currentState. FixedUpdate reads currentState on every physics
 * step to check the player's distance, walk the bird or steer its flight. FlyOff switches to
 * FLYING, which ends the idle chain. The flight velocity is only set when the take-off clip
 * completes, and the bird is deactivated once it crosses the horizontal limits.
 */
using UnityEngine;

public class SeagullController : SeagullAnimController
{

    private const string FLY_OFF = "event:/Animals/Gulls_Fly_Away";

    /// <summary>
    /// IDLE and IDLE_MOVING both let the player scare the bird, but only IDLE_MOVING moves it.
    /// FLYING lasts until ResetState.
    /// </summary>
    private enum States
    {
        IDLE,
        IDLE_MOVING,
        FLYING,
    }

    /// <summary>
    /// Only the x positions of these two corners are read, in the FLYING branch of FixedUpdate.
    /// </summary>
    [Header("Disappear boundaries")]
    [SerializeField] private Transform lowerLeftCornerLimit;
    [SerializeField] private Transform upperRightCornerLimit;
    /// <summary>
    /// Extra world units past each corner before the bird is hidden.
    /// </summary>
    private const int CAMERA_BOUNDS_OFFSET = 1;

    /// <summary>
    /// When false, DecideNextLoop can only pick the three idle clips.
    /// </summary>
    [SerializeField] private bool walkEnabled;
    [SerializeField] private Transform leftWalkLimit;
    [SerializeField] private Transform rightWalkLimit;
    private const float WALKING_SPEED = 0.5f;

    /// <summary>
    /// Stays zero from FlyOff until the take-off clip completes, so the FLYING branch leaves the
    /// bird in place meanwhile.
    /// </summary>
    private Vector2 flyingSpeed;
    /// <summary>
    /// Seconds left in the climbing phase. When it drops below zero, the flight turns horizontal.
    /// </summary>
    private float timeToTurn;
    /// <summary>
    /// Signed speed: positive walks right, negative walks left. Its magnitude is always
    /// WALKING_SPEED.
    /// </summary>
    private float walkingSpeed;
    private States currentState;


    private PlayerPositionInterface player;

    // Start is called before the first frame update
    private void Start()
    {
        spineAnimationState = skeletonAnimation.AnimationState;
        player = FindObjectOfType<ZuckoController>();

        InitStartState();

        // Without both limits, the reversal check in FixedUpdate is skipped, so a walking bird
        // keeps going in one direction.
        if (walkEnabled && ( leftWalkLimit == null || rightWalkLimit == null ))
        {
            VeldeFen.Debug.Log.E("Missing walk limits, seagull will go anywhere!!!");
        }
    }

    private void InitStartState()
    {

        // The random 0–2 s delay staggers the first idle clip. Its Complete handler starts the
        // DecideNextLoop chain.
        spineAnimationState.AddAnimation(0, idle3AnimationName, false, Random.Range(0f, 2f)).Complete += a => DecideNextLoop();

        // Clearing the speed matters after a reset, since FixedUpdate only moves a flying bird
        // when this is non-zero.
        flyingSpeed = Vector2.zero;
        currentState = States.IDLE;
    }

    private void FixedUpdate()
    {
        switch (currentState)
        {
            case States.FLYING:
                {
                    if (flyingSpeed.magnitude > 0)
                    {
                        Vector2 speedThisCycle = flyingSpeed * Time.fixedDeltaTime;
                        transform.position += new Vector3(speedThisCycle.x, speedThisCycle.y, 0);

                        timeToTurn -= Time.fixedDeltaTime;
                        if (timeToTurn < 0)
                        {
                            // Keeps the horizontal sign and the full speed but drops the vertical
                            // part, so (1.8, 2.4) becomes (3, 0).
                            flyingSpeed = new Vector2((flyingSpeed.x < 0 ? -1 : 1) * flyingSpeed.magnitude, 0);
                            // A large value, so the turn effectively happens once per flight.
                            timeToTurn = 1000;
                        }

                        // Only x is tested, so a bird that leaves above or below the corners stays
                        // active.
                        if (transform.position.x > upperRightCornerLimit.position.x + CAMERA_BOUNDS_OFFSET
                                || transform.position.x < lowerLeftCornerLimit.position.x - CAMERA_BOUNDS_OFFSET)
                        {
                            gameObject.SetActive(false);
                        }
                    }
                    break;
                }
            case States.IDLE:
                // The scare radius is 1.2 world units.
                if ((transform.position - player.GetPosition()).magnitude < 1.2f)
                {
                    FlyOff();
                }
                break;
            case States.IDLE_MOVING:
                if ((transform.position - player.GetPosition()).magnitude < 1.2f)
                {
                    FlyOff();
                    break;
                }
                transform.position += Vector3.right * (walkingSpeed * Time.fixedDeltaTime);
                // The bird reverses only after it has stepped past a limit, and it faces the new
                // direction.
                if (rightWalkLimit != null && leftWalkLimit != null
                        && (transform.position.x > rightWalkLimit.position.x || transform.position.x < leftWalkLimit.position.x))
                {
                    walkingSpeed *= -1;
                    SetOrientation(walkingSpeed > 0);
                }
                break;
        }
    }

    /// <summary>
    /// Undoes a flight: restores the scene position, resets the animation speed changed by FlyOff,
    /// restarts the idle chain and reactivates an object hidden after leaving the limits.
    /// </summary>
    public override void ResetState()
    {
        transform.position = intialScenePosition;
        spineAnimationState.TimeScale = 1f;

        InitStartState();

        gameObject.SetActive(true);
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        // The state check stops a second ball hit from restarting the take-off mid-flight.
        if (col.tag.Equals("Ball") && currentState != States.FLYING)
        {
            FlyOff();
        }
    }

    private void FlyOff()
    {
        // Set before the animation starts, so FixedUpdate and DecideNextLoop drop idle behaviour
        // at once.
        currentState = States.FLYING;

        spineAnimationState.SetAnimation(0, startFlightAnimationName, false).Complete += a =>
        {
            float direction = Random.value > 0.5f ? 1 : -1;
            // Before normalizing, x is 0.2–1 with a random sign and y is 0.5–1, so the bird always
            // climbs. For example, (0.6, 0.8) normalizes to itself and becomes (1.8, 2.4) at speed
            // 3.
            flyingSpeed = new Vector2(Random.Range(0.2f, 1f) * direction, Random.Range(0.5f, 1f));
            flyingSpeed.Normalize();
            flyingSpeed *= Random.Range(2f, 4f);
            SetOrientation(flyingSpeed.x > 0);

            timeToTurn = Random.Range(0.5f, 1f);

            // Speeds of 2–4 give a TimeScale of 0.9–1.3. Speed 3 gives 0.5 + 0.6 = 1.1.
            spineAnimationState.TimeScale = 0.5f + flyingSpeed.magnitude / 5;
        };
        // A delay of 0 queues the looping flight clip right after the take-off clip ends.
        spineAnimationState.AddAnimation(0, flightLoopAnimationName, true, 0);

        PlaySound(FLY_OFF);
    }

    private void SetOrientation(bool forward)
    {
        transform.localScale = forward ? Commons.CommonConstants.HORIZONTAL_FORWARD_ORIENTATION : Commons.CommonConstants.HORIZONTAL_BACKWARD_ORIENTATION;
    }

    private void DecideNextLoop()
    {
        // Returning here ends the chain: no new clip is set and no new Complete handler is
        // attached.
        if (currentState == States.FLYING)
        {
            return;
        }

        Spine.TrackEntry nextLoopEntry;
        // The integer Random.Range excludes its upper bound, so it picks cases 0–2 when walking is
        // off and 0–4 when it is on, each equally likely.
        switch (Random.Range(0, 3 + (walkEnabled ? 2 : 0)))
        {
            case 0:
                nextLoopEntry = spineAnimationState.SetAnimation(0, idle1AnimationName, false);
                currentState = States.IDLE;
                break;
            case 1:
                nextLoopEntry = spineAnimationState.SetAnimation(0, idle2AnimationName, false);
                currentState = States.IDLE;
                break;
            case 2:
                nextLoopEntry = spineAnimationState.SetAnimation(0, idle3AnimationName, false);
                currentState = States.IDLE;
                break;
            case 3:
                nextLoopEntry = spineAnimationState.SetAnimation(0, walk1AnimationName, false);
                currentState = States.IDLE_MOVING;
                walkingSpeed = WALKING_SPEED * (Random.value > 0.5f ? 1 : -1);
                SetOrientation(walkingSpeed > 0);
                break;
            case 4:
                nextLoopEntry = spineAnimationState.SetAnimation(0, walk2AnimationName, false);
                currentState = States.IDLE_MOVING;
                walkingSpeed = WALKING_SPEED * (Random.value > 0.5f ? 1 : -1);
                SetOrientation(walkingSpeed > 0);
                break;
            default:
                nextLoopEntry = spineAnimationState.SetAnimation(0, idle1AnimationName, false);
                currentState = States.IDLE;
                break;
        }

        nextLoopEntry.Complete += a => DecideNextLoop();
    }

    private void PlaySound(string eventName)
    {
        // The instance follows the transform while it plays. Releasing it right after start lets
        // FMOD free it once the sound ends.
        FMOD.Studio.EventInstance currentEvent = FMODUnity.RuntimeManager.CreateInstance(eventName);
        FMODUnity.RuntimeManager.AttachInstanceToGameObject(currentEvent, transform, null);
        currentEvent.start();
        currentEvent.release();
    }

}
