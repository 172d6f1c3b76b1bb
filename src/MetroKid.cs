/*
 * Makes a metro kid wait crouched. When DoRunAwaySequence is called he stands, waits 2 s, looks
 * around, waits 0.75 s, then runs right at 3 units per second. He deactivates his GameObject once
 * past disapearTransform. ResetState cancels pending steps, reactivates him and puts him back at
 * the position saved in Start.
 */
using UnityEngine;

public class MetroKid : KidAnimationController
{
    [Header("Metro specific")] 
    [SerializeField]
    private Transform disapearTransform;

    private bool startedRunning;
    private const float SPEED = 3f;

    private Vector3 initialScenePosition;

    protected override void Start()
    {
        base.Start();
        initialScenePosition = transform.position;
        // Runs after the position is saved, so the reset restores it.
        ResetState();
    }


    public override void ResetState()
    {
        // Cancels pending Invoke steps so a sequence cut off by a reset does not go on running.
        CancelInvoke();
        StartCrouchLoop();
        transform.right = Vector3.left;
        startedRunning = false;
        gameObject.SetActive(true);
        this.transform.position = initialScenePosition;
    }

    private void Update()
    {
        if (startedRunning)
        {
            transform.position += SPEED * Time.deltaTime * Vector3.right;
            if (transform.position.x > disapearTransform.position.x)
            {
                gameObject.SetActive(false);
            }
        }
    }

    public void DoRunAwaySequence()
    {
        // Each step is scheduled from the previous animation's completion, so the delays count
        // from the end of each animation.
        CrouchToStand(() => Invoke(nameof(LookAroundAndRunaway), 2f));
    }

    private void LookAroundAndRunaway()
    {
        LookAround(() => Invoke(nameof(Runaway), 0.75f));
    }

    private void Runaway()
    {
        StandToRun(() =>
        {
            startedRunning = true;
            transform.right = Vector3.right;
        });
    }
}
