/*
 * Runs a foreground kid through one fixed sequence: stand for a while, crouch, run right once a
 * followed object passes a marker, then stand and finish. Update polls the state every frame. Each
 * transition first sets CHANGING and passes a callback to an animation helper from the base class,
 * and that callback sets the next state. Start and ResetState set the same starting values, so a
 * reset replays the whole sequence.
 */
using UnityEngine;

public class RunningBoyInForeground : ForegroundKidAnimationController
{
    private enum BoyState
    {
        CROUCH, MOVING, STANDING, CHANGING, FINISHED
    }

    private const float SPEED = 5f;

    [Header("Movement positions")]
    [SerializeField]
    private Transform chnagePositionTranfsorm;

    [SerializeField]
    private Transform followObjectTranform;

    [SerializeField]
    private Transform finalTranform;

    private float switchTime;

    private BoyState state;

    protected override void Start()
    {
        base.Start();
        StartFenceLoop();
        switchTime = 3f;
        state = BoyState.STANDING;
    }

    public override void ResetState()
    {
        transform.position = intialScenePosition;
        StartFenceLoop();
        switchTime = 3f;
        state = BoyState.STANDING;
    }

    void Update()
    {
        switch (state)
        {
            case BoyState.STANDING: 
                switchTime -= Time.deltaTime;
                // CHANGING and FINISHED have no case, so nothing runs while an animation helper is
                // pending, which stops a transition from being started again on later frames.
                if (switchTime < 0)
                {
                    state = BoyState.CHANGING;
                    FenceToCrouch(2f, delegate {
                        state = BoyState.CROUCH;
                    });
                }
                break;
            case BoyState.CROUCH:
                if (followObjectTranform.position.x > chnagePositionTranfsorm.position.x)
                {
                    state = BoyState.CHANGING;
                    CrouchToRun(delegate {
                        state = BoyState.MOVING;
                    });
                }
                break;
            case BoyState.MOVING:
                transform.position += SPEED * Time.deltaTime * Vector3.right;
                if (transform.position.x > finalTranform.position.x)
                {
                    state = BoyState.CHANGING;
                    RunToStand(delegate {
                        state = BoyState.FINISHED;
                        CrouchAfter(10f);
                    });
                }
                break;
        }
    }
}
