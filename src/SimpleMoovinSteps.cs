/*
 * Runs an escalator built at runtime from Addressable step prefabs. Start loads and lays out the
 * steps one by one, places the end mask and starts a looping sound, and only then sets isReady, so
 * FixedUpdate does nothing before that. Each physics tick scrolls the steps and, while carrying,
 * lifts the ball or zucko along the stair surface until it passes the end mask's first child.
 * ExecuteControl either carries the ball alone or also brings zucko to ride, with camera moves
 * sequenced through cameraReady and carryingZucko. Trigger callbacks time how long a slow ball
 * lingers before snapping it onto a step.
 */
using Commons;
using FMODUnity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Rendering;

public class SimpleMoovinSteps : ControlObjectResume
{
    private const string WORKING_LOOP = "event:/Props/Escalator_Loop";

    [SerializeField] private AssetReference stepPrefab;
    [SerializeField] private int startCount, middleCount, endCount;
    [SerializeField] private int minOrderInLayer;
    [SerializeField] private float stepWidth, stepVerticalMove;
    [SerializeField] private float speed;
    [SerializeField] private SpriteMask maskStart, maskEnd;
    [SerializeField] private Collider2D triggerCollider;
    [SerializeField] private Collider2D zuckoShouldRideCollider;
    [SerializeField] private float cameraZPozition;

    private Transform steps;
    private TheBall ball;
    private CameraController cameraController;

    private float stepRatio;
    private bool carryingBall;
    private bool zuckoTravel;
    private bool carryingZucko;
    private bool cameraReady;
    private float timeInCollider;
    private float minTimeInCollider;

    FMOD.Studio.EventInstance instance;

    private bool isReady;
    /// <summary>
    /// Every load handle is kept, including failed ones, so OnDestroy can release each of them.
    /// </summary>
    private readonly List<AsyncOperationHandle<GameObject>> stepHandles = new List<AsyncOperationHandle<GameObject>>();

    private IEnumerator Start()
    {
        ball = FindObjectOfType<TheBall>();
        cameraController = FindObjectOfType<CameraController>();

        var curLocalPosition = Vector3.zero;
        // Steps get descending sorting orders from this maximum, so earlier steps draw in front;
        // for example, min 10 with 2+3+2 steps gives orders 17 down to 11.
        var maxOrderInLayer = minOrderInLayer + startCount + middleCount + endCount;

        steps = new GameObject("Generated steps").transform;
        steps.SetParent(transform);
        steps.localPosition = Vector3.zero;

        for (int i = 0; i < startCount + middleCount + endCount; i++)
        {
            // Each load is awaited in turn so that child order matches step index, which MoveSteps
            // and MoveObjectOnSteps rely on.
            yield return StartCoroutine(InstantiateStepAsync(curLocalPosition, maxOrderInLayer, i));

            curLocalPosition += Vector3.right * stepWidth;
            // This selects the rising section: with startCount 2 and middleCount 3, i from 1 to 4
            // adds height, so steps 2 to 5 each sit higher than the step before.
            if (i >= startCount - 1 && i < startCount + middleCount)
            {
                curLocalPosition += Vector3.up * stepVerticalMove;
            }
        }

        maskStart.frontSortingOrder = maxOrderInLayer + 5;
        maskStart.backSortingOrder = minOrderInLayer;

        // The end mask sits where the next step would go, so its first child marks the exit point
        // used throughout.
        maskEnd.transform.localPosition = curLocalPosition;
        maskEnd.frontSortingOrder = minOrderInLayer + 5;
        maskEnd.backSortingOrder = minOrderInLayer;

        // This is the vertical rise per unit of horizontal travel, which MoveSteps uses to keep
        // climbing steps on the slope.
        stepRatio = stepVerticalMove / stepWidth;

        InGameGui.MenuSwitch += MenuSwitch;

        PlaySoundEvent();
        isReady = true;
    }

