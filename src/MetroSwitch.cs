/*
 * Handles a metro scene where the ball reaching the train roof moves the topRight and flag
 * transforms to their second positions. When the ball enters the trigger, bottomLeft moves, the
 * reverb zone slowly turns on and the radio loses signal. Update turns the reverb off and restores
 * the signal once the player passes the exit x. ExecuteControl disables the two safe colliders and
 * runs a cinematic camera move that ends in the kid's run-away sequence. It also walks the player
 * to the ball, who yells and waves before ControlFinished; ResetState restores the positions saved
 * in Start.
 */
using VeldeFen.GolfClubWasteland.Audio;
using UnityEngine;

public class MetroSwitch : ControlObjectFinished
{
    [SerializeField] private Transform bottomLeft;

    [SerializeField] private Transform topRight;

    [SerializeField] private Transform secondBottomLeft;
    [SerializeField] private Transform secondTopRight;

    [SerializeField] private Collider2D safeCollider1;

    [SerializeField] private Collider2D safeCollider2;

    [SerializeField] private GameObject flag;

    [SerializeField] private Transform secondFlagPosition;

    [SerializeField] private Collider2D trainRoof;


    [SerializeField] private Transform bestCameraTransform;
    [SerializeField] private FmodReverbZone reverbZone;
    [SerializeField] private Transform exitPosition;

    private bool switchOccured;

    private CameraController camController;

    private TheBall ball;
    private MetroKid boy;

    private const float DESIRED_Z = -22f;

    private Vector3 initialTopRightPosition;
    private Vector3 initialFlagPosition;
    private Vector3 initialBottomRighPosition;

    // Start is called before the first frame update
    void Start()
    {
        ball = FindObjectOfType<TheBall>();
        boy = FindObjectOfType<MetroKid>();
        Camera.main.TryGetComponent(out camController);
        switchOccured = false;
        initialTopRightPosition = topRight.position;
        initialFlagPosition = flag.transform.position;
        // Holds bottomLeft's starting position, which ResetState restores.
        initialBottomRighPosition = bottomLeft.position;
        reverbZone.SwitchInstant(false);
    }

    public override void ResetState()
    {
        switchOccured = false;
        safeCollider1.enabled = true;
        safeCollider2.enabled = true;
        topRight.position = initialTopRightPosition;
        bottomLeft.position = initialBottomRighPosition;
        flag.transform.position = initialFlagPosition;

        if (reverbZone.IsOn)
        {
            Radio.instance.SignalEstablished();
            reverbZone.SwitchInstant(false);
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // The reverb check keeps repeated ball entries from restarting the sequence while the
        // reverb is already on.
        if (other.tag.Equals("Ball") && !switchOccured && !reverbZone.IsOn)
        {
            bottomLeft.position = secondBottomLeft.position;
            reverbZone.SwitchReverbSlowly();
            Radio.instance.SignalLost();
        }
    }

    public override bool IsControlObjectTriggered(Collider2D col)
    {
        // Returns false after the first switch, so the control runs once until ResetState clears
        // switchOccured.
        return !switchOccured && trainRoof.OverlapPoint(ball.transform.position);
    }

    public override void ExecuteControl()
    {
        topRight.position = secondTopRight.position;
        flag.transform.position = secondFlagPosition.position;
        switchOccured = true;
        safeCollider1.enabled = false;
        safeCollider2.enabled = false;

        // The camera move and the player's walk start together; only the walk's arrival leads on
        // to ControlFinished.
        camController.GoToCinematicView(bestCameraTransform.position, DESIRED_Z, 2f, () =>
         {
             boy.DoRunAwaySequence();
         });
        zucko.MoveToBall(ball.transform.position, ZuckoArrived, null, false, false, false);
    }

    private void ZuckoArrived()
    {
        zucko.YellAndWave(ControlFinished);
    }

    // Update is called once per frame
    void Update()
    {
        if (reverbZone.IsOn && zucko.GetPosition().x > exitPosition.position.x)
        {
            reverbZone.SwitchReverbSlowly();
            Radio.instance.SignalEstablished();
        }
    }
}
