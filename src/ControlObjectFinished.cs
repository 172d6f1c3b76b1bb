/*
 * Base for level objects that take over the golfer, who is looked up once in Awake, and report
 * back through one stored callback when their sequence ends. Subclasses decide triggering from a
 * collider and run the sequence in ExecuteControl.
 */
using System;
using UnityEngine;

public abstract class ControlObjectFinished : ResetableGameObject
{
    private Action controlFinishedCallback;
    protected ZuckoController zucko;

    private void Awake()
    {
        zucko = FindObjectOfType<ZuckoController>();
    }

    public abstract bool IsControlObjectTriggered(Collider2D col);

    public abstract void ExecuteControl();

    public void SetCallbacks(Action controlFinishedCallback)
    {
        // Replaces any earlier callback, so only one listener is kept.
        this.controlFinishedCallback = controlFinishedCallback;
    }

    public override void ResetState()
    {
        VeldeFen.Debug.Log.D($"ResetState default implementation for {nameof(ControlObjectFinished)}");
    }

    protected void ControlFinished()
    {
        // Does nothing if SetCallbacks was never called.
        controlFinishedCallback?.Invoke();
    }
}
