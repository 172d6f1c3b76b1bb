/*
 * Drives a looping conveyor where barrel hands move by currentSpeed each physics step and empty
 * arms move the opposite way, both wrapping between the two limits. switchPressed cycles direction
 * from left to right to off and back to left. It also sets a transition time over which
 * AdjustCurrentSpeed eases currentSpeed linearly from its old value to direction times speed.
 * Turning off collapses the hands, disables the PlatformKepper components and stops the factory
 * sound, and turning on undoes all three. Start builds the hands and arms and must run before
 * SetInitialPosition.
 */
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class CarryingMechanismController : MonoBehaviour
{
    [SerializeField] private GameObject armWithBarrel;
    [SerializeField] private GameObject armEmpty;
    [SerializeField] private Transform leftLimit;
    [SerializeField] private Transform rightLimit;
    [SerializeField] [Range(0, 30)] private float speed;
    [SerializeField] private int numberOfHands;
    [SerializeField] private StudioEventEmitter factorySound;

    private int direction; // -1 je pomeranje u levo, 0 je ugaseno, 1 je pomeranje u desno

    private float currentSpeed;
    private float wholeTransitionTime;

    private List<CarryingBarrelHand> carryingBarrelhands;
    private List<GameObject> emptyArms;
    PlatformKepper[] platformKeppers;

    private float transitionTime;
    private float speedDifference;

    // Start is called before the first frame update
    private void Start()
    {
        direction = -1;
        currentSpeed = direction * speed;

        carryingBarrelhands = new List<CarryingBarrelHand>();
        emptyArms = new List<GameObject>();

        // Same even spacing as the bag line; hands take the right limit's y, arms keep the
        // template arm's own y.
        float gap = (rightLimit.position - leftLimit.position).magnitude / numberOfHands;
        armWithBarrel.transform.position = new Vector2(rightLimit.position.x, rightLimit.position.y);
        carryingBarrelhands.Add(armWithBarrel.GetComponent<CarryingBarrelHand>());
        emptyArms.Add(armEmpty);
        armEmpty.transform.position = new Vector2(rightLimit.position.x, armEmpty.transform.position.y);
        for (int i = 1; i < numberOfHands; i++)
        {
            GameObject handWithBarrel = Instantiate(armWithBarrel, new Vector2(rightLimit.position.x - gap * i, rightLimit.position.y), Quaternion.identity);
            carryingBarrelhands.Add(handWithBarrel.GetComponent<CarryingBarrelHand>());
            emptyArms.Add(Instantiate(armEmpty, new Vector2(rightLimit.position.x - gap * i, armEmpty.transform.position.y), Quaternion.identity));
        }
        // PlatformKepper components are found once here, so any created later are not toggled.
        platformKeppers = FindObjectsOfType<PlatformKepper>();
    }

    public void SetInitialPosition()
    {
        direction = -1;
        currentSpeed = direction * speed;
        // Zero transition time means no easing runs, so the speed is set straight to full leftward
        // speed.
        transitionTime = 0;

        foreach (var hand in carryingBarrelhands)
        {
            // Expand(0) snaps each hand open in the same call, without any animation.
            hand.Expand(0);
        }
        foreach (var platformKepper in platformKeppers)
        {
            platformKepper.enabled = true;
        }
        factorySound.Play();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void FixedUpdate()
    {
        MoveAllChildren(Time.fixedDeltaTime);
    }

    private void MoveAllChildren(float deltaTime)
    {
        AdjustCurrentSpeed(deltaTime);
        Vector3 distance = new Vector3(deltaTime * currentSpeed, 0, 0);
        foreach (var hand in carryingBarrelhands)
        {
            hand.transform.position += distance;
            // Only the limit on the side the hands move to is checked; at rest, hands check the
            // right limit.
            if (currentSpeed < 0)
            {
                if (hand.transform.position.x < leftLimit.position.x)
                {
                    hand.transform.position = new Vector3(rightLimit.position.x + hand.transform.position.x - leftLimit.position.x, hand.transform.position.y, 0);
                }
            }
            else
            {
                if (hand.transform.position.x > rightLimit.position.x)
                {
                    hand.transform.position = new Vector3(leftLimit.position.x + hand.transform.position.x - rightLimit.position.x, hand.transform.position.y, 0);
                }
            }
        }
        // Arms move by minus distance, opposite to the hands, so the checked limit flips: left
        // when currentSpeed is positive, right otherwise.
        foreach (var arm in emptyArms)
        {
            arm.transform.position -= distance;
            if (currentSpeed > 0)
            {
                if (arm.transform.position.x < leftLimit.position.x)
                {
                    arm.transform.position = new Vector3(rightLimit.position.x + arm.transform.position.x - leftLimit.position.x, arm.transform.position.y, 0);
                }
            }
            else
            {
                if (arm.transform.position.x > rightLimit.position.x)
                {
                    arm.transform.position = new Vector3(leftLimit.position.x + arm.transform.position.x - rightLimit.position.x, arm.transform.position.y, 0);
                }
            }
        }
    }

    private void AdjustCurrentSpeed(float deltaTime)
    {
        if (transitionTime != 0)
        {
            // A zero speedDifference marks a transition that hasn't started yet, so the first step
            // captures the gap and the total time. Example: speed 10 going from -10 to 10 over 3 s
            // gives a gap of -20, and after 1.5 s the speed is 10 + (-20 × 1.5) / 3 = 0.
            if (speedDifference == 0)
            {
                speedDifference = currentSpeed - direction * speed;
                wholeTransitionTime = transitionTime;
            }
            transitionTime -= deltaTime;
            // Clamping to zero makes the last step land exactly on the target speed and ends the
            // transition.
            if (transitionTime < 0)
            {
                transitionTime = 0;
            }
            currentSpeed = direction * speed + (speedDifference * transitionTime) / wholeTransitionTime;
            if (transitionTime == 0)
            {
                speedDifference = 0;
            }
        }
    }

    /// <summary>
    /// Returns the new direction: right (1) eases to a stop over 1 s, left (-1) reverses to the
    /// right over 3 s, off (0) restarts to the left over 1 s.
    /// </summary>
    public int switchPressed()
    {
        switch (direction)
        {
            case 1:
                TurnOffSystem();
                transitionTime = 1f;
                break;
            case -1:
                direction = 1;
                transitionTime = 3f;
                break;
            case 0:
                TurnOnSystem();
                transitionTime = 1f;
                break;
        }
        // Resetting this makes the next step measure the gap from the current speed, even when a
        // transition is still running.
        speedDifference = 0;
        return direction;
    }

    private void TurnOffSystem()
    {
        foreach (var hand in carryingBarrelhands)
        {
            // Hands fold over one second while the conveyor eases to a stop over the same time.
            hand.Collapse(1f);
        }
        foreach (var platformKepper in platformKeppers)
        {
            platformKepper.enabled = false;
        }
        direction = 0;
        factorySound.Stop();
    }

    private void TurnOnSystem()
    {
        foreach (var hand in carryingBarrelhands)
        {
            hand.Expand(1f);
        }
        foreach (var platformKepper in platformKeppers)
        {
            platformKepper.enabled = true;
        }
        direction = -1;
        factorySound.Play();
    }
}
