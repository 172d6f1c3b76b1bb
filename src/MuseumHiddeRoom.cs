/*
 * Moves a floor between closed and opened transforms each time its switch is pressed, animating
 * over two seconds along a shared smoothing curve. A SWITCHING state blocks presses while a move
 * runs, since SwitchPressed acts only in OPEN or CLOSED. Opening also tries to trigger the secret
 * basement achievement when an achievement manager exists. ResetState stops any running move and
 * snaps the floor back to closed.
 */
using System;
using System.Collections;
using Commons;
using UnityEngine;

public class MuseumHiddeRoom : BaseSwitchController
{
    //------------------------------------------------------------------
    // CONSTANTS
    //------------------------------------------------------------------

    private const string OPEN_SOUND_EVENT = "event:/Props/Secret_Door_Opens";

    //------------------------------------------------------------------
    // Instance variables
    //------------------------------------------------------------------

    [SerializeField] private Transform movingFloor;

    [SerializeField] private Transform closedPosition;

    [SerializeField] private Transform openedPosition;

    private State currentState;

    protected override void Start()
    {
        base.Start();
        SetInitialState();
    }

    private void SetInitialState()
    {
        currentState = State.CLOSED;
        movingFloor.position = closedPosition.position;
    }

    protected override void SwitchPressed()
    {
        switch (currentState)
        {
            case State.OPEN:
                currentState = State.SWITCHING;
                StartCoroutine(ChangeStateSmooth(State.CLOSED, 2f, PlayOffAnimation));
                break;
            case State.CLOSED:
                currentState = State.SWITCHING;
                StartCoroutine(ChangeStateSmooth(State.OPEN, 2f, PlayOffAnimation));
                break;
        }
    }

    /// <summary>
    /// Interpolates from the floor's current position rather than from the opposite end transform,
    /// so it starts from wherever the floor is.
    /// </summary>
    private IEnumerator ChangeStateSmooth(State newState, float moveTime, Action endAction)
    {
        Vector3 newPosition;

        if (newState == State.OPEN)
        {
            if (
                AchievementManager.instance != null
            )
            {
                AchievementManager.instance.TryToTriggerAchievement(AchievementManager.AchievementID.SecretBasement);
            }
            newPosition = openedPosition.position;
        }
        else
        {
            newPosition = closedPosition.position;
        }

        PlaySoundEvent(OPEN_SOUND_EVENT);

        var startTime = Time.time;

        var startPosition = movingFloor.position;

        var deltaPosition = newPosition - startPosition;

        float elapsedRatio;
        // elapsedRatio runs from 0 toward 1. With moveTime 2 and one second gone, the curve is
        // evaluated at 0.5, and the floor sits at start plus the offset scaled by that value.
        while ((elapsedRatio = (Time.time - startTime) / moveTime) <= 1.0f)
        {
            var alphaTime = CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(elapsedRatio);
            movingFloor.position = startPosition + deltaPosition * alphaTime;

            yield return null;
        }

        // The last frame of the loop can stop short of ratio 1, so the floor is snapped to the
        // target before the state and callback change.
        movingFloor.position = newPosition;
        currentState = newState;
        endAction();
    }

    public override void ResetState()
    {
        StopAllCoroutines();
        SetInitialState();
    }


    private enum State
    {
        OPEN,
        CLOSED,
        SWITCHING
    }
}