    private IEnumerator InstantiateStepAsync(Vector3 curLocalPosition, int maxOrderInLayer, int index)
    {
        var handle = Addressables.LoadAssetAsync<GameObject>(stepPrefab);
        stepHandles.Add(handle);

        yield return handle;

        if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded
            && handle.Result != null)
        {
            var step = Instantiate(handle.Result);
            step.gameObject.SetActive(true);
            step.transform.SetParent(steps);
            step.transform.localPosition = curLocalPosition;
            step.GetComponent<SpriteRenderer>().sortingOrder = maxOrderInLayer - index;
        }
        else
        {
            Debug.Log($"Error while instantiating steps: {handle.Status}");
        }

    }

    private void MenuSwitch(bool paused)
    {
        instance.setPaused(paused);
    }

    private void OnDestroy()
    {
        InGameGui.MenuSwitch -= MenuSwitch;
        instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        foreach (var handle in stepHandles)
        {
            Addressables.Release(handle);
        }
    }

    private void FixedUpdate()
    {
        if (!isReady)
        {
            return;
        }

        MoveSteps(Time.fixedDeltaTime);

        if (carryingBall)
        {
            MoveObjectOnSteps(ball.transform, Time.fixedDeltaTime, ball.GetBallRadius());
            // Passing the exit hands the ball back to physics unless zucko is riding, in which
            // case the zucko branch below finishes the control.
            if (ball.transform.position.x > maskEnd.transform.GetChild(0).position.x)
            {
                carryingBall = false;
                if (!zuckoTravel)
                {
                    ball.ContinueMotionFrom(ball.transform.position);
                    ControlFinished();
                }
            }
        }

        if (carryingZucko && cameraReady)
        {
            MoveObjectOnSteps(zucko.transform, Time.fixedDeltaTime, ball.GetBallRadius());
            if (zucko.GetPosition().x > maskEnd.transform.GetChild(0).position.x)
            {
                // Zucko is snapped back to exactly the exit x, removing this tick's overshoot.
                zucko.transform.position += Vector3.right * (maskEnd.transform.GetChild(0).position.x - zucko.GetPosition().x);
                carryingZucko = false;
                zuckoTravel = false;
                ball.ContinueMotionFrom(ball.transform.position);

                zucko.SeFinishTransportation();
                ControlFinished();
            }
        }
    }

    private void MoveObjectOnSteps(Transform objectToMove, float deltaTime, float offset = 0)
    {
        var horizontalMove = speed * deltaTime;
        objectToMove.position += Vector3.right * horizontalMove;

        // Within one step width of the exit, height blends from the last step to the exit point:
        // with stepWidth 1 and 0.25 left to the exit, timeDiff is 0.75, so y is a quarter last
        // step, three quarters exit, plus offset.
        if (objectToMove.position.x + stepWidth > maskEnd.transform.GetChild(0).position.x)
        {
            float timeDiff = 1 - ((maskEnd.transform.GetChild(0).position.x - objectToMove.position.x) / stepWidth);

            // Past the exit the ratio rises above 1; clamping holds the object at exit height.
            if (timeDiff > 1)
            {
                timeDiff = 1;
            }

            objectToMove.position -=
                Vector3.up * (objectToMove.position.y - steps.GetChild(startCount + middleCount + endCount - 1).position.y * (1 - timeDiff) - maskEnd.transform.GetChild(0).position.y * timeDiff - offset);

            return;
        }

        // Otherwise the object rides the first step whose x plus stepWidth is past the object's x,
        // sitting offset above that step's pivot.
        for (int i = 0; i < startCount + middleCount + endCount; i++)
        {
            if (steps.GetChild(i).position.x + stepWidth > objectToMove.position.x)
            {
                objectToMove.position -=
                    Vector3.up * (objectToMove.position.y - steps.GetChild(i).position.y - offset);
                return;
            }
        }
    }
    
    private void MoveSteps(float deltaTime)
    {
        var horizontalMove = speed * deltaTime;

        float horizontalModif = 0;
        // When the first step would move more than one width from its start, every step jumps back
        // one width, so the belt loops in place; for example, width 1, first step at 0.95 and a
        // move of 0.1 give a net move of -0.9.
        if (steps.GetChild(0).localPosition.x + horizontalMove > stepWidth)
        {
            horizontalModif = stepWidth;
        }

        for (int i = 0; i < startCount + middleCount + endCount; i++)
        {
            var step = steps.GetChild(i);
            step.transform.position += Vector3.right * (horizontalMove - horizontalModif);
            // Climbing steps also move along the slope, including during the jump back, so they
            // stay on the same line.
            if (i >= startCount - 1 && i < startCount + middleCount)
            {
                step.transform.position += Vector3.up * ((horizontalMove - horizontalModif) * stepRatio);
            }
        }
    }

    #region Control
    
    public override void ExecuteControl(TheBall ball)
    {
        carryingBall = true;
        ball.StopMoving();

        // Zucko rides only if it stands in the ride area; the camera then frames the start first,
        // and the follow shot waits for both zucko and the camera.
        if (zuckoShouldRideCollider.OverlapPoint(zucko.GetPosition()))
        {
            zucko.MoveToBall(maskStart.transform.GetChild(0).position + new Vector3(0,ball.GetBallRadius(),0), () =>
            {
                OnZuckoAtStartStairs();
            });

            cameraReady = false;
            cameraController.GoToCinematicView(maskStart.transform.GetChild(0).position, cameraZPozition, 2f, () =>
            {
                cameraReady = true;
                MoveCameraIfEverythingReady();
            });

            zuckoTravel = true;

            return;
        }

        // When the ball rides alone, the pan time is the ball's distance to the exit divided by
        // belt speed, so the camera and ball arrive together.
        cameraController.GoToCinematicView(maskEnd.transform.GetChild(0).position, cameraZPozition, (maskEnd.transform.GetChild(0).position.x - ball.transform.position.x) / speed);
    }

    private void OnZuckoAtStartStairs()
    {
        zucko.SetStartTransportation();
        carryingZucko = true;
        MoveCameraIfEverythingReady();
    }

    private void MoveCameraIfEverythingReady()
    {
        // Both callbacks set their flag before calling this, so whichever finishes second starts
        // the pan.
        if (cameraReady && carryingZucko)
        {
            cameraController.GoToCinematicView(maskEnd.transform.GetChild(0).position, cameraZPozition, (maskEnd.transform.GetChild(0).position.x - maskStart.transform.GetChild(0).position.x) / speed);
        }
    }

    public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition)
    {
        return triggerCollider.OverlapPoint(ballPosition);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Time is counted only while the ball moves inside the trigger and nothing is being
        // carried.
        if (!carryingBall && !zuckoTravel && other.tag.Equals("Ball") && ball.isMoving)
        {
            timeInCollider += Time.deltaTime;

            // Carrying starts once the ball has lingered past the random threshold while slow and
            // touching a surface, or after 4 seconds regardless; && binds tighter than ||.
            if (timeInCollider > minTimeInCollider && ball.GetVelocityMagnitude() < 0.5f && ball.IsTouchingAnySurface()
                || timeInCollider > 4)
            {
                StartCaryingBall();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag.Equals("Ball"))
        {
            timeInCollider = 0;
            // The threshold is redrawn on each enter and exit, landing between 0.3 and 0.5
            // seconds.
            minTimeInCollider = 0.2f + UnityEngine.Random.Range(0.1f, 0.3f);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag.Equals("Ball"))
        {
            timeInCollider = 0;
            minTimeInCollider = 0.2f + UnityEngine.Random.Range(0.1f, 0.3f);
        }
    }

    private void StartCaryingBall()
    {
        // The trigger is rechecked against the ball's current position, and the ball is placed
        // using the same step search as MoveObjectOnSteps.
        if (!carryingBall && triggerCollider.OverlapPoint(ball.transform.position))
        {
            ball.StopBallWhileMoving();
            for (int i = 0; i < startCount + middleCount + endCount; i++)
            {
                if (steps.GetChild(i).position.x + stepWidth > ball.transform.position.x)
                {
                    ball.transform.position -=
                        Vector3.up * (ball.transform.position.y - steps.GetChild(i).position.y - ball.GetBallRadius());
                    return;
                }
            }
        }
    }

    private void PlaySoundEvent()
    {
        instance = RuntimeManager.CreateInstance(WORKING_LOOP);
        instance.set3DAttributes(RuntimeUtils.To3DAttributes(GetCenterOfStairs()));
        instance.start();
        instance.release();
    }

    private Vector3 GetCenterOfStairs()
    {
        // The loop sound is positioned at this midpoint between this object and the end mask.
        return (transform.position + maskEnd.transform.position) / 2;
    }
    #endregion
}
