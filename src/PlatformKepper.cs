/*
 * Holds the ball while it overlaps this object's box collider: ExecuteControl puts the ball into
 * waiting. When the ball leaves the trigger, it resumes motion and the control is finished.
 */
using UnityEngine;

public class PlatformKepper : ControlObjectResume
{
    private Collider2D kepperCollider;

    private bool controlTaken;
    // Start is called before the first frame update
    void Start()
    {
        kepperCollider = this.GetComponent<BoxCollider2D>();
    }

    public override void ExecuteControl(TheBall ball)
    {
        ball.ActiveWaiting(false);
    }

    public override bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition)
    {
        // controlTaken is recomputed on every check, so the exit handler acts only if the last
        // check saw the ball inside.
        controlTaken = this.enabled && kepperCollider.OverlapPoint(ballPosition);
        return controlTaken;
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag.Equals("Ball") && controlTaken)
        {
            other.GetComponent<TheBall>().ContinueMotion();
            ControlFinished();
            controlTaken = false;
        }
    }
}
