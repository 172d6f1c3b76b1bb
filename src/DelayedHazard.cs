/*
 * Base for hazards that react to the ball and may take time: subclasses test triggering and run in
 * ExecuteHazard, then call HazardFinished to invoke the single callback set through SetCallbacks.
 */
using System;
using UnityEngine;

public abstract class DelayedHazard : MonoBehaviour
{
    private Action hazardFinishedCallback;

    public abstract bool IsHazardTriggered(Collider2D ballCollider, Vector2 ballPosition);

    public abstract void ExecuteHazard(ZuckoController player, TheBall ball);

    public void SetCallbacks(Action hazardFinishedCallback)
    {
        this.hazardFinishedCallback = hazardFinishedCallback;
    }

    protected void HazardFinished()
    {
        hazardFinishedCallback?.Invoke();
    }
}
