/*
 * Slides a door between its closed and open positions when its switch is pressed, and keeps one
 * flying-grid node in step with it. SwitchPressed marks the door SWITCHING, toggles the node,
 * plays the rolling sound and starts ChangeStateSmooth. That coroutine eases the door over two
 * seconds and only then sets the final state. Presses made while the door is SWITCHING match no
 * case and are ignored.
 */
using System.Collections;
using UnityEngine;

public class SwitchDoorController : BaseSwitchController
{

    private const string DOOR_ROLLING_UP = "event:/Props/Door_Rolling_Up";
    private enum State
    {
        OPEN,
        CLOSED,
        SWITCHING
    }

    [SerializeField] private Transform door = null;
    [SerializeField] private Transform closedPosition = null;
    [SerializeField] private Transform openedPosition = null;

    [Space]
    [SerializeField] private AdvanceFlyingGrid flyingGrid = null;
    [SerializeField] private int nodeID = 0;

    private State currentState;

    /// <summary>
    /// Both callbacks fire when the door starts moving, not when it arrives.
    /// </summary>
    public System.Action openAction;
    public System.Action closeAction;

    protected override void Start()
    {
        base.Start();

        currentState = State.CLOSED;

        door.position = closedPosition.position;
        // The node stays disabled for as long as the door is closed.
        flyingGrid.DisableNode(nodeID);
    }

    protected override void SwitchPressed()
    {
        switch (currentState)
        {
            case State.OPEN:
                currentState = State.SWITCHING;
                flyingGrid.DisableNode(nodeID);
                this.PlaySoundEvent(DOOR_ROLLING_UP);
                StartCoroutine(ChangeStateSmooth(State.CLOSED, 2f, this.PlayOffAnimation));
                closeAction?.Invoke();
                break;
            case State.CLOSED:
                currentState = State.SWITCHING;
                // Opening calls EnableNode with no ID, while closing passes nodeID.
                flyingGrid.EnableNode();
                this.PlaySoundEvent(DOOR_ROLLING_UP);
                StartCoroutine(ChangeStateSmooth(State.OPEN, 2f, this.PlayOffAnimation));
                openAction?.Invoke();
                break;
        }
    }

    private IEnumerator ChangeStateSmooth(State newState, float moveTime, System.Action endAction)
    {
        Vector3 newPosition;
        if(newState == State.OPEN)
        {
            newPosition = openedPosition.position;
        }
        else
        {
            newPosition = closedPosition.position;
        }  

        float startTime = Time.time;
        Vector3 startPosition = door.position;
        Vector3 deltaPosition = newPosition - startPosition;

        float interpolant;
        // interpolant is elapsed time over moveTime. With moveTime 2, one second in it is 0.5, and
        // the door sits at the start plus delta times the curve's value at 0.5. The loop ends once
        // it passes 1.
        while((interpolant = (Time.time - startTime) / moveTime) <= 1)
        {
            float shapedInterpolant = Commons.CommonConstants.SMOOTH_ANIMATION_CURVE.Evaluate(interpolant);
            door.position = startPosition + deltaPosition * shapedInterpolant;
            yield return null;
        }
        // Snaps to the exact target, since the last frame of the loop falls short of an
        // interpolant of 1.
        door.position = newPosition;
        currentState = newState;

        endAction.Invoke();
    }


    /// <summary>
    /// Closes the door instantly without running endAction. StopAllCoroutines stops any
    /// ChangeStateSmooth running on this component. A door already CLOSED is left as it is.
    /// </summary>
    public override void ResetState()
    {
        if (currentState == State.OPEN || currentState == State.SWITCHING)
        {
            StopAllCoroutines();
            flyingGrid.DisableNode(nodeID);
            currentState = State.CLOSED;
            door.position = closedPosition.position;
        }
    }

}
