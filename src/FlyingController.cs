/*
 * Flies this object to a clicked point. FlyTo picks the grid nodes nearest the current position
 * and the target and starts a background path search, and Update polls the job until it reports
 * done, then starts MoveAlongThePath. The flight turns the node route into a chain of quadratic
 * Bézier segments, each sharing its end point with the next. It moves along them at a
 * near-constant world speed that ramps up from zero and slows near the target. StopInFlight and
 * ResetState cancel a flight in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Commons;
using UnityEngine;
public class FlyingController : MonoBehaviour
{
    AdvanceFlyingGrid flyingGrid;
    List<AdvanceNode> flyingGridNodes;
    AdvancePathFindingJob pathFindingJob;
    List<AdvanceNode> path;
    Vector2 endPosition;
    const float SPEED = 3.5f;
    Action flightStarted, flightFinished;
    Coroutine movingAlongPathCoroutine;
    static readonly WaitForSeconds _FLIGHT_START_DELAY = new WaitForSeconds(0.5f);

    void Start()
    {
        flyingGrid = FindObjectOfType<AdvanceFlyingGrid>();
    }
    void Update()
    {
        // The job is dropped once its Update returns true, so the flight starts only once per
        // search.
        if (pathFindingJob?.Update() ?? false)
        {
            path = pathFindingJob.path;
            pathFindingJob = null;
            StartPathFlight();
        }

    }

    internal void ResetState()
    {
        pathFindingJob = null;
        StopInFlight();
        path = null;
        flightStarted = null;
        flightFinished = null;
    }

    public void FlyTo(Vector2 clickPosition, Action flightStarted, Action flightFinished)
    {
        StopInFlight();
        pathFindingJob = new AdvancePathFindingJob(flyingGrid.nodes);
        this.flightStarted = flightStarted;
        this.flightFinished = flightFinished;
        Vector2 currentPosition = transform.position;
        endPosition = clickPosition;
        AdvanceNode goalNode = null;
        AdvanceNode startNode = null;
        float endDistance = 0, startDistance = 0;
        foreach (var node in flyingGrid.nodes)
        {
            // Nearest-node search by world position; the first node seeds each minimum and strict
            // comparison keeps the earliest on ties.
            if (goalNode == null || (Vector2.Distance(node.worldPosition, endPosition) < endDistance))
            {
                goalNode = node;
                endDistance = Vector2.Distance(node.worldPosition, endPosition);
            }
            if (startNode == null || (Vector2.Distance(node.worldPosition, currentPosition) < startDistance))
            {
                startNode = node;
                startDistance = Vector2.Distance(node.worldPosition, currentPosition);
            }
        }

        pathFindingJob.FindPathAsync(startNode, goalNode);

    }

    public void StopInFlight()
    {
        if (movingAlongPathCoroutine != null)
        {
            StopCoroutine(movingAlongPathCoroutine);
            movingAlongPathCoroutine = null;
            // Only flightStarted is dropped here; flightFinished is replaced by the next FlyTo or
            // cleared by ResetState.
            flightStarted = null;
        }
    }

    void StartPathFlight()
    {
        movingAlongPathCoroutine = StartCoroutine(MoveAlongThePath());
    }

    IEnumerator MoveAlongThePath()
    {
        var listOfFlightPoints = CalculateFlightPoints();
        Vector3 destination = new Vector3(endPosition.x, endPosition.y, 0);
        Vector2 a0 = Vector2.zero, a1 = Vector2.zero;
        float bezierDeltaT = 0;
        flightStarted?.Invoke();
        yield return _FLIGHT_START_DELAY;
        float currentSpeed = 0;
        while (listOfFlightPoints.Count != 1)
        {
            if (bezierDeltaT == 0)
            {
                // a0 * t + a1 is the derivative of the quadratic Bézier, which is used below to
                // turn world speed into a step in t.
                a0 = 2 * listOfFlightPoints[0] - 4 * listOfFlightPoints[1] + 2 * listOfFlightPoints[2];
                a1 = -2 * listOfFlightPoints[0] + 2 * listOfFlightPoints[1];
                // Facing follows the segment's overall x direction; equal x keeps the current
                // scale.
                if (listOfFlightPoints[2].x > listOfFlightPoints[0].x)
                {
                    transform.localScale = CommonConstants.HORIZONTAL_FORWARD_ORIENTATION;
                }
                else if (listOfFlightPoints[2].x < listOfFlightPoints[0].x)
                {
                    transform.localScale = CommonConstants.HORIZONTAL_BACKWARD_ORIENTATION;
                }
            }
            transform.position = CalculateBezier(bezierDeltaT, listOfFlightPoints[0], listOfFlightPoints[1], listOfFlightPoints[2]);
            // Dividing by the derivative's length advances t so the object covers about
            // currentSpeed times deltaTime in world units each frame.
            bezierDeltaT += currentSpeed * Time.deltaTime / (bezierDeltaT * a0 + a1).magnitude;
            if (currentSpeed < SPEED)
            {
                // Accelerates at SPEED per second, reaching full speed after one second.
                currentSpeed = Mathf.Clamp(currentSpeed + SPEED * Time.deltaTime, 0, SPEED);
            }
            // Within 1.5 units (2.25 squared) it brakes at twice that rate, down to a floor of
            // SPEED/3; from 3.5 that takes about a third of a second.
            if ((transform.position - destination).sqrMagnitude < 2.25f && currentSpeed > SPEED / 3.0f)
            {
                currentSpeed = Mathf.Clamp(currentSpeed - SPEED * Time.deltaTime * 2.0f, SPEED / 3.0f, SPEED);
            }
            if (bezierDeltaT >= 1)
            {
                bezierDeltaT = 0;
                // Dropping two points makes the old end the new start; the loop stops when only
                // the final point is left.
                listOfFlightPoints.RemoveAt(0);
                listOfFlightPoints.RemoveAt(0);
            }
            yield return null;
        }
        transform.position = listOfFlightPoints[0];
        flightFinished?.Invoke();
        movingAlongPathCoroutine = null;
    }

    List<Vector2> CalculateFlightPoints()
    {
        List<Vector2> points = new List<Vector2>
        {
            transform.position
        };
        for (int i = 0; i < path.Count; i++)
        {
            points.Add(path[i].worldPosition);
        }
        points.Add(endPosition);
        // Each segment needs start, control and end with shared ends, so the count must be odd.
        // Example: start, N1, N2, end becomes start, N1, mid, N2, end, which is two segments.
        if (points.Count % 2 == 0)
        {
            Vector2 newPosition = (points[1] + points[2]) / 2;
            points.Insert(2, newPosition);
        }
        for (int i = 1; i < points.Count / 2; i++)
        {
            Vector2 middlePoint = points[i * 2], from = middlePoint - points[i * 2 + 1], to = middlePoint - points[(i - 1) * 2 + 1];
            // From and to point from the joint back at the next and previous control points. Under
            // 150 degrees the corner bends by more than 30, so two quarter-way points are inserted
            // and the joint becomes the control of a short rounding segment. Example: previous
            // (0,0), joint (4,0), next (4,4) gives 90 degrees and inserts (3,0) and (4,1).
            if (Math.Abs(Vector2.SignedAngle(from, to)) < 150)
            {
                points.Insert(i * 2, middlePoint - to * 0.25f);
                points.Insert(i * 2 + 2, middlePoint - from * 0.25f);
                // Skips the rounding segment just inserted so it isn't tested again.
                i++;
            }
        }
        return points;
    }

    static Vector3 CalculateBezier(float t, Vector2 a, Vector2 b, Vector2 c)
    {
        return (1 - t) * (1 - t) * a + 2 * (1 - t) * t * b + t * t * c;
    }

    public bool HavePath()
    {
        // True whenever Start found a grid object; it does not look at path.
        return flyingGrid != null;
    }
}
