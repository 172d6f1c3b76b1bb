/*
 * Base for hazards that fire on contact: when a Ball-tagged collider enters its trigger it passes
 * itself to the trigger callback, and subclasses report completion through HazardFinished.
 */
using System;
using UnityEngine;

public abstract class InstantHazard : MonoBehaviour
{

    private Action<InstantHazard> triggerCallback;
    private Action hazardFinishedCallback;

    public void SetCallbacks(Action<InstantHazard> triggerCallback, Action hazardFinishedCallback)
    {
        this.triggerCallback = triggerCallback;
        this.hazardFinishedCallback = hazardFinishedCallback;
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag.Equals("Ball"))
        {
            // The null-conditional call means entries before SetCallbacks runs are ignored.
            triggerCallback?.Invoke(this);
        }
    }

    protected void HazardFinished()
    {
        hazardFinishedCallback?.Invoke();
    }

    public abstract void ExecuteHazard();
}
