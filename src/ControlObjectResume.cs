/*
 * Base for level objects that take the ball, test triggering from its collider and position, and
 * run with it in ExecuteControl. When done, subclasses call ControlFinished, which invokes the
 * single callback last set through SetCallbacks.
 */
using System;
using UnityEngine;

public abstract class ControlObjectResume : ResetableGameObject
{
    private Action controlResumeCallback;
    protected ZuckoController zucko;

    private void Awake()
    {
        zucko = FindObjectOfType<ZuckoController>();
    }

    public abstract bool IsControlObjectTriggered(Collider2D ballCollider, Vector2 ballPosition);

    public abstract void ExecuteControl(TheBall ball);

    public void SetCallbacks(Action controlResumeCallback)
    {
        this.controlResumeCallback = controlResumeCallback;
    }

    public override void ResetState()
    {
        // Only logs; subclasses with state to restore override this.
        VeldeFen.Debug.Log.D($"ResetState default implementation for {nameof(ControlObjectResume)}");
    }

    protected void ControlFinished()
    {
        controlResumeCallback?.Invoke();
    }
}
