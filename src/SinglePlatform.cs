/*
 * Carries the ball and zucko on this platform to a second position. The first check that finds the
 * trigger touching the ball latches platformTriggered and returns true. ExecuteControl walks zucko
 * to the ball, then reparents both to the platform, slides it over movePlatformTime seconds,
 * restores the parents and calls ControlFinished.
 */
using System.Collections;
using UnityEngine;
using VeldeFen.Debug;

public class SinglePlatform : ControlObjectFinished
{
    [SerializeField] private Collider2D triggerCollider;
    [SerializeField] private Transform secondPlatformPos;

    private readonly float movePlatformTime = 2f;
    private TheBall ball;
    private Transform originalParentZucko;
    private Transform originalParentBall;
    private bool platformTriggered;

    protected void Start()
    {
        ball = FindObjectOfType<TheBall>();
    }

    public override bool IsControlObjectTriggered(Collider2D col)
    {
        // platformTriggered is not cleared in this class, so every later check returns false.
        if (triggerCollider.IsTouching(col) && !platformTriggered)
        {
            platformTriggered = true;
            return true;
        }
        return false;
    }

    public override void ExecuteControl()
    {
        zucko.MoveToBall(ball.transform.position, () =>
        {
            StartCoroutine(_executeControl());
        });
    }

    private IEnumerator _executeControl()
    {
        originalParentBall = ball.transform.parent;
        originalParentZucko = zucko.transform.parent;
        // Passing true keeps world positions, so the riders move with the platform without
        // jumping.
        ball.transform.SetParent(gameObject.transform, true);
        zucko.transform.SetParent(gameObject.transform, true);
        yield return StartCoroutine(movePlatform(gameObject, secondPlatformPos.position, movePlatformTime));
        ball.transform.SetParent(originalParentBall, true);
        zucko.transform.SetParent(originalParentZucko, true);
        ControlFinished();
    }

    private IEnumerator movePlatform(GameObject platform, Vector3 position, float time)
    {
        Log.D("WTF");

        float startTime = Time.time;
        var t = (Time.time - startTime) / time;

        var startingPos = platform.transform.position;

        while (t < 1)
        {
            // Interpolation is linear, and the final assignment below lands exactly on the target
            // whatever the frame steps were.
            platform.transform.position = Vector3.Lerp(startingPos, position, t);

            yield return null;
            t = (Time.time - startTime) / time;
        }

        platform.transform.position = position;
    }
}
