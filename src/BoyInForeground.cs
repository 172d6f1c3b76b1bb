/// <summary>
/// Keeps a boy standing for three seconds and then plays the stand-to-crouch transition, after
/// which he stays crouched. Update counts down only in STANDING. CHANGING stops the transition from
/// restarting until its Spine completion callback sets CROUCH, a state Update ignores. ResetState
/// moves him back and restarts the countdown.
/// </summary>
public class BoyInForeground : KidAnimationController
{
    private BoyState state;
    private float switchTime;

    protected override void Start()
    {
        base.Start();
        StartStandingLoop();
        switchTime = 3;
        state = BoyState.STANDING;
    }

    private void Update()
    {
        switch (state)
        {
            case BoyState.STANDING:
                switchTime -= UnityEngine.Time.deltaTime;
                if (switchTime < 0)
                {
                    state = BoyState.CHANGING;
                    StandToCrouch(() => state = BoyState.CROUCH);
                }
                break;
            default:
                break;
        }
    }

    public override void ResetState()
    {
        this.transform.position = intialScenePosition;
        StartStandingLoop();
        switchTime = 3;
        state = BoyState.STANDING;
    }

    private enum BoyState
    {
        CROUCH, MOVING, STANDING, CHANGING
    }
}
