/*
 * Abstract pair: ShouldDelayStop tests a ball collider, and ExecuteDelay runs with a hazard
 * callback.
 */
using UnityEngine;

public abstract class DelayedBallStopMovement : MonoBehaviour
{
    public abstract void ExecuteDelay(System.Action hazardOccured);
    
    public abstract bool ShouldDelayStop(Collider2D ballCollider);
}
